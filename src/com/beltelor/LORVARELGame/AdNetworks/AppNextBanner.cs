/*
 * Wraps a Java AppNextBanner in StandardBanner, giving it the top flag, placement id and a
 * listener proxy. The listener implements the Java IBannerListener interface, and the Java side
 * calls its loaded, error and click methods by name. Each of those re-raises its C# event through
 * invoke.
 */
using System;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Android.Ads;
using JetBrains.Annotations;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  public class AppnextBanner : StandardBanner {
    public AppnextBanner(bool isTopBanner, string placementId, AppnextBannerListener listener) : base(
      new AndroidJavaObject(
        $"{AppNextAdNet.PACKAGE}.AppNextBanner", isTopBanner, placementId, listener
      )
    ) { }
  }

  public class AppnextBannerListener : BaseAdListener {
    public AppnextBannerListener() : base($"{AppNextAdNet.PACKAGE}.IBannerListener") { }

    public event Action onLoaded;
    public event Act<string> onError;
    [UsedImplicitly] void loaded() => invoke(() => onLoaded);
    [UsedImplicitly] void error(string errorStr) => invoke(() => onError, errorStr);

    public event Action onClick;
    [UsedImplicitly] void click() => invoke(() => onClick);
  }
}
