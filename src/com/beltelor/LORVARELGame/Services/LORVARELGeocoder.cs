using System;
using com.beltelor.CalroRa.Android.Bindings.com.beltelor.calrora;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Functional;
using com.beltelor.LORVARELGame.Data;
using UnityEngine;

namespace com.beltelor.LORVARELGame.Services {
  /// <summary>
  /// Finds the device's country on the device itself, before any server is asked.
  /// </summary>
  public class LORVARELGeocoder {
    public static readonly LORVARELGeocoder instance = new LORVARELGeocoder();

    /// <summary>
    /// The country of the device's last known location, from the game's Java side on Android.
    /// None off Android, when the device knows no location, or when asking fails.
    /// </summary>
    public Future<Option<GeocodeResult>> geocode() {
      if (Application.platform != RuntimePlatform.Android) return Future.successful(Option<GeocodeResult>.None);
      try {
        return Future.successful(LORVARELBridge.countryCodeFromLastKnownLocation.map(cc => new GeocodeResult(cc.ToUpperInvariant())));
      }
      catch (Exception) { return Future.successful(Option<GeocodeResult>.None); }
    }
  }
}
