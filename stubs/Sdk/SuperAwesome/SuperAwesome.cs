// Stand-in for the SuperAwesome Unity SDK: banner instances, and the static interstitial and
// video ads, each telling its one callback the placement id and event.
using System;
using System.Collections.Generic;
using Sdk;

namespace SuperAwesome {
  public enum SABannerPosition { ABSOLUTE_BOTTOM, ABSOLUTE_TOP }
  public enum SAEvent { adLoaded, adEmpty, adFailedToLoad, adShown, adFailedToShow, adClicked, adClosed }

  public class SuperAwesome {
    public static readonly SuperAwesome instance = new SuperAwesome();
    public string getSdkVersion() => "stand-in";
  }

  /// <summary>
  /// The placements of one static ad kind.
  /// </summary>
  public class SAFullscreenAds {
    readonly string vendor;
    readonly Dictionary<int, AdUnit> units = new Dictionary<int, AdUnit>();
    Action<int, SAEvent> callback = (_, __) => { };

    public SAFullscreenAds(string vendor) { this.vendor = vendor; }

    AdUnit unit(int id) {
      if (!units.TryGetValue(id, out var u)) units[id] = u = new AdUnit(vendor, id.ToString());
      return u;
    }

    public void setCallback(Action<int, SAEvent> callback) => this.callback = callback;
    public void load(int id) => unit(id).load(ok => callback(id, ok ? SAEvent.adLoaded : SAEvent.adEmpty));
    public bool hasAdAvailable(int id) => unit(id).loaded;
    public void play(int id) {
      if (!unit(id).show(() => callback(id, SAEvent.adShown), () => callback(id, SAEvent.adClosed)))
        callback(id, SAEvent.adFailedToShow);
    }
  }

  public static class SAInterstitialAd {
    static readonly SAFullscreenAds ads = new SAFullscreenAds("superawesome");
    /// <summary>
    /// Ignored here; the real SDK puts a parental gate before an ad click leaves the app.
    /// </summary>
    public static void setParentalGate(bool v) { }
    public static void setTestMode(bool v) { }
    public static void setCallback(Action<int, SAEvent> callback) => ads.setCallback(callback);
    public static void load(int id) => ads.load(id);
    public static bool hasAdAvailable(int id) => ads.hasAdAvailable(id);
    public static void play(int id) => ads.play(id);
  }

  public static class SAVideoAd {
    static readonly SAFullscreenAds ads = new SAFullscreenAds("superawesome-video");
    public static void setParentalGate(bool v) { }
    public static void setTestMode(bool v) { }
    public static void setCallback(Action<int, SAEvent> callback) => ads.setCallback(callback);
    public static void load(int id) => ads.load(id);
    public static bool hasAdAvailable(int id) => ads.hasAdAvailable(id);
    public static void play(int id) => ads.play(id);
  }

  public class SABannerAd {
    AdUnit unit;
    int placementId;
    Action<int, SAEvent> callback = (_, __) => { };
    bool playing;

    public static SABannerAd createInstance() => new SABannerAd();
    public void setPosition(SABannerPosition p) { }
    public void setSize(string s) { }
    public void setColor(bool gray) { }
    public void setParentalGate(bool v) { }
    public void setTestMode(bool v) { }
    public void setCallback(Action<int, SAEvent> callback) => this.callback = callback;

    public void load(int id) {
      placementId = id;
      unit = new AdUnit("superawesome", id.ToString());
      unit.load(ok => callback(id, ok ? SAEvent.adLoaded : SAEvent.adEmpty));
    }
    public bool hasAdAvailable() => unit != null && unit.loaded;
    public void play() {
      playing = hasAdAvailable();
      if (playing) callback(placementId, SAEvent.adShown);
    }
    public void close() {
      if (playing) callback(placementId, SAEvent.adClosed);
      playing = false;
    }
  }
}
