/*
 * Defines the SuperAwesome network's ad factory for Android from three callbacks, with the
 * remaining two slots null. The init callback reads the SuperAwesome config and the global
 * test-mode flag and packs them into FactoryData. The banner and interstitial builders read only
 * that FactoryData. Init also hooks the debug console so that, whenever it opens, it offers
 * commands to choose banner position, size, color and parental gate, and then to create, query,
 * play or close one test banner.
 */
namespace com.beltelor.LORVARELGame.AdNetworks {
	using System.Collections.Immutable;
	using Configuration;
	using CalroRa;
	using CalroRa.Extensions;
	using CalroRa.Components.DebugConsole;
	using CalroRa.Concurrent;
	using CalroRa.Functional;
	using CalroRa.Reactive;
	using UnityEngine;

	class SuperAwesomeAdNet : SuperAwesomeHelpers {
		public const AdNetwork NETWORK = AdNetwork.SuperAwesome;

		/// <summary>
		/// Config and test mode are captured once in init, and the builders use these copies
		/// instead of the global setting; the struct is internal so SuperAwesomeVideoAdNet can
		/// reuse it.
		/// </summary>
		internal struct FactoryData {
			public readonly SuperAwesomeCfg cfg;
			public readonly bool testModeEnabled;

			public FactoryData(SuperAwesomeCfg cfg, bool testModeEnabled) {
				this.cfg = cfg;
				this.testModeEnabled = testModeEnabled;
			}
		}

		public static readonly AdNetworkProvider.IFactory factory = new AdNetworkProvider.Factory<FactoryData>(
			AdNetwork.SuperAwesome, new[] { RuntimePlatform.Android },

			initData => {
				var cfg = initData.cfg.superAwesome;
				// The same test-mode value goes to console-created banners and into FactoryData.
				var testMode = LORVARELGame.adNetworkTestMode.value;
				// All the locals below live inside this handler, so each time the console opens
				// they reset to bottom, 320x50, transparent and gate off.
				DConsole.instance.onShow += dc => {
					var registrar = dc.registrarFor(NETWORK.ToString());
					registrar.register("SDK version", SuperAwesome.SuperAwesome.instance.getSdkVersion);

					// Banner
					var position = SuperAwesome.SABannerPosition.ABSOLUTE_BOTTOM;
					var size = SuperAwesomeCfg.BannerSize.LEADER_320_50;
					var bannerColor = SuperAwesomeCfg.BannerColor.TRANSPARENT;
					var parentalGateEnabled = false;

					SuperAwesome.SABannerPosition[] positions = {
						SuperAwesome.SABannerPosition.ABSOLUTE_BOTTOM, SuperAwesome.SABannerPosition.ABSOLUTE_TOP
					};
					// Each lambda captures its own loop value and writes the shared local, so a
					// later "banner create" uses whichever option was picked last.
					foreach (var p in positions) {
						registrar.register($"position={p}", () => position = p);
					}
					SuperAwesomeCfg.BannerSize[] sizes = {
						SuperAwesomeCfg.BannerSize.LEADER_320_50, SuperAwesomeCfg.BannerSize.LEADER_300_50,
						SuperAwesomeCfg.BannerSize.MPU_300_250, SuperAwesomeCfg.BannerSize.LEADER_728_90
					};
					foreach (var s in sizes) {
						registrar.register($"size={s}", () => size = s);
					}
					SuperAwesomeCfg.BannerColor[] colors = {
						SuperAwesomeCfg.BannerColor.GRAY, SuperAwesomeCfg.BannerColor.TRANSPARENT
					};
					foreach (var c in colors) {
						registrar.register($"color={c}", () => bannerColor = c);
					}
					foreach (var b in DConsole.bools) {
						registrar.register($"parentalGate={b}", () => parentalGateEnabled = b);
					}

					// Holds at most one console banner, and each create command replaces it.
					Option<SuperAwesome.SABannerAd> bannerOpt = F.none<SuperAwesome.SABannerAd>();
					foreach (var banner in cfg.banners) {
						registrar.register(
							$"banner create id = {banner._1}",
							() => bannerOpt = createBanner(
								NETWORK, banner._1, position, size, bannerColor, parentalGateEnabled,
								test: testMode
							).some()
						);
					}
					// Mapping over the Option gives none when no banner has been created yet.
					registrar.register("banner hasAdAvailable", () => bannerOpt.map(b => b.hasAdAvailable()));
					registrar.register("banner play", () => {
						// The foreach over an Option runs only when a banner exists, so play and
						// close do nothing before a create.
						foreach (var b in bannerOpt) b.play();
					});
					registrar.register("banner close", () => {
						foreach (var b in bannerOpt) b.close();
					});
				};
                return createData(new FactoryData(cfg, testMode));
			},

			(data, type) => {
				// Builds one SABanner per configured pair, all of the requested type, and hands
				// the aggregator's load, availability, play, close and loadResult to bannerFns.
				var banners = data.cfg.banners.map(t => new SABanner(
					t._1, type, t._2, data.cfg.isParentalGateEnabled, data.testModeEnabled
				));
				var banner = new SABannerAggregator(banners);
				return bannerFns(
					NETWORK, banner.load, banner.hasAdAvailable, () => banner.play(), banner.close, banner.loadResult
				);
			},

			data => {
				var cfg = data.cfg;
				var interstitial = new SAInterstitial(cfg.interstitialId, cfg.isParentalGateEnabled, data.testModeEnabled);
				var onAvailabilityChange = new Subject<CacheResult>();
				var events = createSingleSubscriberAdEventListeners(interstitial);
				// Only adEmpty (Fail) and adLoaded (Ad) change availability, and every other event
				// is ignored here.
				interstitial.events.subscribe(evt => {
					switch (evt) {
						case SuperAwesome.SAEvent.adEmpty:
							onAvailabilityChange.push(CacheResult.Fail);
							break;
						case SuperAwesome.SAEvent.adLoaded:
							onAvailabilityChange.push(CacheResult.Ad);
							break;
					}
				});
				return interstitialFns(
					NETWORK, interstitial.load, report => {
						// The report is subscribed before play so that events raised during
						// playback reach it.
						events.subscribe(report);
						interstitial.play();
					}, onAvailabilityChange, interstitial.hasAvailable
				);
			},

			null,

			null
		);
	}
}
