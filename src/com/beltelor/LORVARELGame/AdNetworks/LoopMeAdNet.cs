/*
 * Builds an Android ad provider factory for LoopMe-style banner, interstitial and rewarded ads.
 * The caller supplies the AdNetwork value and a function that picks the config section, so the
 * same code can serve more than one network entry. Init creates one listener per ad type and
 * stores them in FactoryData. Every later setup step attaches its handlers to those shared
 * listeners, so the debug console ad objects built with the same listeners fire the same handlers.
 * Load, fail and expire events become CacheResult pushes, and a rewarded show resolves as a
 * Future<bool>.
 */
using System;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.CalroRa.Android.Ads;
using com.beltelor.CalroRa.Components.DebugConsole;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Reactive;
using com.beltelor.CalroRa.Utilities;
using UnityEngine;
using static com.beltelor.LORVARELGame.AdNetworks.AdNetworkProviderHelpers;

namespace com.beltelor.LORVARELGame.AdNetworks {
  public class LoopMeAdNet : AdNetworkProviderHelpers {
    /// <summary>
    /// Holds the three per-type listeners and the selected config, which are created at init and
    /// shared by the setup steps.
    /// </summary>
    struct FactoryData {
      public readonly LoopMeAdListener 
        bannerListener,
        interstitialListener,
        rewardedListener;

      public readonly LoopMeCfg cfg;
      public FactoryData(
        LoopMeAdListener bannerListener, 
        LoopMeAdListener interstitialListener, 
        LoopMeAdListener rewardedListener, 
        LoopMeCfg cfg
      ) {
        this.bannerListener = bannerListener;
        this.interstitialListener = interstitialListener;
        this.rewardedListener = rewardedListener;
        this.cfg = cfg;
      }
    }


    /// <summary>
    /// The prefix tells the ad types apart in the log. adLoadFailed is the only event here that
    /// also logs its message.
    /// </summary>
    static void setupDebugListeners(
      AdNetwork NETWORK,  string prefix, LoopMeAdListener listener
      ) {      
      listener.adLoadSucceeded += logger0(NETWORK, $"{prefix} adLoadSucceeded");
      listener.adDismissed += logger0(NETWORK, $"{prefix} adDismissed");
      listener.adDisplayed += logger0(NETWORK, $"{prefix} adDisplayed");
      listener.adInteraction += logger0(NETWORK, $"{prefix} adInteraction");
      listener.adLoadFailed += message => log(NETWORK, $"{prefix} adLoadFailed", message);
      listener.adRewardActionCompleted += logger0(NETWORK, $"{prefix} adRewardActionCompleted");
      listener.userLeftApplication += logger0(NETWORK, $"{prefix} userLeftApplication");
      listener.adReceived += logger0(NETWORK, $"{prefix} adReceived");
      listener.adDisplayFailed += logger0(NETWORK, $"{prefix} adDisplayFailed");
      listener.adWillDisplay += logger0(NETWORK, $"{prefix} adWillDisplay");
    }

    public static AdNetworkProvider.IFactory factory(
      AdNetwork NETWORK, 
      Fn<LORVARELConfig, LoopMeCfg> getCfg
    ) =>  new AdNetworkProvider.Factory<FactoryData>(NETWORK, new[] { RuntimePlatform.Android },
      initData => {
        var cfg = getCfg(initData.cfg);
        var bannerListener = new LoopMeAdListener();
        var interstitialListener = new LoopMeAdListener();
        var rewardedListener = new LoopMeAdListener();
        if (LORVARELGame.adNetworkLogging.value) {
          setupDebugListeners(NETWORK, "banner", bannerListener);
          setupDebugListeners(NETWORK, "interstitial", interstitialListener);
          setupDebugListeners(NETWORK, "rewarded", rewardedListener);
        }

        DConsole.instance.onShow += dc => {
          var r = dc.registrarFor(NETWORK.ToString());
          // The flag is captured by the banner factory below, so a banner created from the console
          // uses the most recent "top banner" choice. The flag resets to false on every console
          // show.
          bool isTopBanner = false;
          foreach (var t in DConsole.bools) r.register($"top banner={t}", () => { isTopBanner = t; });

          // These console-made ads share the real listeners, so their events also reach any
          // handlers that the setup steps attached.
          registerBannerDConsole(r, "banner",
            () => new LoopMeBanner(cfg.bannerAppKey, isTopBanner, bannerListener)
          );
          registerInterstitialDConsole(r, "interstitial",
            () => new LoopMeInterstitial(cfg.interstitialAppKey, interstitialListener)
          );
          registerInterstitialDConsole(r, "rewarded", 
            () => new LoopMeInterstitial(cfg.rewardedAppKey, rewardedListener)
          );
        };

        return createData(new FactoryData(bannerListener, interstitialListener, rewardedListener, cfg));
      }, 
      (FactoryData data, BannerCfg.Type type) => {
        // While the banner is visible, load success and failure events are not pushed as cache
        // results.
        var isShowing = false;
        var bannerLoaded = new Subject<CacheResult>();
        
        // The Top type passes true for the top placement, and every other type passes false.
        var banner = new LoopMeBanner(data.cfg.bannerAppKey, type == BannerCfg.Type.Top, data.bannerListener);
        data.bannerListener.adLoadSucceeded += () => { 
          if (!isShowing) bannerLoaded.push(CacheResult.Ad); 
        };
        data.bannerListener.adLoadFailed += __ => { 
          if (!isShowing) bannerLoaded.push(CacheResult.Fail); 
        };        
        
        return bannerFnsWithoutCheck(
          NETWORK, () => banner.load(),
          () => {
            banner.setVisibility(true);
            isShowing = true;
          },
          () => {
            banner.setVisibility(false);
            isShowing = false;
          },
          bannerLoaded
        );
      }, 
      (FactoryData data) => {
        var interstitial = new LoopMeInterstitial(data.cfg.interstitialAppKey, data.interstitialListener);
        var onCacheResult = new Subject<CacheResult>();
        
        data.interstitialListener.adLoadFailed += _ => onCacheResult.push(CacheResult.Fail);
        data.interstitialListener.adLoadSucceeded += () => onCacheResult.push(CacheResult.Ad);
        // An expire event is reported as Expired, so availability reflects an ad that was loaded
        // but is no longer usable.
        data.interstitialListener.onExpire += () => onCacheResult.push(CacheResult.Expired);
        
        var listeners = new SingleSubscriberAdEventListeners();
        data.interstitialListener.adDisplayed += () => listeners.shown.push(F.unit);
        data.interstitialListener.adInteraction += () => listeners.clicked.push(F.unit);
        data.interstitialListener.adDismissed += () => listeners.closed.push(F.unit);
        
        return standardInterstitialFns(NETWORK, interstitial, onCacheResult, listeners);
      },
      (FactoryData data) => {
        LoopMeInterstitial rewarded =
          new LoopMeInterstitial(data.cfg.rewardedAppKey, data.rewardedListener);

        var onCacheResult = new Subject<CacheResult>();
        
        // The future completes true on adRewardActionCompleted and false on adDismissed, and the
        // first of the two wins because tryComplete is used. Both handlers are removed on
        // completion, so they cannot affect a later show.
        Fn<Future<bool>> show = () => Future<bool>.async((promise, future) => {
            Action 
              onCompleted = () => promise.tryComplete(true), 
              onDismiss = () => promise.tryComplete(false);
            data.rewardedListener.adDismissed += onDismiss;
            data.rewardedListener.adRewardActionCompleted += onCompleted;
            future.onComplete(_ => {
              data.rewardedListener.adDismissed -= onDismiss;
              data.rewardedListener.adRewardActionCompleted -= onCompleted;
            });
            // show runs only after both handlers are attached, so events it raises are caught.
            rewarded.show();
          });

        data.rewardedListener.adLoadSucceeded += () => onCacheResult.push(CacheResult.Ad);
        data.rewardedListener.adLoadFailed += _ => onCacheResult.push(CacheResult.Fail);
        data.rewardedListener.onExpire += () => onCacheResult.push(CacheResult.Expired);
        
        // The loaded state is read directly from the rewarded object's ready flag.
        return rewardedFns(NETWORK, load: () => rewarded.load(), show: show, onAvailabilityChange: onCacheResult,
          getIsLoaded: () => rewarded.ready);
      }, null);
  }
}
