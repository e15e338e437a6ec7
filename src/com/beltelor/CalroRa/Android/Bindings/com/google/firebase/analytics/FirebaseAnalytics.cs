using com.beltelor.CalroRa.Android.Bindings.android.app;
using UnityEngine;

namespace com.beltelor.CalroRa.Android.Bindings.com.google.firebase.analytics {
  public interface IFirebaseAnalytics {
    void logEvent(FirebaseEvent evt);
  }

  /// <summary>
  /// Firebase Analytics of the device, through its Java SDK.
  /// </summary>
  public class FirebaseAnalytics : Binding, IFirebaseAnalytics {
    public FirebaseAnalytics(Activity context) : base(
      new AndroidJavaClass("com.google.firebase.analytics.FirebaseAnalytics")
        .CallStatic<AndroidJavaObject>("getInstance", context.java)
    ) { }

    public void logEvent(FirebaseEvent evt) {
      var bundle = new AndroidJavaObject("android.os.Bundle");
      foreach (var kv in evt.parameters)
        kv.Value.voidFold(
          s => bundle.Call("putString", kv.Key, s),
          l => bundle.Call("putLong", kv.Key, l),
          d => bundle.Call("putDouble", kv.Key, d)
        );
      java.Call("logEvent", evt.name, bundle);
    }
  }

  /// <summary>
  /// Where there is no Firebase (not on Android, or the part is off).
  /// </summary>
  public class FirebaseAnalyticsNoOp : IFirebaseAnalytics {
    public static readonly FirebaseAnalyticsNoOp instance = new FirebaseAnalyticsNoOp();
    FirebaseAnalyticsNoOp() { }
    public void logEvent(FirebaseEvent evt) { }
  }
}
