/*
 * Two listener proxies that implement Java listener interfaces. Java calls their lower-case
 * methods by name, and each method re-raises the matching C# event through invoke. The rewarded
 * listener repeats every interstitial member and adds videoEnded. It also implements the
 * interstitial interface, so shared code can subscribe through either interface.
 */
using System;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Android.Ads;
using JetBrains.Annotations;

namespace com.beltelor.LORVARELGame.AdNetworks {
  public class AppNextInterstitialAdListener : BaseAdListener, IAppNextInterstitialAdListener {
    public AppNextInterstitialAdListener() : base($"{AppNextAdNet.PACKAGE}.IInterstitialAdListener") {}

    public event Action onAdClicked;
    public event Action onAdClosed;
    public event Action onAdOpened;
    public event Action onNoAds;
    /// <summary>
    /// These method names are called from Java, so they must keep their exact spelling even where
    /// it differs from the event name.
    /// </summary>
    [UsedImplicitly] void adClicked() => invoke(() => onAdClicked);
    [UsedImplicitly] void adClosed() => invoke(() => onAdClosed);
    [UsedImplicitly] void adOpened() => invoke(() => onAdOpened);
    /// <summary>
    /// The Java side calls noAd, which raises onNoAds; registerReporting maps that to NoFill.
    /// </summary>
    [UsedImplicitly] void noAd() => invoke(() => onNoAds);

    public event Act<string> onAdError;
    public event Act<string> onAdLoaded;
    /// <summary>
    /// Passes the Java message string on unchanged to subscribers.
    /// </summary>
    [UsedImplicitly] void adLoaded(string msg) => invoke(() => onAdLoaded, msg);
    [UsedImplicitly] void adError(string errorStr) => invoke(() => onAdError, errorStr);
  }

  /// <summary>
  /// Lists both interfaces, so registerReporting and the interstitial registerLogger accept this
  /// listener.
  /// </summary>
  public class AppNextRewardedVideoAdListener
  : BaseAdListener, IAppNextInterstitialAdListener, IAppNextRewardedVideoAdListener {
    public AppNextRewardedVideoAdListener() : base($"{AppNextAdNet.PACKAGE}.IRewardedVideoAdListener") {}

    public event Action onAdClicked;
    public event Action onAdClosed;
    public event Action onAdOpened;
    public event Action onNoAds;
    [UsedImplicitly] void adClicked() => invoke(() => onAdClicked);
    [UsedImplicitly] void adClosed() => invoke(() => onAdClosed);
    [UsedImplicitly] void adOpened() => invoke(() => onAdOpened);
    [UsedImplicitly] void noAd() => invoke(() => onNoAds);

    public event Act<string> onAdError;
    public event Act<string> onAdLoaded;
    /// <summary>
    /// Same string-passing callbacks as in the interstitial listener, called by name from the Java
    /// side.
    /// </summary>
    [UsedImplicitly] void adLoaded(string msg) => invoke(() => onAdLoaded, msg);
    [UsedImplicitly] void adError(string errorStr) => invoke(() => onAdError, errorStr);

    public event Action onVideoEnded;
    /// <summary>
    /// The only callback the rewarded wrapper uses to raise adWatched.
    /// </summary>
    [UsedImplicitly] void videoEnded() => invoke(() => onVideoEnded);
  }

  /// <summary>
  /// The event set shared by both listeners, so reporting and logging can use either one.
  /// </summary>
  public interface IAppNextInterstitialAdListener {
    event Action onAdClicked, onAdClosed, onAdOpened, onNoAds;
    event Act<string> onAdError, onAdLoaded;
  }

  /// <summary>
  /// Adds the end-of-video event that only rewarded ads raise.
  /// </summary>
  public interface IAppNextRewardedVideoAdListener : IAppNextInterstitialAdListener {
    event Action onVideoEnded;
  }
}
