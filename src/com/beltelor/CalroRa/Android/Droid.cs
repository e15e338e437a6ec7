using System;
using UnityEngine;

namespace com.beltelor.CalroRa.Android {
  /// <summary>
  /// Short forms for reaching the Java side.
  /// </summary>
  public static class Droid {
    public static AndroidJavaObject javaObject(string className, params object[] args) =>
      new AndroidJavaObject(className, args);
    public static AndroidJavaObject jo(string className, params object[] args) => javaObject(className, args);
    public static AndroidJavaClass jc(string className) => new AndroidJavaClass(className);
    public static A c<A>(AndroidJavaObject obj, string method, params object[] args) => obj.Call<A>(method, args);

    /// <summary>
    /// A static call of the class that gives a Java object.
    /// </summary>
    public static AndroidJavaObject csjo(this AndroidJavaObject cls, string method, params object[] args) =>
      cls.CallStatic<AndroidJavaObject>(method, args);
  }

  public static partial class AndroidActivity {
    /// <summary>
    /// Runs the action on the activity's UI thread; here the game's thread is the only one, so
    /// it runs at once.
    /// </summary>
    public static void runOnUI(Action action) => action();
  }
}
