using System;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.CalroRa.Android;
using com.beltelor.CalroRa.Android.Bindings.android.accounts;
using com.beltelor.CalroRa.Android.Bindings.com.google.android.gms.ads.identifier;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Logger;
using com.beltelor.LORVARELGame.Analytics;
using UnityEngine;

namespace com.beltelor.LORVARELGame {
  /// <summary>
  /// Reports the device's data-monetization event once the player's age is known.
  /// </summary>
  public static class LORVARELGameDataMonetization {
    /// <summary>
    /// Nothing is reported when the player's age does not allow data collection. Otherwise the
    /// event goes out with the device's e-mail accounts and user agent, or with the id alone when
    /// the player turned data collection off. The birth date and gender are not part of it.
    /// </summary>
    public static void init(
      bool userAllowsDataCollection, bool dataCollectionAllowed, DateTime dateOfBirth, Gender gender,
      LORVARELAnalytics analytics, Option<AdvertisingIdClientInfo> adInfoOpt
    ) {
      if (!dataCollectionAllowed) {
        if (Log.isDebug) Log.rdebug($"{nameof(LORVARELGameDataMonetization)}: data collection not allowed for this age");
        return;
      }
      foreach (var adInfo in adInfoOpt) {
        var emails = AccountManager.get(AndroidActivity.current).accountNames.Where(n => n.Contains('@'));
        var userAgent = F.opt(new AndroidJavaClass("java.lang.System").CallStatic<string>("getProperty", "http.agent"));
        foreach (var evt in AE_DataMonetization.createForAndroid(
          adInfo, !userAllowsDataCollection, emails.ToImmutableArray(), userAgent
        )) analytics.report(evt);
      }
    }
  }
}
