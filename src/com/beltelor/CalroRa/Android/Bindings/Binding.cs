using UnityEngine;

namespace com.beltelor.CalroRa.Android.Bindings {
  /// <summary>
  /// A C# view of one Java object; <see cref="java"/> is the object itself.
  /// </summary>
  public class Binding {
    public readonly AndroidJavaObject java;
    public Binding(AndroidJavaObject java) { this.java = java; }
    public override string ToString() => java.ToString();
  }
}
