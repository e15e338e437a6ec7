using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Logger;
using com.beltelor.CalroRa.Reactive;
using JetBrains.Annotations;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  /// <summary>
  /// The object RevMob sends its callbacks to by name; each message becomes an event here.
  /// </summary>
  public class RevMobCallbacks : MonoBehaviour {
    /// <summary>
    /// Completed only once; repeated session messages leave sessionStarted as it is.
    /// </summary>
    readonly Promise<Unit> sessionPromise;
    public readonly Future<Unit> sessionStarted;
    public readonly Subject<Unit>
      bannerReceived = new Subject<Unit>(), bannerFailed = new Subject<Unit>(),
      interstitialReceived = new Subject<Unit>(), interstitialFailed = new Subject<Unit>(),
      incentivizedReceived = new Subject<Unit>(), incentivizedFailed = new Subject<Unit>(),
      incentivizedFinished = new Subject<Unit>();
    /// <summary>
    /// The last message RevMob sent, for the console.
    /// </summary>
    public static string lastMessage = "none";

    RevMobCallbacks() { sessionStarted = Future<Unit>.async(out sessionPromise); }

    void got(string message, Subject<Unit> subject) {
      lastMessage = message;
      subject.push(F.unit);
    }

    /// <summary>
    /// tryComplete, so only the first SessionIsStarted completes the future and later ones are
    /// ignored.
    /// </summary>
    [UsedImplicitly] void SessionIsStarted() { lastMessage = nameof(SessionIsStarted); sessionPromise.tryComplete(F.unit); }
    /// <summary>
    /// The method names are the message names RevMob sends, so renaming one stops its event.
    /// </summary>
    [UsedImplicitly] void BannerDidReceive() => got(nameof(BannerDidReceive), bannerReceived);
    [UsedImplicitly] void BannerDidFail() => got(nameof(BannerDidFail), bannerFailed);
    [UsedImplicitly] void FullscreenDidReceive() => got(nameof(FullscreenDidReceive), interstitialReceived);
    [UsedImplicitly] void FullscreenDidFail() => got(nameof(FullscreenDidFail), interstitialFailed);
    [UsedImplicitly] void RewardedVideoDidReceive() => got(nameof(RewardedVideoDidReceive), incentivizedReceived);
    [UsedImplicitly] void RewardedVideoDidFail() => got(nameof(RewardedVideoDidFail), incentivizedFailed);
    [UsedImplicitly] void RewardedVideoDidComplete() => got(nameof(RewardedVideoDidComplete), incentivizedFinished);
  }

  public static class RevMobCallbacksExts {
    /// <summary>
    /// Reports RevMob's last message whichever network is passed in.
    /// </summary>
    public static void logAdStatus(this AdNetwork network) =>
      Log.info($"{network} last callback: {RevMobCallbacks.lastMessage}");
  }
}
