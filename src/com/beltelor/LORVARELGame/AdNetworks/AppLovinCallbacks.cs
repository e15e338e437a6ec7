/*
 * Turns string messages from the native ad side into typed C# events. onAppLovinEventReceived
 * sends each message to eventReceived first, then matches it exactly against a fixed set of names,
 * each tied to one event. A message starting with REWARDINFOAPPROVED is split on '|' and its
 * amount is parsed before onRewardInfoApproved is raised. A message that matches nothing reaches
 * only eventReceived.
 */
using System;
using JetBrains.Annotations;
using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.Logger;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  public class AppLovinCallbacks : MonoBehaviour {
    public delegate void RewardInfoApproved(int amount, string currency);

    public event Action<string> eventReceived;
    public event Action<bool> onInterstitialLoad;
    public event Action<bool> onRewardedLoad;
    public event Action onInterstitialDisplayed;
    public event Action onRewardedDisplayed;
    public event Action onAdClicked;
    public event Action onInterstitialHidden;
    public event Action onRewardedHidden;
    public event Action onVideoBegan;
    public event Action onVideoStopped;
    public event Action onRewardApproved;
    public event Action onRewardRejected;
    public event Action onRewardTimeout;
    public event Action onUserClosedEarly;
    public event RewardInfoApproved onRewardInfoApproved;

    /// <summary>
    /// Called by name from outside C#, so renaming it stops every event in this class.
    /// </summary>
    [UsedImplicitly]
    void onAppLovinEventReceived(string evt) {
      // Sent before matching, so unknown messages can still be seen here.
      eventReceived?.Invoke(evt);
      // These are exact matches; REWARDINFOAPPROVED carries fields, so it is checked by prefix in
      // the last branch.
      if      (evt == "LOADEDINTER")     onInterstitialLoad?.Invoke(true);
      else if (evt == "LOADINTERFAILED") onInterstitialLoad?.Invoke(false);
      else if (evt == "LOADEDREWARDED") onRewardedLoad?.Invoke(true);
      else if (evt == "LOADREWARDEDFAILED") onRewardedLoad?.Invoke(false);
      else if (evt == "DISPLAYEDINTER") onInterstitialDisplayed?.Invoke();
      else if (evt == "DISPLAYEDREWARDED") onRewardedDisplayed?.Invoke();
      else if (evt == "CLICKED") onAdClicked?.Invoke();
      else if (evt == "HIDDENINTER") onInterstitialHidden?.Invoke();
      else if (evt == "HIDDENREWARDED") onRewardedHidden?.Invoke();
      else if (evt == "VIDEOBEGAN") onVideoBegan?.Invoke();
      else if (evt == "VIDEOSTOPPED") onVideoStopped?.Invoke();
      else if (evt == "REWARDAPPROVED") onRewardApproved?.Invoke();
      else if (evt == "REWARDREJECTED") onRewardRejected?.Invoke();
      else if (evt == "REWARDTIMEOUT") onRewardTimeout?.Invoke();
      else if (evt == "USERCLOSEDEARLY") onUserClosedEarly?.Invoke();
      else if (evt.StartsWith("REWARDINFOAPPROVED")) {
        // REWARDINFOAPPROVED|[AMOUNT]|[CURRENCY TYPE]|[NUMBER OF COMPLETED VIDEOS SINCE LAUNCH]
        string[] split = evt.Split('|');
        string amountStr = split[1];
        // For "REWARDINFOAPPROVED|50|coins|3" this parses "50" to 50 and the currency is "coins";
        // the fourth field is ignored.
        var eitherAmount = amountStr.parseInt();
        if (eitherAmount.isLeft) {
          Log.warn($"Can't parse amount from '{evt}': {eitherAmount}");
          // If the amount does not parse, onRewardInfoApproved is not raised at all.
          return;
        }
        string currency = split[2];
        onRewardInfoApproved?.Invoke(eitherAmount.rightValue.get, currency);
      }
    }
  }
}
