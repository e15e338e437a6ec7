using System;
using com.beltelor.CalroRa.Android;
using com.beltelor.CalroRa.Android.Ads;
using com.beltelor.CalroRa.Functional;
using JetBrains.Annotations;

namespace com.beltelor.LORVARELGame.AdNetworks {
  /// <summary>
  /// LoopMe's Java bridge: its listener interface, banner and interstitial.
  /// </summary>
  public class LoopMeAdListener : BaseAdListener {
    public const string PACKAGE = "com.beltelor.loopme_unity_bridge";
    /// <summary>
    /// The Java side implements the interface named here, so the name must match the bridge's
    /// IAdListener.
    /// </summary>
    public LoopMeAdListener() : base($"{PACKAGE}.IAdListener") { }

    public event Action adLoadSucceeded, adDismissed, adDisplayed, adInteraction, adRewardActionCompleted,
      userLeftApplication, adReceived, adDisplayFailed, adWillDisplay, onExpire;
    public event Act<string> adLoadFailed;

    /// <summary>
    /// Each method name must match a callback of the Java interface, because the calls arrive by
    /// name; renaming one silently stops its event.
    /// </summary>
    [UsedImplicitly] void onLoadSuccess() => invoke(() => adLoadSucceeded);
    [UsedImplicitly] void onLoadFail(string error) => invoke(() => adLoadFailed, error);
    [UsedImplicitly] void onHide() => invoke(() => adDismissed);
    [UsedImplicitly] void onShow() => invoke(() => adDisplayed);
    [UsedImplicitly] void onClick() => invoke(() => adInteraction);
    [UsedImplicitly] void onVideoDidReachEnd() => invoke(() => adRewardActionCompleted);
    [UsedImplicitly] void onLeaveApp() => invoke(() => userLeftApplication);
    [UsedImplicitly] void onReceived() => invoke(() => adReceived);
    [UsedImplicitly] void onShowFail() => invoke(() => adDisplayFailed);
    [UsedImplicitly] void onWillShow() => invoke(() => adWillDisplay);
    [UsedImplicitly] void onExpired() => invoke(() => onExpire);
  }

  public class LoopMeBanner : StandardBanner {
    /// <summary>
    /// The bridge's Banner class is built with the key, the position flag and the listener, in that
    /// order.
    /// </summary>
    public LoopMeBanner(string appKey, bool isTopBanner, LoopMeAdListener listener) : base(
      Droid.javaObject($"{LoopMeAdListener.PACKAGE}.Banner", appKey, isTopBanner, listener)
    ) { }
  }

  public class LoopMeInterstitial : StandardInterstitial {
    public LoopMeInterstitial(string appKey, LoopMeAdListener listener) : base(
      Droid.javaObject($"{LoopMeAdListener.PACKAGE}.Interstitial", appKey, listener)
    ) { }
  }
}
