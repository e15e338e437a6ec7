using UnityEngine;

namespace com.beltelor.CalroRa.Android.Bindings.java.lang {
  public class Integer : Binding {
    /// <summary>
    /// Boxes the value as a Java Integer, for Java calls that take an object.
    /// </summary>
    public Integer(int value) : base(new AndroidJavaObject("java.lang.Integer", value)) { }
  }
}
