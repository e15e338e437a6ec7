using com.beltelor.CalroRa.Android.Bindings.android.app;
using UnityEngine;

namespace com.beltelor.CalroRa.Android.Bindings.com.google.android.gms.ads.identifier {
  /// <summary>
  /// A copy of the id and the flag as read, not a live view.
  /// </summary>
  public struct AdvertisingIdClientInfo {
    public readonly string id;
    public readonly bool limitAdTrackingEnabled;

    public AdvertisingIdClientInfo(string id, bool limitAdTrackingEnabled) {
      this.id = id;
      this.limitAdTrackingEnabled = limitAdTrackingEnabled;
    }

    public override string ToString() =>
      $"{nameof(AdvertisingIdClientInfo)}[{nameof(id)}: {id}, {nameof(limitAdTrackingEnabled)}: {limitAdTrackingEnabled}]";
  }

  public static class AdvertisingIdClient {
    /// <summary>
    /// Asks Google Play services for the device's advertising id.
    /// </summary>
    public static AdvertisingIdClientInfo getAdvertisingIdInfo(Activity context) {
      var info = new AndroidJavaClass("com.google.android.gms.ads.identifier.AdvertisingIdClient")
        .CallStatic<AndroidJavaObject>("getAdvertisingIdInfo", context.java);
      // Both values come from one info object, so they belong to the same read.
      return new AdvertisingIdClientInfo(info.Call<string>("getId"), info.Call<bool>("isLimitAdTrackingEnabled"));
    }
  }
}
