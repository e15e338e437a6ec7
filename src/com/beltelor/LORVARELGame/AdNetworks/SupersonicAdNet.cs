/*
 * Defines the Supersonic factory for Android on top of the IronSource Agent and its static
 * IronSourceEvents. Init creates an event-receiving component, starts the SDK with the app key,
 * optionally logs every event and adds console commands for the two rewarded placements. The
 * interstitial and rewarded builders subscribe to the same static events and turn them into
 * availability subjects and report events. The banner slot and the last slot are null.
 */
namespace com.beltelor.LORVARELGame.AdNetworks {
	using System.Collections.Generic;
	using CalroRa.Concurrent;
	using Configuration;
	using CalroRa.Functional;
	using CalroRa.Components.DebugConsole;
	using CalroRa.Extensions;
	using CalroRa.Reactive;
	using UnityEngine;

	class SupersonicAdNet : AdNetworkProviderHelpers {
		const AdNetwork NETWORK = AdNetwork.Supersonic;

		struct SupersonicFactoryData {
			public readonly SupersonicCfg cfg;

			public SupersonicFactoryData(SupersonicCfg cfg) {
				this.cfg = cfg;
			}
		}

		public static readonly AdNetworkProvider.IFactory factory = new AdNetworkProvider.Factory<SupersonicFactoryData>(
			AdNetwork.Supersonic, new[] { RuntimePlatform.Android },

			initData => {
				var cfg = initData.cfg.supersonic;
				// The IronSourceEvents component is attached to a new GameObject, while the
				// handlers below subscribe to its static events and never use the instance.
				new GameObject().AddComponent<IronSourceEvents>();
				IronSource.Agent.init(cfg.appKey);
				// Logging is opt-in: logger0 wraps parameterless events, and logger<T> wraps
				// events carrying a placement, error, flag or dictionary.
				if (LORVARELGame.adNetworkLogging.value) {
					IronSourceEvents.onRewardedVideoAdOpenedEvent += logger0(NETWORK, nameof(IronSourceEvents.onRewardedVideoAdOpenedEvent));
					IronSourceEvents.onRewardedVideoAdClosedEvent += logger0(NETWORK, nameof(IronSourceEvents.onRewardedVideoAdClosedEvent));
					IronSourceEvents.onRewardedVideoAdStartedEvent += logger0(NETWORK, nameof(IronSourceEvents.onRewardedVideoAdStartedEvent));
					IronSourceEvents.onRewardedVideoAdEndedEvent += logger0(NETWORK, nameof(IronSourceEvents.onRewardedVideoAdEndedEvent));
					IronSourceEvents.onRewardedVideoAdRewardedEvent += logger<IronSourcePlacement>(NETWORK, nameof(IronSourceEvents.onRewardedVideoAdRewardedEvent));
					IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += logger<bool>(NETWORK, nameof(IronSourceEvents.onRewardedVideoAvailabilityChangedEvent));
					IronSourceEvents.onRewardedVideoAdShowFailedEvent += logger<IronSourceError>(NETWORK, nameof(IronSourceEvents.onRewardedVideoAdShowFailedEvent));
					IronSourceEvents.onInterstitialAdLoadFailedEvent += logger<IronSourceError>(NETWORK, nameof(IronSourceEvents.onInterstitialAdLoadFailedEvent));
					IronSourceEvents.onInterstitialAdReadyEvent += logger0(NETWORK, nameof(IronSourceEvents.onInterstitialAdReadyEvent));
					IronSourceEvents.onInterstitialAdShowSucceededEvent += logger0(NETWORK, nameof(IronSourceEvents.onInterstitialAdShowSucceededEvent));
					IronSourceEvents.onInterstitialAdShowFailedEvent += logger<IronSourceError>(NETWORK, nameof(IronSourceEvents.onInterstitialAdShowFailedEvent));
					IronSourceEvents.onInterstitialAdClickedEvent += logger0(NETWORK, nameof(IronSourceEvents.onInterstitialAdClickedEvent));
					IronSourceEvents.onInterstitialAdClosedEvent += logger0(NETWORK, nameof(IronSourceEvents.onInterstitialAdClosedEvent));
					IronSourceEvents.onInterstitialAdOpenedEvent += logger0(NETWORK, nameof(IronSourceEvents.onInterstitialAdOpenedEvent));
					IronSourceEvents.onInterstitialAdRewardedEvent += logger0(NETWORK, nameof(IronSourceEvents.onInterstitialAdRewardedEvent));
					IronSourceEvents.onOfferwallAvailableEvent += logger<bool>(NETWORK, nameof(IronSourceEvents.onOfferwallAvailableEvent));
					IronSourceEvents.onOfferwallOpenedEvent += logger0(NETWORK, nameof(IronSourceEvents.onOfferwallOpenedEvent));
					IronSourceEvents.onOfferwallShowFailedEvent += logger<IronSourceError>(NETWORK, nameof(IronSourceEvents.onOfferwallShowFailedEvent));
					IronSourceEvents.onOfferwallClosedEvent += logger0(NETWORK, nameof(IronSourceEvents.onOfferwallClosedEvent));
					IronSourceEvents.onGetOfferwallCreditsFailedEvent += logger<IronSourceError>(NETWORK, nameof(IronSourceEvents.onGetOfferwallCreditsFailedEvent));
					IronSourceEvents.onOfferwallAdCreditedEvent += logger<Dictionary<string, object>>(NETWORK, nameof(IronSourceEvents.onOfferwallAdCreditedEvent));
				}
				DConsole.instance.onShow += dc => {
					var registrar = dc.registrarFor(NETWORK.ToString());
					var rvRegistrar = registrar.subRegistrarFor("rewardedVideo");
					// Two placements come from config: incentivizedName, which the rewarded
					// builder uses, and videoName, which is reachable only from these console
					// commands.
					rvRegistrar.register("showVideo (incentivized)", () => IronSource.Agent.showRewardedVideo(cfg.incentivizedName));
					rvRegistrar.register("showVideo", () => IronSource.Agent.showRewardedVideo(cfg.videoName));
					rvRegistrar.register("isAdCapped (incentivized)", () => IronSource.Agent.isRewardedVideoPlacementCapped(cfg.incentivizedName));
					rvRegistrar.register("isAdCapped (simple)", () => IronSource.Agent.isRewardedVideoPlacementCapped(cfg.videoName));
				};
				return createData(new SupersonicFactoryData(cfg));
			},

			null,

			data => {
				var onAvailabilityChange = new Subject<CacheResult>();
				// Ready pushes Ad and load failure pushes Fail, so the availability subject
				// mirrors the SDK's interstitial load outcome.
				IronSourceEvents.onInterstitialAdReadyEvent += () => onAvailabilityChange.push(CacheResult.Ad);
				IronSourceEvents.onInterstitialAdLoadFailedEvent += _ => onAvailabilityChange.push(CacheResult.Fail);
				// Shown, clicked and closed callbacks are forwarded into one listener set, and the
				// report given at show time is subscribed to it before showInterstitial.
				var events = new SingleSubscriberAdEventListeners();
				IronSourceEvents.onInterstitialAdShowSucceededEvent +=
					() => events.shown.push(F.unit);
				IronSourceEvents.onInterstitialAdClickedEvent +=
					() => events.clicked.push(F.unit);
				IronSourceEvents.onInterstitialAdClosedEvent +=
					() => events.closed.push(F.unit);
				return interstitialFns(
					NETWORK,
					() => IronSource.Agent.loadInterstitial(),
					report => {
						events.subscribe(report);
						IronSource.Agent.showInterstitial();
					},
					onAvailabilityChange,
					() => IronSource.Agent.isInterstitialReady()
				);
			},

			data => {
				// Each call creates a new Future: rewarded completes it with true, and closed or
				// failed-to-show complete it with false. All three handlers are added before
				// showRewardedVideo so events raised during that call are caught, and they are
				// removed on completion so later shows don't touch this promise.
				Fn<Future<bool>> showRewardedVideo = () => Future<bool>.async(
					(p, f) => {
						System.Action<IronSourcePlacement> didComplete = _ => p.complete(true);
						System.Action didNotComplete = () => p.complete(false);
						System.Action<IronSourceError> didFailToShow = _ => didNotComplete();
						IronSourceEvents.onRewardedVideoAdRewardedEvent += didComplete;
						IronSourceEvents.onRewardedVideoAdClosedEvent += didNotComplete;
						IronSourceEvents.onRewardedVideoAdShowFailedEvent += didFailToShow;
						f.onComplete(_ => {
							IronSourceEvents.onRewardedVideoAdRewardedEvent -= didComplete;
							IronSourceEvents.onRewardedVideoAdClosedEvent -= didNotComplete;
							IronSourceEvents.onRewardedVideoAdShowFailedEvent -= didFailToShow;
						});
						IronSource.Agent.showRewardedVideo(data.cfg.incentivizedName);
					}
				);
				var cacheResult = new Subject<CacheResult>();
				// Remembers the last reported availability so that losing an ad can be told apart
				// from never getting one. For example, true gives Ad, then false gives Expired,
				// and another false gives Fail.
				var hasAdCached = false;
				IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += available => {
					cacheResult.push(
						available ? CacheResult.Ad
						: hasAdCached ? CacheResult.Expired
						: CacheResult.Fail
					);
					hasAdCached = available;
				};
				return rewardedFns(
					NETWORK,
					() => { },
					showRewardedVideo,
					cacheResult, () => IronSource.Agent.isRewardedVideoAvailable()
				);
			},

			null
		);
	}
}
