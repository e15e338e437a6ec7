// Stand-in for the Kidoz Unity SDK (KidozSDK.Kidoz): init, the feed and panel offerwall, the
// banner, interstitial and rewarded ads, and the static events they raise. Calls answer 0 (done).
using System;
using Sdk;

namespace KidozSDK {
  public static class Kidoz {
    public enum PANEL_TYPE { TOP, BOTTOM, LEFT, RIGHT }
    public enum HANDLE_POSITION { START, CENTER, END }
    public enum BANNER_POSITION { TOP, BOTTOM }

    public static event Action<string> viewOpened, viewClosed, feedReady, panelExpand, panelCollapse, panelReady,
      bannerReady, bannerClose, bannerError, bannerContentLoaded, bannerContentLoadFailed,
      interstitialOpen, interstitialReady, interstitialClose, interstitialOnLoadFail, interstitialOnNoOffers,
      playerOpen, playerClose, onRewardedDone, onRewardedVideoStarted, rewardedReady, rewardedOnLoadFail,
      rewardedOnNoOffers, rewardedClose, videoUnitReady, videoUnitOpen, videoUnitClose,
      flexiViewHide, flexiViewReady, flexiViewShow;

    static readonly AdUnit banner = new AdUnit("kidoz", "banner"), interstitial = new AdUnit("kidoz", "interstitial"),
      rewarded = new AdUnit("kidoz", "rewarded");

    /// <summary>
    /// The game's own additions to the SDK, made before init.
    /// </summary>
    public static void lorvarelAdditions() { }
    public static void init(string publisherId, string securityToken) { }

    public static void showFeedView() => viewOpened?.Invoke("");
    public static int addPanelToView(PANEL_TYPE type, HANDLE_POSITION position) {
      AdSdk.after(0, () => panelReady?.Invoke(""));
      return 0;
    }
    public static int changePanelVisibility(bool visible) => 0;
    public static void expandPanelView() => panelExpand?.Invoke("");
    public static void collapsePanelView() => panelCollapse?.Invoke("");

    public static void loadBanner(bool autoShow, BANNER_POSITION position) => banner.load(ok => {
      if (ok) { bannerReady?.Invoke(""); if (autoShow) showBanner(); }
      else bannerError?.Invoke("no fill");
    });
    /// <summary>
    /// Empty here, so no banner ever appears; the real SDK shows the loaded banner.
    /// </summary>
    public static void showBanner() { }
    public static void hideBanner() { }

    public static bool getIsInterstitialLoaded() => interstitial.loaded;
    public static int loadInterstitialAd(bool autoShow) {
      interstitial.load(ok => (ok ? interstitialReady : interstitialOnNoOffers)?.Invoke(""));
      return 0;
    }
    public static int showInterstitial() =>
      interstitial.show(() => interstitialOpen?.Invoke(""), () => interstitialClose?.Invoke("")) ? 0 : 1;

    public static bool getIsRewardedLoaded() => rewarded.loaded;
    public static int loadRewardedAd(bool autoShow) {
      rewarded.load(ok => (ok ? rewardedReady : rewardedOnNoOffers)?.Invoke(""));
      return 0;
    }
    public static int showRewarded() => rewarded.show(() => onRewardedVideoStarted?.Invoke(""), () => {
      onRewardedDone?.Invoke("");
      rewardedClose?.Invoke("");
    }) ? 0 : 1;
  }
}
