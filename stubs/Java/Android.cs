// Stand-ins for the phone's Java classes that the game reaches through AndroidJavaObject and
// AndroidJavaClass: Unity's player activity, android.os.Bundle, the account manager, system
// properties, java.util.HashMap, java.lang.Exception, the install referrer kept by the CalroRa
// Java plugin, the package manager, the telephony manager and the game's Java bridge. The device's
// values (accounts, referrer, properties) are plain fields that a host or a test sets; it knows no
// SIM or network country and no location.
using System.Collections.Generic;
using UnityEngine;

namespace Java {
  [JavaClass("com.unity3d.player.UnityPlayer")]
  public class UnityPlayer {
    public static Activity currentActivity = new Activity();
  }

  [JavaClass("android.app.Activity")]
  public class Activity {
    public string getPackageName() => Application.identifier;
    public readonly TelephonyManager telephony = new TelephonyManager();
    public object getSystemService(string name) => name == "phone" ? telephony : null;
    public PackageManager getPackageManager() => new PackageManager();
  }

  [JavaClass("android.os.Bundle")]
  public class Bundle {
    public readonly Dictionary<string, object> values = new Dictionary<string, object>();
    public void putString(string key, string value) => values[key] = value;
    public void putLong(string key, long value) => values[key] = value;
    public void putDouble(string key, double value) => values[key] = value;
    public override string ToString() => "Bundle[" + string.Join(", ", values) + "]";
  }

  [JavaClass("java.util.HashMap")]
  public class HashMap {
    public readonly Dictionary<object, object> map = new Dictionary<object, object>();
    public object put(object key, object value) { map.TryGetValue(key, out var old); map[key] = value; return old; }
    public object get(object key) => map.TryGetValue(key, out var v) ? v : null;
  }

  [JavaClass("java.lang.Exception")]
  public class JavaException {
    public readonly string message;
    public JavaException(string message) { this.message = message; }
    public string getMessage() => message;
  }

  [JavaClass("java.lang.System")]
  public class JavaSystem {
    public static readonly Dictionary<string, string> properties = new Dictionary<string, string> {
      { "http.agent", "Dalvik/2.1.0 (Linux; U; Android 7.0; Stand-in Build/NRD90M)" }
    };
    public static string getProperty(string key) => properties.TryGetValue(key, out var v) ? v : null;
  }

  [JavaClass("android.accounts.Account")]
  public class Account {
    public readonly string name, type;
    public Account(string name, string type) { this.name = name; this.type = type; }
  }

  [JavaClass("android.accounts.AccountManager")]
  public class AccountManager {
    /// <summary>
    /// The accounts signed in on the device; none unless a host or test adds them.
    /// </summary>
    public static readonly List<Account> accounts = new List<Account>();
    public static AccountManager get(Activity context) => new AccountManager();
    public Account[] getAccounts() => accounts.ToArray();
  }

  /// <summary>
  /// The install referrer the CalroRa Java plugin stored when the store broadcast it.
  /// </summary>
  [JavaClass("com.beltelor.calrora.InstallReferrer")]
  public class InstallReferrer {
    public static string referrer;
    public static string get(Activity context) => referrer;
  }

  [JavaClass("android.content.pm.PackageManager")]
  public class PackageManager {
    /// <summary>
    /// The installed game's package: the build's version.
    /// </summary>
    public PackageInfo getPackageInfo(string packageName, int flags) => new PackageInfo { versionName = Application.version };
  }

  [JavaClass("android.content.pm.PackageInfo")]
  public class PackageInfo {
    public string versionName;
  }

  [JavaClass("android.telephony.TelephonyManager")]
  public class TelephonyManager {
    /// <summary>
    /// Empty, as on a device without a SIM.
    /// </summary>
    public string getSimCountryIso() => "";
    public string getNetworkCountryIso() => "";
    /// <summary>
    /// 0: no phone.
    /// </summary>
    public int getPhoneType() => 0;
  }

  /// <summary>
  /// The game's own Java side: the country of the device's last known location.
  /// </summary>
  [JavaClass("com.beltelor.calrora.LORVARELBridge")]
  public class LORVARELBridge {
    /// <summary>
    /// Null: the device knows no location.
    /// </summary>
    public static string countryCodeFromLastKnownLocation(Activity context) => null;
  }

  /// <summary>
  /// A Unity error as a Java exception, for the crash reporters.
  /// </summary>
  [JavaClass("com.beltelor.calrora.crash_reporting.UnityError")]
  public class UnityError : JavaException {
    public readonly string backtrace;
    public UnityError(string message, string backtrace) : base(message) { this.backtrace = backtrace; }
  }
}
