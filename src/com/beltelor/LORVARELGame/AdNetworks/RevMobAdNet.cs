/*
 * Connects the RevMob SDK to the provider system for banners, interstitials and rewarded video,
 * with no offerwall. Init creates a GameObject that lasts across scenes and carries
 * RevMobCallbacks, starts RevMob with that object's name, and packs config, session and callbacks
 * together. Banner setup keeps the last created banner and a hasBanner flag, which is set when a
 * banner is received. Interstitial and rewarded setups wait for session start, create an ad, take
 * the next received or failed signal, and push either a show function or a failure.
 */
using System;
using JetBrains.Annotations;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.AdNetworks.waterfall_controller;
using com.beltelor.CalroRa.Android;
using com.beltelor.CalroRa.Android.Ads;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Logger;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.Components.DebugConsole;
using com.beltelor.CalroRa.Reactive;
using com.beltelor.CalroRa.Concurrent;
using UnityEngine;
using Log = com.beltelor.CalroRa.Logger.Log;
using static com.beltelor.CalroRa.Functional.F;
using static com.beltelor.LORVARELGame.AdNetworks.AdNetworkProviderHelpers;

namespace com.beltelor.LORVARELGame.AdNetworks {
  class RevMobAdNet : AdNetworkProviderHelpers {
    public const AdNetwork NETWORK = AdNetwork.RevMob;

    /// <summary>
    /// Maps the banner position to its rectangle from config. Any other enum value throws an
    /// ArgumentException.
    /// </summary>
    static Rect rectSolver(BannerCfg.Type type, RevMobCfg config) {
      switch (type) {
        case BannerCfg.Type.Bottom: return config.bottomBannerRect;
        case BannerCfg.Type.Top: return config.topBannerRect;
        default: return throws<Rect>(
          new ArgumentException($"Unknown banner type: {type}")
        );
      }
    }

    public static readonly AdNetworkProvider.Factory<RevMobFactoryData> factory =
      new AdNetworkProvider.Factory<RevMobFactoryData>(
        AdNetwork.RevMob, new[] {RuntimePlatform.Android},
        initData => {
          var config = initData.cfg;

          // Used by RevMob internally
          var callbackObject = new GameObject("RevMob Callbacks Listener");
          var callbacks = callbackObject.AddComponent<RevMobCallbacks>();
          // DontDestroyOnLoad keeps this callback object alive across scene loads, so the SDK
          // callbacks still have a target after the scene changes.
          UnityEngine.Object.DontDestroyOnLoad(callbackObject);

          var revmob = RevMob.Start(
            new System.Collections.Generic.Dictionary<string, string> {{"Android", config.revmob.appId}},
            callbackObject.name
          );

          DConsole.instance.onShow += dc => {
            var reg = dc.registrarFor($"{AdNetwork.RevMob} initFactory");
            reg.register("Print Ad Status", () => AdNetwork.RevMob.logAdStatus());
          };

          return createData(new RevMobFactoryData(config.revmob, revmob, callbacks));
        },
        setupBanners: new AdNetworkProvider.Factory<RevMobFactoryData>.CreateBannerFns((data, type) => {
          // Each fetch overwrites this with a newly created banner. Show and hide act only on the
          // banner held at that moment.
          Option<RevMobBanner> bannerOpt = F.none<RevMobBanner>();
          // Set true on bannerReceived and cleared when hide releases the banner. Show does
          // nothing and isLoaded reports false while it is false.
          var hasBanner = false;
          var rect = rectSolver(type, data.config);
          if (Log.isDebug) Log.rdebug($"Creating revmob banner for {type}");
          // The float rectangle is truncated to ints, so an xMin of 10.7 becomes 10.
          Fn<RevMobBanner> createBanner = () => data.revmob.CreateBanner(
              (int) rect.xMin, (int) rect.yMin, (int) rect.width, (int) rect.height
          );
          
          var showHideFns = new BannerShowHideFns(
            show: () => {
              if (hasBanner) foreach (var banner in bannerOpt) banner.Show();
            }, hide: () => {
              // With reloadBannerOnHide set, hide releases the banner and clears hasBanner, so a
              // later show does nothing until a new fetch delivers a banner. Without it, the
              // banner is only hidden and can be shown again.
              if (data.config.reloadBannerOnHide) {
                foreach (var banner in bannerOpt) banner.Release();
                hasBanner = false;
              }
              else foreach (var banner in bannerOpt) banner.Hide();
            }
          );

          var cacheResult = new Subject<CacheResult>();
          // These signals come from the shared callbacks object and are not tied to a particular
          // banner, so any banner event updates this state.
          data.callbacks.bannerReceived.subscribe(_ => {
            hasBanner = true;
            cacheResult.push(CacheResult.Ad);
          });
          data.callbacks.bannerFailed.subscribe(_ => {
            cacheResult.push(CacheResult.Fail);
          });

          Action fetch = () => bannerOpt = createBanner().some();
          // The console commands are added only after the RevMob session has started.
          data.callbacks.sessionStarted.onComplete(_ =>
            DConsole.instance.onShow += dc => {
              var reg =
                dc.registrarFor(
                  $"{AdNetwork.RevMob} setupBanners"
                );
              reg.register("Fetch Banner", () => fetch());
              reg.register("Has Banner?", () => hasBanner);
              reg.register("Show", () => {
                foreach (var banner in bannerOpt) banner.Show();
              });
              reg.register("Hide", () => {
                foreach (var banner in bannerOpt) banner.Hide();
              });
            }
          );

          return bannerFns(
            NETWORK, fetch, () => hasBanner, 
            showFn: showHideFns.show,
            hideFn: showHideFns.hide, 
            cacheResult: cacheResult
          );
        }),
        setupInterstitials: (data) => {
          // Merges the two callback streams into one, with true for received and false for failed.
          // Each fetch then takes only the first signal after it creates its ad.
          var interstitialResult = data.callbacks.interstitialReceived.map(_ => true)
            .join(data.callbacks.interstitialFailed.map(_ => false));

          var cacheResult = new Subject<IAdStatus<ShowInterstitialFn>>();
          
          return new InterstitialFns(
            AdWaterfallInit.a(NETWORK, 
              startFetch: () => { 
                data.callbacks.sessionStarted.onComplete(_ => {
                  var interstitial = data.revmob.CreateFullscreen();
                  interstitialResult.subscribeForOneEvent(cached => { 
                    if (cached) {
                      cacheResult.push(AdStatus<ShowInterstitialFn>.GotAd.a(
                        new ShowInterstitialFn(report => {
                          interstitial.Show();
                          // Release is scheduled through ASync.WithDelay instead of running right
                          // after Show.
                          ASync.WithDelay(10, () => interstitial.Release());
                        })
                      ));
                    }
                    else {
                      // A failed interstitial is released at once, and a general failure is pushed
                      // in place of a show function.
                      interstitial.Release();
                      cacheResult.push(AdStatus<ShowInterstitialFn>.Failure.generalInstance);
                    }
                  });
                });
              },
              adStatusChanged: cacheResult
            )
          );
        },
        setupRewarded: (data) => {
          var incentivizedResult = data.callbacks.incentivizedReceived.map(_ => true)
            .join(data.callbacks.incentivizedFailed.map(_ => false));

          var cacheResult = new Subject<IAdStatus<ShowRewardedFn>>();

          Action load = () => {
            data.callbacks.sessionStarted.onComplete(_ => {
              var rewarded = data.revmob.CreateRewardedVideo();
              incentivizedResult.subscribeForOneEvent(cached => {
                if (cached) {
                  cacheResult.push(AdStatus<ShowRewardedFn>.GotAd.a(
                    new ShowRewardedFn(() => {
                      // The future is made before ShowRewardedVideo, so a finish signal raised
                      // during the show is caught. It only ever yields true.
                      var reward = data.callbacks.incentivizedFinished
                        .toFuture().map(__ => true);
                      rewarded.ShowRewardedVideo();
                      ASync.WithDelay(10, () => rewarded.Release());
                      return reward;
                    })
                  ));
                }
                else {
                  rewarded.Release();
                  cacheResult.push(AdStatus<ShowRewardedFn>.Failure.generalInstance);
                }
              });
            });
          };

          // Follows the same wait-create-take-one-signal flow as the interstitials, with the
          // reward future as the result of each show.
          return new RewardedFns(AdWaterfallInit.a(NETWORK, load, cacheResult));
        },
        setupOfferwall: null
      );
    
    /// <summary>
    /// Holds the RevMob config section, the started session and the callback component from init
    /// for use by each ad-type setup.
    /// </summary>
    [PublicAPI] internal struct RevMobFactoryData {
      public readonly RevMobCfg config;
      public readonly RevMob revmob;
      public readonly RevMobCallbacks callbacks;
      public RevMobFactoryData(RevMobCfg config, RevMob revmob, RevMobCallbacks callbacks) {
        this.config = config;
        this.revmob = revmob;
        this.callbacks = callbacks;
      }
    }
  }
}
