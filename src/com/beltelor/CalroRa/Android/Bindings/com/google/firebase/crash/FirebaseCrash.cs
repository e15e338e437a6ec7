using System.Linq;
using com.beltelor.CalroRa.Logger;
using UnityEngine;

namespace com.beltelor.CalroRa.Android.Bindings.com.google.firebase.crash {
  /// <summary>Firebase crash reporting of the device, through its Java SDK.</summary>
  public class FirebaseCrash {
    readonly AndroidJavaClass java = new AndroidJavaClass("com.google.firebase.crash.FirebaseCrash");

    /// <summary>Reports each error as a Java exception holding its message and backtrace.</summary>
    public ErrorReporter.OnError createOnError() => data => java.CallStatic(
      "report", new AndroidJavaObject(
        "java.lang.Exception",
        data.message + string.Concat(data.backtrace.Select(b => "\n\tat " + b.asAndroid()))
      )
    );
  }
}
