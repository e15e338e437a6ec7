using com.beltelor.CalroRa.Android.Bindings.android.app;
using com.beltelor.CalroRa.Functional;
using UnityEngine;

namespace com.beltelor.CalroRa.Android {
  /// <summary>
  /// The Android activity the game runs in, and what it knows about the install.
  /// </summary>
  public static partial class AndroidActivity {
    public static Activity current => new Activity(
      new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity")
    );

    /// <summary>
    /// The raw referrer query string the store gave at install, if it gave one.
    /// </summary>
    public static Option<string> installReferrer => F.opt(
      new AndroidJavaClass("com.beltelor.calrora.InstallReferrer").CallStatic<string>("get", current.java)
    );

    /// <summary>
    /// The installed package's version name.
    /// </summary>
    public static string versionName {
      get {
        var java = current.java;
        return java.Call<AndroidJavaObject>("getPackageManager")
          .Call<AndroidJavaObject>("getPackageInfo", java.Call<string>("getPackageName"), 0).Get<string>("versionName");
      }
    }
  }
}
