// Stand-in for the ironSource (Supersonic) Unity SDK: the agent and the static events of
// IronSourceEvents. Rewarded video is made available after init and again after each show.
using System;
using System.Collections.Generic;
using Sdk;
using UnityEngine;

public class IronSourcePlacement {
  public readonly string name;
  public IronSourcePlacement(string name) { this.name = name; }
  public override string ToString() => name;
}

public class IronSourceError {
  public readonly string description;
  public IronSourceError(string description) { this.description = description; }
  public override string ToString() => description;
}

public class IronSourceEvents : MonoBehaviour {
  public static event Action onRewardedVideoAdOpenedEvent, onRewardedVideoAdClosedEvent, onRewardedVideoAdStartedEvent,
    onRewardedVideoAdEndedEvent, onInterstitialAdReadyEvent, onInterstitialAdShowSucceededEvent, onInterstitialAdClickedEvent,
    onInterstitialAdClosedEvent, onInterstitialAdOpenedEvent, onInterstitialAdRewardedEvent, onOfferwallOpenedEvent,
    onOfferwallClosedEvent;
  public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
  public static event Action<bool> onRewardedVideoAvailabilityChangedEvent, onOfferwallAvailableEvent;
  public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent, onInterstitialAdLoadFailedEvent,
    onInterstitialAdShowFailedEvent, onOfferwallShowFailedEvent, onGetOfferwallCreditsFailedEvent;
  public static event Action<Dictionary<string, object>> onOfferwallAdCreditedEvent;

  internal static void interstitialReady(bool ok) {
    if (ok) onInterstitialAdReadyEvent?.Invoke(); else onInterstitialAdLoadFailedEvent?.Invoke(new IronSourceError("no fill"));
  }
  internal static void interstitialShown() { onInterstitialAdOpenedEvent?.Invoke(); onInterstitialAdShowSucceededEvent?.Invoke(); }
  internal static void interstitialClosed() => onInterstitialAdClosedEvent?.Invoke();
  internal static void rewardedAvailable(bool available) => onRewardedVideoAvailabilityChangedEvent?.Invoke(available);
  internal static void rewardedOpened() => onRewardedVideoAdOpenedEvent?.Invoke();
  internal static void rewardedClosed(string placement) {
    onRewardedVideoAdRewardedEvent?.Invoke(new IronSourcePlacement(placement));
    onRewardedVideoAdClosedEvent?.Invoke();
  }
}

public class IronSource {
  public static readonly IronSource Agent = new IronSource();
  readonly AdUnit interstitial = new AdUnit("supersonic", "interstitial"), rewarded = new AdUnit("supersonic", "rewarded");

  public void init(string appKey) => loadRewarded();

  void loadRewarded() => rewarded.load(IronSourceEvents.rewardedAvailable);

  public void loadInterstitial() => interstitial.load(IronSourceEvents.interstitialReady);
  public bool isInterstitialReady() => interstitial.loaded;
  public void showInterstitial() => interstitial.show(IronSourceEvents.interstitialShown, IronSourceEvents.interstitialClosed);

  public bool isRewardedVideoAvailable() => rewarded.loaded;
  /// <summary>
  /// Always false here; the real SDK reports whether the placement has reached its cap.
  /// </summary>
  public bool isRewardedVideoPlacementCapped(string placement) => false;
  public void showRewardedVideo(string placement) {
    if (rewarded.show(IronSourceEvents.rewardedOpened, () => { IronSourceEvents.rewardedClosed(placement); loadRewarded(); }))
      IronSourceEvents.rewardedAvailable(false);
  }
}
