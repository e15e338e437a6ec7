/*
 * Registers the Android-only Kidoz ad provider with the game's ad network layer. Init reads the
 * kidoz config section, calls Kidoz.init with its publisher ID and security token, optionally logs
 * every SDK event, and adds debug console entries. The setup steps turn SDK events into
 * Subject<CacheResult> availability streams and turn the SDK's int status codes into bools through
 * checkStatus. Rewarded shows resolve as a Future<bool>. The offerwall panel is created lazily on
 * first enable or disable, and its visibility follows an RxRef once the SDK reports the panel
 * ready.
 */
using System;
using System.Collections.Immutable;
using com.beltelor.LORVARELGame.AdNetworks.waterfall_controller;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.CalroRa.Android;
using com.beltelor.CalroRa.Android.Ads;
using com.beltelor.CalroRa.Components.DebugConsole;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Logger;
using com.beltelor.CalroRa.Reactive;
using com.beltelor.CalroRa.Utilities;
using KidozSDK;
using UnityEngine;
using static com.beltelor.LORVARELGame.AdNetworks.AdNetworkProviderHelpers;

namespace com.beltelor.LORVARELGame.AdNetworks {
  internal class KidozAdNet : AdNetworkProviderHelpers {
    const AdNetwork NETWORK = AdNetwork.Kidoz;

    /// <summary>
    /// Binds the init step and the banner, interstitial, rewarded and offerwall setup steps to
    /// AdNetwork.Kidoz, and restricts the provider to the Android runtime platform.
    /// </summary>
    public static readonly AdNetworkProvider.IFactory factory =
      new AdNetworkProvider.Factory<FactoryData>(
        AdNetwork.Kidoz, new[] { RuntimePlatform.Android },
        initData => {
          Kidoz.lorvarelAdditions();

          var kcfg = initData.cfg.kidoz;

          // The flag is read once, at init, so turning logging on later adds no handlers.
          if (LORVARELGame.adNetworkLogging.value) {
            Kidoz.viewOpened += logger<string>(AdNetwork.Kidoz, "viewOpened");
            Kidoz.viewClosed += logger<string>(AdNetwork.Kidoz, "viewClosed");

            // Panels
            Kidoz.feedReady += logger<string>(AdNetwork.Kidoz, "feedReady");
            Kidoz.panelExpand += logger<string>(AdNetwork.Kidoz, "panelExpand");
            Kidoz.panelCollapse += logger<string>(AdNetwork.Kidoz, "panelCollapse");
            Kidoz.panelReady += logger<string>(AdNetwork.Kidoz, "panelReady");

            // Banner
            Kidoz.bannerReady += logger<string>(AdNetwork.Kidoz, "bannerReady");
            Kidoz.bannerClose += logger<string>(AdNetwork.Kidoz, "bannerClose");
            Kidoz.bannerError += logger<string>(AdNetwork.Kidoz, "bannerError");
            Kidoz.bannerContentLoaded += logger<string>(AdNetwork.Kidoz, "bannerContentLoaded");
            Kidoz.bannerContentLoadFailed +=
              logger<string>(AdNetwork.Kidoz, "bannerContentLoadFailed");

            // Interstitial
            Kidoz.interstitialOpen += logger<string>(AdNetwork.Kidoz, "interstitialOpen");
            Kidoz.interstitialReady += logger<string>(AdNetwork.Kidoz, "interstitialReady");
            Kidoz.interstitialClose += logger<string>(AdNetwork.Kidoz, "interstitialClose");
            Kidoz.interstitialOnLoadFail += logger<string>(AdNetwork.Kidoz, "interstitialOnLoadFail");

            Kidoz.playerOpen += logger<string>(AdNetwork.Kidoz, "playerOpen");
            Kidoz.playerClose += logger<string>(AdNetwork.Kidoz, "playerClose");

            // Rewarded video
            Kidoz.onRewardedDone += logger<string>(AdNetwork.Kidoz, "onRewardedDone");
            Kidoz.onRewardedVideoStarted += logger<string>(AdNetwork.Kidoz, "onRewardedVideoStarted");

            // VideoUnit
            Kidoz.videoUnitReady += logger<string>(AdNetwork.Kidoz, "videoUnitReady");
            Kidoz.videoUnitOpen += logger<string>(AdNetwork.Kidoz, "videoUnitOpen");
            Kidoz.videoUnitClose += logger<string>(AdNetwork.Kidoz, "videoUnitClose");
            
            // FlexiViewAd
            Kidoz.flexiViewHide += logger<string>(AdNetwork.Kidoz, "flexiViewHide");
            Kidoz.flexiViewReady += logger<string>(AdNetwork.Kidoz, "flexiViewReady");
            Kidoz.flexiViewShow += logger<string>(AdNetwork.Kidoz, "flexiViewShow");

            if (Log.isDebug) Log.rdebug("Kidoz offerwall created");
          }

          Kidoz.init(kcfg.publisherID, kcfg.securityToken);

          // Entries are registered again on every console show, under a registrar named after the
          // network.
          DConsole.instance.onShow += dc => {
            var r = dc.registrarFor(AdNetwork.Kidoz.ToString());
            r.register("Show Feed View", Kidoz.showFeedView);

            // One entry for every panel type and handle position pair.
            foreach (var panelType in EnumUtils.GetValues<Kidoz.PANEL_TYPE>())
            foreach (var handlePosition in EnumUtils.GetValues<Kidoz.HANDLE_POSITION>())
              r.register($"Add panel [{panelType}, {handlePosition}]", () => 
                Kidoz.addPanelToView(panelType, handlePosition));
            
            foreach (var visibility in DConsole.bools)
              r.register($"Panel visibility={visibility}", () => Kidoz.changePanelVisibility(visibility));

            r.register("Expand panel view", Kidoz.expandPanelView);
            r.register("Collapse panel view", Kidoz.collapsePanelView);

            // The positions are collected into a list once because both loops below iterate over
            // them.
            var bannerPositions = EnumUtils.GetValues<Kidoz.BANNER_POSITION>().ToImmutableList();
            foreach (var bp in bannerPositions)
              r.register($"Load banner ({bp})", () => Kidoz.loadBanner(false, bp));

            foreach (var bp in bannerPositions)
              r.register($"Load banner autoshow ({bp})", () => Kidoz.loadBanner(true, bp));

            r.register("Show banner", showBannerOnUI);
            r.register("Hide banner", hideBannerOnUI);

            r.register("Interstitial loaded?", Kidoz.getIsInterstitialLoaded);
            r.register("Load Interstitial", () => Kidoz.loadInterstitialAd(false));
            r.register("Show Interstitial", Kidoz.showInterstitial);

            r.register("Rewarded loaded?", Kidoz.getIsRewardedLoaded);
            r.register("Load Rewarded", () => Kidoz.loadRewardedAd(false));
            r.register("Show Rewarded", Kidoz.showRewarded);
          };

          // The FactoryData carries only the kidoz config section, which the offerwall setup later
          // reads.
          return createData(new FactoryData(kcfg));
        },
        setupBanners: (data, type) => {
          // Only Bottom maps to BOTTOM, and every other banner type maps to TOP.
          var bp = type == BannerCfg.Type.Bottom
            ? Kidoz.BANNER_POSITION.BOTTOM 
            : Kidoz.BANNER_POSITION.TOP;
          // bannerReady pushes Ad and bannerError pushes Fail, and this stream is the banner's
          // availability feed.
          var cacheResult = new Subject<CacheResult>();
          Kidoz.bannerReady += _ => cacheResult.push(CacheResult.Ad);
          Kidoz.bannerError += _ => cacheResult.push(CacheResult.Fail);
          return bannerFnsWithoutCheck(
            network: AdNetwork.Kidoz,
            load: () => Kidoz.loadBanner(false, bp),
            show: showBannerOnUI, hide: hideBannerOnUI, onAvailabilityChange: cacheResult
          );
        },
        setupInterstitials: (data) => {
          // Three SDK outcomes map to cache results: ready gives Ad, load failure gives Fail and
          // no offers gives NoFill.
          var cacheResult = new Subject<CacheResult>();
          Kidoz.interstitialReady += _ => cacheResult.push(CacheResult.Ad);
          Kidoz.interstitialOnLoadFail += _ => cacheResult.push(CacheResult.Fail);
          Kidoz.interstitialOnNoOffers += _ => cacheResult.push(CacheResult.NoFill);

          // The report callback is subscribed just before each show, so it receives the open and
          // close events of that show.
          var events = new SingleSubscriberAdEventListeners();
          Kidoz.interstitialOpen += _ => events.shown.push(F.unit);
          Kidoz.interstitialClose += _ => events.closed.push(F.unit);

          return interstitialFns(NETWORK, 
            loadInterstitial: () => checkStatus("load interstitial", Kidoz.loadInterstitialAd(false)),
            showInterstitial: report => {
              events.subscribe(report);
              checkStatus("show interstitial", Kidoz.showInterstitial());
            },
            onAvailabilityChange: cacheResult,
            getIsLoaded: () => Kidoz.getIsInterstitialLoaded()
          );
        },
        setupRewarded: (data) => {
          var cacheResult = new Subject<CacheResult>();
          Kidoz.rewardedReady += _ => cacheResult.push(CacheResult.Ad);
          Kidoz.rewardedOnLoadFail += _ => cacheResult.push(CacheResult.Fail);
          Kidoz.rewardedOnNoOffers += _ => cacheResult.push(CacheResult.NoFill);
          
          // The future completes true on onRewardedDone and false on rewardedClose. Because
          // tryComplete is used, whichever event comes first decides the result and later events
          // are ignored. Both handlers are detached once the future completes, so a later show
          // cannot complete an earlier promise.
          Fn<Future<bool>> showRewarded = () =>
            Future<bool>.async((promise, future) => {
              Action<string> 
                onCompleted = _ => promise.tryComplete(true), 
                onDismiss = _ => promise.tryComplete(false);
              Kidoz.rewardedClose += onDismiss;
              Kidoz.onRewardedDone += onCompleted;
              future.onComplete(_ => {
                Kidoz.rewardedClose -= onDismiss;
                Kidoz.onRewardedDone -= onCompleted;
              });
              // The handlers are attached before showing, so an event raised during the call is
              // not missed. A show the SDK refuses counts as not watched.
              if (!checkStatus("show rewarded", Kidoz.showRewarded())) promise.tryComplete(false);
            });
          
          return rewardedFns(AdNetwork.Kidoz,
            load: () => checkStatus("load rewarded", Kidoz.loadRewardedAd(false)),
            show: showRewarded, onAvailabilityChange: cacheResult,
            getIsLoaded: () => Kidoz.getIsRewardedLoaded()
          );
        },
        setupOfferwall: (data, report) => {
          // Start is reported during setup, and Done is reported each time the SDK raises
          // panelReady.
          report(AdNetwork.Kidoz, AdFetchReportState.Start);

          var sdkCfg = data.cfg.sdkButton;
          Kidoz.panelReady += _ => report(AdNetwork.Kidoz, AdFetchReportState.Done);

          // addPanelToView runs only when the value is first forced. The value is the SDK status,
          // which setSdkButtonState checks.
          var view = F.lazy(() => {
            if (LORVARELGame.adNetworkLogging.value) 
              log(NETWORK, "Panel inited", $"type: {sdkCfg.panelType}, pos: {sdkCfg.handlePosition}");
            return Kidoz.addPanelToView(sdkCfg.panelType, sdkCfg.handlePosition);
          });
          
          // Holds the wanted panel visibility, and after panelReady each change is applied through
          // setSdkButtonState.
          var showPanel = RxRef.a(false);
          Kidoz.panelReady += _ => showPanel.subscribe(show => setSdkButtonState(view, show));

          Action showPanelLambda = () => {
            // Forces panel creation before the wanted visibility changes.
            view.getM();
            showPanel.value = true;
          };

          Action hidePanelLambda = () => {
            view.getM();
            // The panel is collapsed before the wanted visibility is set to false.
            Kidoz.collapsePanelView();
            showPanel.value = false;
          };

          AbstractOfferwallFns moreExpensiveThanBannerFns = new SdkHandledOfferwallFns(
            AdNetwork.Kidoz,
            enable: showPanelLambda,
            disable: hidePanelLambda
          );

          // The config's moreExpensiveThanBanner value is passed along with the enable and disable
          // functions.
          return new LorvarelOfferwall(
            moreExpensiveThanBannerFns: moreExpensiveThanBannerFns,
            moreExpensiveThanBanner: data.cfg.moreExpensiveThanBanner
          );
        }
      );

    struct FactoryData {
      public readonly KidozCfg cfg;

      public FactoryData(KidozCfg cfg) {
        this.cfg = cfg;
      }
    }

    /// <summary>
    /// A status of 0 means success, and anything else is logged with the operation name and gives
    /// false. For example, status 3 from the interstitial load logs "Kidoz load interstitial
    /// returned status 3" and returns false.
    /// </summary>
    static bool checkStatus(string name, int status) {
      if (status == 0) return true;

      Log.error($"Kidoz {name} returned status {status}");
      return false;
    }

    /// <summary>
    /// The visibility is not changed when panel creation returned a non-zero status. Reading
    /// view.get creates the panel if nothing has forced it yet.
    /// </summary>
    static void setSdkButtonState(LazyVal<int> view, bool visible) {
      if (!checkStatus("panel init", view.get)) return;
      
      var result = Kidoz.changePanelVisibility(visible);
      if (result != 0)
        Log.error($"Error while setting kidoz panel visibility to {visible}: {result}");
    }

    /// <summary>
    /// Banner show and hide calls are dispatched to the Android UI thread through
    /// AndroidActivity.runOnUI.
    /// </summary>
    static void showBannerOnUI() => AndroidActivity.runOnUI(Kidoz.showBanner);

    static void hideBannerOnUI() => AndroidActivity.runOnUI(Kidoz.hideBanner);
  }
}
