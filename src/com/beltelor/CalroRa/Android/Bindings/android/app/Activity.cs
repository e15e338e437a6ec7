using com.beltelor.CalroRa.Android.Bindings.android.telephony;
using UnityEngine;

namespace com.beltelor.CalroRa.Android.Bindings.android.app {
  public partial class Activity : Binding {
    public Activity(AndroidJavaObject java) : base(java) { }
    /// <summary>
    /// A new wrapper on each read, from the "phone" system service.
    /// </summary>
    public TelephonyManager telephonyManager => new TelephonyManager(java.Call<AndroidJavaObject>("getSystemService", "phone"));
  }
}
