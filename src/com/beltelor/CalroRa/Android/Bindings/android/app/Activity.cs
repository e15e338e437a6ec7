using UnityEngine;

namespace com.beltelor.CalroRa.Android.Bindings.android.app {
  public partial class Activity : Binding {
    public Activity(AndroidJavaObject java) : base(java) { }
  }
}
