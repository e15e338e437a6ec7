using System.Collections.Immutable;
using System.Linq;
using com.beltelor.CalroRa.Android.Bindings.android.app;
using UnityEngine;

namespace com.beltelor.CalroRa.Android.Bindings.android.accounts {
  public class AccountManager : Binding {
    AccountManager(AndroidJavaObject java) : base(java) { }

    /// <summary>
    /// Each call wraps a new Java manager for the activity; account names are read from Java on
    /// every access, never cached.
    /// </summary>
    public static AccountManager get(Activity context) => new AccountManager(
      new AndroidJavaClass("android.accounts.AccountManager").CallStatic<AndroidJavaObject>("get", context.java)
    );

    /// <summary>
    /// Names of the accounts on the device.
    /// </summary>
    public ImmutableArray<string> accountNames =>
      java.Call<AndroidJavaObject[]>("getAccounts").Select(a => a.Get<string>("name")).ToImmutableArray();
  }
}
