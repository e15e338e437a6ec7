using System.Linq;
using com.beltelor.CalroRa.Android.Bindings.com.beltelor.calrora.crash_reporting;
using com.beltelor.CalroRa.Logger;
using UnityEngine;

namespace com.beltelor.CalroRa.Android.Bindings.com.google.firebase.crash {
  public interface IFirebaseCrash {
    bool isSingletonInitialized { get; }
    void report(UnityError error);
  }

  /// <summary>
  /// Firebase crash reporting of the device, through its Java SDK.
  /// </summary>
  public class FirebaseCrash : IFirebaseCrash {
    readonly AndroidJavaClass java = new AndroidJavaClass("com.google.firebase.crash.FirebaseCrash");

    /// <summary>
    /// Reports each error as a Java exception holding its message and backtrace.
    /// </summary>
    public ErrorReporter.OnError createOnError() => data => java.CallStatic(
      "report", new AndroidJavaObject(
        "java.lang.Exception",
        data.message + string.Concat(data.backtrace.Select(b => "\n\tat " + b.asAndroid()))
      )
    );

    public bool isSingletonInitialized => java.CallStatic<bool>("isSingletonInitialized");
    public void report(UnityError error) => java.CallStatic("report", error.java);
  }

  /// <summary>
  /// For builds without Firebase: reports nothing.
  /// </summary>
  public class FirebaseCrashNoOp : IFirebaseCrash {
    public bool isSingletonInitialized => false;
    public void report(UnityError error) { }
  }
}
