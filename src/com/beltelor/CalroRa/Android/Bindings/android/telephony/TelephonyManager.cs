using UnityEngine;

namespace com.beltelor.CalroRa.Android.Bindings.android.telephony {
  public enum PhoneType { None, Gsm, Cdma, Sip }

  /// <summary>
  /// The phone's SIM and network, as Android's TelephonyManager tells them.
  /// </summary>
  public class TelephonyManager : Binding {
    public TelephonyManager(AndroidJavaObject java) : base(java) { }

    public string simCountryIso => java.Call<string>("getSimCountryIso");
    public string networkCountryIso => java.Call<string>("getNetworkCountryIso");
    public PhoneType phoneType => (PhoneType) java.Call<int>("getPhoneType");
    /// <summary>
    /// The SIM's country, else the network's; empty when neither is known.
    /// </summary>
    public string phoneCountryIso => string.IsNullOrEmpty(simCountryIso) ? networkCountryIso : simCountryIso;
  }
}
