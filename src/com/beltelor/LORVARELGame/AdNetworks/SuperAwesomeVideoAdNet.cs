/*
 * Defines a separate SuperAwesomeVideo factory for Android that reuses
 * SuperAwesomeAdNet.FactoryData. It supplies only an interstitial-style builder backed by SAVideo.
 * The banner slot and the last two slots are null.
 */
namespace com.beltelor.LORVARELGame.AdNetworks {
	using Configuration;
	using CalroRa;
	using CalroRa.Reactive;
	using UnityEngine;

	class SuperAwesomeVideoAdNet : SuperAwesomeHelpers {
		const AdNetwork NETWORK = AdNetwork.SuperAwesomeVideo;

		public static readonly AdNetworkProvider.IFactory factory = new AdNetworkProvider.Factory<SuperAwesomeAdNet.FactoryData>(
			AdNetwork.SuperAwesomeVideo, new[] { RuntimePlatform.Android },

			initData =>
				createData(
					new SuperAwesomeAdNet.FactoryData(initData.cfg.superAwesome, LORVARELGame.adNetworkTestMode.value)
				),

			null,

			data => {
				var cfg = data.cfg;
				var video = new SAVideo(cfg.videoId, cfg.isParentalGateEnabled, data.testModeEnabled);
				var onAvailabilityChange = new Subject<CacheResult>();
				// adEmpty maps to Fail and adLoaded to Ad, and other events leave availability
				// unchanged.
				video.events.subscribe(
					evt => {
						switch (evt) {
							case SuperAwesome.SAEvent.adEmpty:
								onAvailabilityChange.push(CacheResult.Fail);
								break;
							case SuperAwesome.SAEvent.adLoaded:
								onAvailabilityChange.push(CacheResult.Ad);
								break;
						}
					}
				);
				var events = createSingleSubscriberAdEventListeners(video);
				return interstitialFns(
					AdNetwork.SuperAwesomeVideo, video.load, report => {
						events.subscribe(report);
						showVideo(video);
					}, onAvailabilityChange, video.hasAvailable
				);
			},

			null,

			null
		);

		/// <summary>
		/// Plays only when the video reports an ad available and returns true; otherwise it returns
		/// false without touching the player.
		/// </summary>
		static bool showVideo(SAVideo video) {
			if (video.hasAvailable()) {
				video.play();
				return true;
			}
			else return false;
		}
	}
}
