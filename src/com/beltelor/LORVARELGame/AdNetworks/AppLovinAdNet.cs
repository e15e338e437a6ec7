using System;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Reactive;
using UnityEngine;
using Object = UnityEngine.Object;

namespace com.beltelor.LORVARELGame.AdNetworks {
  /// <summary>
  /// AppLovin's SDK, whose events come by name to the AppLovinCallbacks object.
  /// </summary>
  class AppLovinAdNet : AdNetworkProviderHelpers {
    const AdNetwork NETWORK = AdNetwork.AppLovin;

    public static readonly AdNetworkProvider.IFactory factory = new AdNetworkProvider.Factory<AppLovinCallbacks>(
      NETWORK, new[] { RuntimePlatform.Android },
      initData => {
        var go = new GameObject("AppLovin Callbacks");
        Object.DontDestroyOnLoad(go);
        var callbacks = go.AddComponent<AppLovinCallbacks>();
        if (LORVARELGame.adNetworkLogging.value) callbacks.eventReceived += logger<string>(NETWORK, "event");
        AppLovin.SetUnityAdListener(go.name);
        AppLovin.InitializeSdk();
        return createData(callbacks);
      },
      null,
      callbacks => {
        var events = new SingleSubscriberAdEventListeners();
        callbacks.onInterstitialDisplayed += () => events.shown.push(F.unit);
        callbacks.onAdClicked += () => events.clicked.push(F.unit);
        callbacks.onInterstitialHidden += () => events.closed.push(F.unit);
        var loaded = new Subject<CacheResult>();
        callbacks.onInterstitialLoad += ok => loaded.push(ok ? CacheResult.Ad : CacheResult.NoFill);
        return interstitialFns(NETWORK, AppLovin.PreloadInterstitial, report => {
          events.subscribe(report);
          AppLovin.ShowInterstitial();
        }, loaded, AppLovin.HasPreloadedInterstitial);
      },
      callbacks => {
        var loaded = new Subject<CacheResult>();
        callbacks.onRewardedLoad += ok => loaded.push(ok ? CacheResult.Ad : CacheResult.NoFill);
        // Approval completes it as watched, hiding before that as not watched.
        return rewardedFns(NETWORK, AppLovin.LoadRewardedInterstitial, () => Future<bool>.async((p, f) => {
          Action approved = () => p.tryComplete(true), hidden = () => p.tryComplete(false);
          callbacks.onRewardApproved += approved;
          callbacks.onRewardedHidden += hidden;
          f.onComplete(_ => {
            callbacks.onRewardApproved -= approved;
            callbacks.onRewardedHidden -= hidden;
          });
          AppLovin.ShowRewardedInterstitial();
        }), loaded, AppLovin.IsIncentInterstitialReady);
      }
    );
  }
}
