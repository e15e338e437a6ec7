using System;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Reactive;
using com.beltelor.LORVARELGame.Configuration;
using SuperAwesome;

namespace com.beltelor.LORVARELGame.AdNetworks {
  /// <summary>
  /// The SuperAwesome SDK's ads as the SuperAwesome adapters use them.
  /// </summary>
  class SuperAwesomeHelpers : AdNetworkProviderHelpers {
    public static SABannerAd createBanner(
      AdNetwork network, int placementId, SABannerPosition position, SuperAwesomeCfg.BannerSize size,
      SuperAwesomeCfg.BannerColor color, bool parentalGateEnabled, bool test
    ) {
      var banner = SABannerAd.createInstance();
      banner.setPosition(position);
      // The enum member's name is passed as the SDK's size string, so member names must match the
      // SDK's.
      banner.setSize(size.ToString());
      // Only GRAY gives a coloured background; TRANSPARENT passes false.
      banner.setColor(color == SuperAwesomeCfg.BannerColor.GRAY);
      banner.setParentalGate(parentalGateEnabled);
      banner.setTestMode(test);
      // Only logs, so this banner's load result reaches no subscriber.
      banner.setCallback((id, evt) => log(network, $"banner {id}", evt));
      banner.load(placementId);
      return banner;
    }

    /// <summary>
    /// Shown, clicked and closed of the ad, for the report of its show.
    /// </summary>
    public static SingleSubscriberAdEventListeners createSingleSubscriberAdEventListeners(SAFullscreen ad) {
      var listeners = new SingleSubscriberAdEventListeners();
      // Events other than shown, clicked and closed are dropped.
      ad.events.subscribe(evt => {
        switch (evt) {
          case SAEvent.adShown: listeners.shown.push(F.unit); break;
          case SAEvent.adClicked: listeners.clicked.push(F.unit); break;
          case SAEvent.adClosed: listeners.closed.push(F.unit); break;
        }
      });
      return listeners;
    }
  }

  /// <summary>
  /// An interstitial or video placement; the SDK keeps one callback per ad kind.
  /// </summary>
  abstract class SAFullscreen {
    public readonly int placementId;
    public readonly Subject<SAEvent> events = new Subject<SAEvent>();

    protected SAFullscreen(int placementId) { this.placementId = placementId; }

    /// <summary>
    /// The SDK's callback is shared by every placement of one kind, so events of other placement
    /// ids are dropped here.
    /// </summary>
    protected void onEvent(int id, SAEvent evt) {
      if (id == placementId) events.push(evt);
    }
  }

  class SAInterstitial : SAFullscreen {
    public SAInterstitial(int placementId, bool parentalGate, bool test) : base(placementId) {
      // Parental gate, test mode and callback are set on the SDK's static class, so the last
      // instance built sets them for all interstitials.
      SAInterstitialAd.setParentalGate(parentalGate);
      SAInterstitialAd.setTestMode(test);
      SAInterstitialAd.setCallback(onEvent);
    }
    public void load() => SAInterstitialAd.load(placementId);
    public bool hasAvailable() => SAInterstitialAd.hasAdAvailable(placementId);
    public void play() => SAInterstitialAd.play(placementId);
  }

  class SAVideo : SAFullscreen {
    public SAVideo(int placementId, bool parentalGate, bool test) : base(placementId) {
      SAVideoAd.setParentalGate(parentalGate);
      SAVideoAd.setTestMode(test);
      SAVideoAd.setCallback(onEvent);
    }
    public void load() => SAVideoAd.load(placementId);
    public bool hasAvailable() => SAVideoAd.hasAdAvailable(placementId);
    public void play() => SAVideoAd.play(placementId);
  }

  /// <summary>
  /// One configured banner, placed by the banner type.
  /// </summary>
  class SABanner {
    readonly int placementId;
    readonly SABannerAd ad = SABannerAd.createInstance();
    public readonly Subject<CacheResult> loadResult = new Subject<CacheResult>();

    public SABanner(int placementId, BannerCfg.Type type, SuperAwesomeCfg.BannerSize size, bool parentalGate, bool test) {
      this.placementId = placementId;
      ad.setPosition(type == BannerCfg.Type.Top ? SABannerPosition.ABSOLUTE_TOP : SABannerPosition.ABSOLUTE_BOTTOM);
      ad.setSize(size.ToString());
      ad.setParentalGate(parentalGate);
      ad.setTestMode(test);
      // The placement id is ignored because each SABanner has its own SDK instance. Events other
      // than loaded, empty and failed are dropped.
      ad.setCallback((_, evt) => {
        if (evt == SAEvent.adLoaded) loadResult.push(CacheResult.Ad);
        else if (evt == SAEvent.adEmpty) loadResult.push(CacheResult.NoFill);
        else if (evt == SAEvent.adFailedToLoad) loadResult.push(CacheResult.Fail);
      });
    }

    public void load() => ad.load(placementId);
    public bool hasAdAvailable() => ad.hasAdAvailable();
    public void play() => ad.play();
    public void close() => ad.close();
  }

  /// <summary>
  /// The configured banners as one: loading loads all, there is an ad once one has it, and it
  /// fails only when every one failed.
  /// </summary>
  class SABannerAggregator {
    readonly ImmutableArray<SABanner> banners;
    public readonly Subject<CacheResult> loadResult = new Subject<CacheResult>();
    /// <summary>
    /// The loads of the current round still unanswered; load resets it.
    /// </summary>
    int unanswered;
    Option<SABanner> playing = Option<SABanner>.None;

    public SABannerAggregator(ImmutableArray<SABanner> banners) {
      this.banners = banners;
      foreach (var b in banners) b.loadResult.subscribe(r => {
        // Every banner that loads pushes Ad, so one round can push Ad more than once. A failure is
        // pushed once, on the last answer and only if no banner has an ad, and it carries that
        // last banner's result (NoFill or Fail).
        unanswered--;
        if (r == CacheResult.Ad) loadResult.push(r);
        else if (unanswered == 0 && !hasAdAvailable()) loadResult.push(r);
      });
    }

    public void load() {
      // With no banners, nothing is loaded and no result is ever pushed.
      unanswered = banners.Length;
      foreach (var b in banners) b.load();
    }

    public bool hasAdAvailable() => banners.Any(b => b.hasAdAvailable());

    public void play() {
      // The first banner in config order that has an ad. When none has one, playing stays empty
      // and nothing plays.
      playing = F.opt(banners.FirstOrDefault(b => b.hasAdAvailable()));
      foreach (var b in playing) b.play();
    }

    public void close() {
      // Only the banner that play showed is closed.
      foreach (var b in playing) b.close();
      playing = Option<SABanner>.None;
    }
  }
}
