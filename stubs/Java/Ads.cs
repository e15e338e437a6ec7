// Stand-ins for the Java side of the ad bridges the game reaches through AndroidJavaObject
// (com.beltelor.*_wrapper / *_bridge / *_adapter, AirPush, OGury), over the shared ad core of
// stubs/Sdk: a load answers a frame later through the listener proxy, a show answers shown and
// then closed. Also java.lang.Integer and the package manager the game asks.
using Sdk;
using UnityEngine;

namespace Java {
  /// <summary>
  /// One ad of a bridge; it tells its listener by the listener interface's method names.
  /// </summary>
  public abstract class JavaAd {
    protected readonly AdUnit unit;
    protected readonly AndroidJavaProxy listener;

    protected JavaAd(string vendor, string id, object listener) {
      unit = new AdUnit(vendor, id);
      this.listener = listener as AndroidJavaProxy;
    }

    protected void tell(string method, params object[] args) => listener?.Invoke(method, args);

    public bool ready() => unit.loaded;
    public virtual void load() => unit.load(ok => { if (ok) loaded(); else failed(); });
    public virtual void show() => unit.show(shown, closed);
    public void setVisibility(bool visible) { }

    protected abstract void loaded();
    protected abstract void failed();
    protected virtual void shown() { }
    protected virtual void closed() { }
  }

  [JavaClass("com.beltelor.aerserv_wrapper.Banner")]
  public class AerservBanner : JavaAd {
    public AerservBanner(string placement, bool top, object listener) : base("aerserv", placement, listener) { }
    protected override void loaded() => tell("onAdLoaded");
    protected override void failed() => tell("onAdFailedToLoad");
  }

  [JavaClass("com.beltelor.aerserv_wrapper.AerservInterstitial")]
  public class AerservInterstitial : AerservBanner {
    public AerservInterstitial(string placement, object listener, bool testMode) : base(placement, false, listener) { }
    protected override void closed() => tell("onReward");
  }

  [JavaClass("com.beltelor.airpush.AirPushInitializer")]
  public class AirPushInitializer : JavaAd {
    public AirPushInitializer(object activity, object listener, int appId, string apiKey, int placementId, bool testMode)
      : base("airpush", "", listener) { }
    public void startBanner() { }
    public void removeBanner() { }
    public void loadInterstitial(int type) => load();
    public void showInterstitial(int type) => show();
    protected override void loaded() { tell("onAdLoaded"); tell("onAdCached", 0); }
    protected override void failed() => tell("onNoFill", "no ad");
    protected override void closed() => tell("onAdClosed");
  }

  [JavaClass("com.beltelor.appnext_unity_adapter.AppNextAdBridge")]
  public static class AppNextAdBridge {
    public static void init() { }
  }

  [JavaClass("com.beltelor.appnext_unity_adapter.AppNextBanner")]
  public class AppNextBanner : JavaAd {
    public AppNextBanner(bool top, string placementId, object listener) : base("appnext", placementId, listener) { }
    protected override void loaded() => tell("loaded");
    protected override void failed() => tell("error", "No Ads");
  }

  [JavaClass("com.beltelor.appnext_unity_adapter.AppNextInterstitial")]
  [JavaClass("com.beltelor.appnext_unity_adapter.AppNextRewardedVideo")]
  public class AppNextInterstitial : JavaAd {
    readonly bool video;
    AppNextInterstitial(string adId, object listener, bool video) : base("appnext", adId, listener) { this.video = video; }
    public static AppNextInterstitial create(string adId, object listener) =>
      new AppNextInterstitial(adId, listener, (listener as AndroidJavaProxy)?.javaInterface.EndsWith("IRewardedVideoAdListener") ?? false);
    protected override void loaded() => tell("adLoaded", "loaded");
    protected override void failed() => tell("noAd");
    protected override void shown() => tell("adOpened");
    protected override void closed() {
      if (video) tell("videoEnded");
      tell("adClosed");
    }
  }

  [JavaClass("com.beltelor.epom_unity_bridge.Banner")]
  public class EpomBanner : JavaAd {
    public EpomBanner(string key, string url, bool top, int refresh, bool children, bool family, object age, string gender, object listener)
      : base("epom", key, listener) { }
    protected override void loaded() { tell("onReceivedAd"); tell("onLoadingAd", "done"); }
    protected override void failed() { tell("onFailedToReceiveAd"); tell("onLoadingAd", "failed"); }
    protected override void shown() => tell("onShowAdScreen");
    protected override void closed() => tell("onCloseAd");
  }

  [JavaClass("com.beltelor.epom_unity_bridge.Interstitial")]
  public class EpomInterstitial : EpomBanner {
    public EpomInterstitial(string key, string url, bool children, bool family, object age, string gender, object listener)
      : base(key, url, false, 0, children, family, age, gender, listener) { }
  }

  [JavaClass("com.beltelor.inlocomedia_unity_adapter.Media")]
  public static class InLocoMedia {
    public static void init(string appId, bool logging, string[] testDevices) { }
  }

  /// <summary>
  /// Loads as it is made, as the SDK's views do.
  /// </summary>
  [JavaClass("com.beltelor.inlocomedia_unity_adapter.Banner")]
  public class InLocoMediaBanner : JavaAd {
    public InLocoMediaBanner(object listener, bool top) : base("inlocomedia", "banner", listener) { load(); }
    public bool isLoaded() => unit.loaded;
    public void loadAd() => load();
    public void onPause() { }
    public void onResume() { }
    protected override void loaded() => tell("onAdViewReady", this);
    protected override void failed() => tell("onAdError", this, "no fill");
  }

  [JavaClass("com.beltelor.inlocomedia_unity_adapter.Interstitial")]
  public class InLocoMediaInterstitial : JavaAd {
    public InLocoMediaInterstitial(object listener) : base("inlocomedia", "interstitial", listener) { }
    public void loadAd() => load();
    protected override void loaded() => tell("onAdReady", this);
    protected override void failed() => tell("onAdError", this, "no fill");
    protected override void shown() => tell("onAdOpened", this);
    protected override void closed() => tell("onAdClosed", this);
  }

  [JavaClass("com.beltelor.loopme_unity_bridge.Banner")]
  public class LoopMeBanner : JavaAd {
    public LoopMeBanner(string appKey, bool top, object listener) : base("loopme", appKey, listener) { }
    protected override void loaded() => tell("onLoadSuccess");
    protected override void failed() => tell("onLoadFail", "no fill");
    protected override void shown() => tell("onShow");
    protected override void closed() { tell("onVideoDidReachEnd"); tell("onHide"); }
  }

  [JavaClass("com.beltelor.loopme_unity_bridge.Interstitial")]
  public class LoopMeInterstitial : LoopMeBanner {
    public LoopMeInterstitial(string appKey, object listener) : base(appKey, false, listener) { }
  }

  [JavaClass("com.beltelor.ogury.OGuryBridge")]
  public static class OGuryBridge {
    static readonly AdUnit unit = new AdUnit("ogury", "interstitial");
    public static void init() { }
    public static void sendEulaAccepted() { }
    public static AndroidJavaProxy createAdHandler(AndroidJavaProxy handler) => handler;
    public static void load(AndroidJavaProxy h) => unit.load(ok => h.Invoke(ok ? "onAdLoaded" : "onAdNotAvailable", new object[0]));
    public static bool canShow() => unit.loaded;
    public static void show(AndroidJavaProxy h) =>
      unit.show(() => h.Invoke("onAdDisplayed", new object[0]), () => h.Invoke("onAdClosed", new object[0]));
  }

  /// <summary>
  /// The ad bridges of the networks that take only ad unit ids; the listener is told by one set of names.
  /// </summary>
  [JavaClass("com.beltelor.admob_unity_bridge.Ad")]
  [JavaClass("com.beltelor.adbuddiz_unity_bridge.Ad")]
  [JavaClass("com.beltelor.amazon_unity_bridge.Ad")]
  [JavaClass("com.beltelor.adcolony_unity_bridge.Ad")]
  [JavaClass("com.beltelor.unityads_unity_bridge.Ad")]
  [JavaClass("com.beltelor.inmobi_unity_bridge.Ad")]
  [JavaClass("com.beltelor.inneractive_unity_bridge.Ad")]
  [JavaClass("com.beltelor.mopub_unity_bridge.Ad")]
  [JavaClass("com.beltelor.smaato_unity_bridge.Ad")]
  [JavaClass("com.beltelor.smaatovideo_unity_bridge.Ad")]
  [JavaClass("com.beltelor.mobfox_unity_bridge.Ad")]
  [JavaClass("com.beltelor.mediabrix_unity_bridge.Ad")]
  public class BridgeAd : JavaAd {
    public BridgeAd(string vendor, string format, string unitId, object listener) : base(vendor, unitId, listener) { }
    protected override void loaded() => tell("onLoaded");
    protected override void failed() => tell("onNoFill");
    protected override void shown() => tell("onShown");
    protected override void closed() { tell("onRewarded"); tell("onClosed"); }
  }

  [JavaClass("java.lang.Integer")]
  public class Integer {
    public readonly int value;
    public Integer(int value) { this.value = value; }
    public override string ToString() => value.ToString();
  }

  /// <summary>
  /// Android's package manager: no app is installed.
  /// </summary>
  [JavaClass("com.beltelor.calrora.Packages")]
  public static class Packages {
    public static bool hasAppInstalled(string bundleIdentifier) => false;
  }
}
