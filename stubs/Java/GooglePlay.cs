// Stand-ins for the Google Play services Java classes the game reaches through AndroidJavaObject:
// Firebase Analytics (keeps every logged event, in order, as the device would queue them),
// Firebase crash reporting (keeps every reported exception) and the advertising id client (the
// device's id; ad tracking is not limited).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Java {
  [JavaClass("com.google.firebase.analytics.FirebaseAnalytics")]
  public class FirebaseAnalytics {
    static FirebaseAnalytics instance;
    /// <summary>
    /// Every event logged since the last clear.
    /// </summary>
    public static readonly List<(string name, Bundle parameters)> logged = new List<(string, Bundle)>();

    public static FirebaseAnalytics getInstance(Activity context) => instance ?? (instance = new FirebaseAnalytics());
    public void logEvent(string name, Bundle parameters) => logged.Add((name, parameters));
  }

  [JavaClass("com.google.firebase.crash.FirebaseCrash")]
  public class FirebaseCrash {
    public static readonly List<JavaException> reported = new List<JavaException>();
    public static void report(JavaException e) => reported.Add(e);
    public static bool isSingletonInitialized() => true;
  }

  [JavaClass("com.google.android.gms.ads.identifier.AdvertisingIdClient")]
  public class AdvertisingIdClient {
    public static string id = Guid.NewGuid().ToString();

    public static Info getAdvertisingIdInfo(Activity context) => new Info(id, false);

    [JavaClass("com.google.android.gms.ads.identifier.AdvertisingIdClient$Info")]
    public class Info {
      readonly string id;
      readonly bool limit;
      public Info(string id, bool limit) { this.id = id; this.limit = limit; }
      public string getId() => id;
      public bool isLimitAdTrackingEnabled() => limit;
    }
  }
}
