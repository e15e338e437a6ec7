using com.beltelor.CalroRa.Components.DebugConsole;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  /// <summary>
  /// The game's own test network: no SDK, its ads are the game's. A load answers a frame later
  /// (no fill while fill is off); a shown ad mutes the game and blocks its input until it closes,
  /// showSeconds later. A rewarded ad is always watched.
  /// </summary>
  public class TestAdNet : AdNetworkProviderHelpers {
    const AdNetwork NETWORK = AdNetwork.TestNetwork;
    public static readonly PrefVal<bool> fill = PrefVal.player.boolean("TestAdNet_fill", true);
    public const float showSeconds = 1;

    class Data {
      public readonly IRxRef<bool> showing = RxRef.a(false);
    }

    public static readonly AdNetworkProvider.IFactory factory = new AdNetworkProvider.Factory<Data>(
      NETWORK, new[] { RuntimePlatform.Android, RuntimePlatform.IPhonePlayer, RuntimePlatform.WindowsEditor },
      initData => {
        DConsole.instance.onShow += dc => dc.registrarFor(NETWORK.ToString()).registerToggle("fill", () => fill.value, v => fill.value = v);
        var data = new Data();
        return createData(data, new AdNetworkSignals(data.showing, data.showing));
      },
      (data, type) => {
        var answers = new Subject<CacheResult>();
        return bannerFnsWithoutCheck(NETWORK, () => answerLater(answers), () => { }, () => { }, answers);
      },
      data => {
        var answers = new Subject<CacheResult>();
        return interstitialFns(NETWORK, () => answerLater(answers), report => show(data, report, () => { }), answers);
      },
      data => {
        var answers = new Subject<CacheResult>();
        return rewardedFns(NETWORK, () => answerLater(answers),
          () => Future<bool>.async((p, _) => show(data, e => { }, () => p.complete(true))), answers);
      }
    );

    static void answerLater(Subject<CacheResult> answers) =>
      ASync.WithDelay(0, () => answers.push(fill.value ? CacheResult.Ad : CacheResult.NoFill));

    static void show(Data data, ReportAdEvents report, System.Action closed) {
      data.showing.value = true;
      report(AdEvent.Shown);
      ASync.WithDelay(showSeconds, () => {
        data.showing.value = false;
        report(AdEvent.Closed);
        closed();
      }, timeScale: TimeScale.UnscaledTime);
    }
  }
}
