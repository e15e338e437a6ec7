/*
 * init ignores isFirstSession and returns a future that has already succeeded with no API.
 * AdCloseResult reads the ad network name from one Android Java map and, when a second map is
 * given, the error message from it, logging any exception.
 */
using System;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Logger;
using UnityEngine;

namespace com.beltelor.LORVARELGame.nazara {
  public static class NazaraApi {
    public static Future<Option<INazaraApi>> init(bool isFirstSession) {
      return Future<Option<INazaraApi>>.successful(F.none<INazaraApi>());
    }

    public struct AdCloseResult {
      public readonly AdCloseReason reason;
      public readonly string adNetwork;
      public readonly Option<string> errorInBetween;

      public AdCloseResult(AdCloseReason reason, AndroidJavaObject map, Option<AndroidJavaObject> errorMap) {
        // Fields get their defaults before the try, so every field is assigned even if a Java call
        // throws; anything read before the exception is kept.
        adNetwork = "N/A";
        errorInBetween = F.none<string>();
        try {
          adNetwork = map.Call<string>("get", "Ad Network");
          foreach (var emap in errorMap) {
            errorInBetween = emap
              .Call<string>("get", "Error Msg")
              .nonEmptyOpt();
          }
        } catch (Exception ex) {
          Log.error(ex);
        }
        this.reason = reason;
      }

      public override string ToString() {
        return $"{nameof(reason)}: {reason}, {nameof(adNetwork)}: {adNetwork}, {nameof(errorInBetween)}: {errorInBetween}";
      }
    }

    public enum AdCloseReason {
      Finished,
      Closed,
      Skipped
    }
  }
}
