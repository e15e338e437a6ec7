using com.beltelor.CalroRa.Functional;
using UnityEngine;

namespace com.beltelor.CalroRa.Android.Bindings.com.beltelor.calrora {
  /// <summary>
  /// The game's own Java side.
  /// </summary>
  public static class LORVARELBridge {
    /// <summary>
    /// The country of the device's last known location, if it knows one.
    /// </summary>
    public static Option<string> countryCodeFromLastKnownLocation => F.opt(
      new AndroidJavaClass("com.beltelor.calrora.LORVARELBridge")
        .CallStatic<string>("countryCodeFromLastKnownLocation", AndroidActivity.current.java)
    );
  }
}
