using System.Linq;
using com.beltelor.CalroRa.Logger;
using UnityEngine;

namespace com.beltelor.CalroRa.Android.Bindings.com.beltelor.calrora.crash_reporting {
  /// <summary>
  /// A Unity error as a Java exception, for the Java-side crash reporters.
  /// </summary>
  public class UnityError : Binding {
    UnityError(AndroidJavaObject java) : base(java) { }

    public static UnityError fromErrorData(ErrorReporter.ErrorData data) => new UnityError(new AndroidJavaObject(
      "com.beltelor.calrora.crash_reporting.UnityError", data.ToString(),
      string.Join("\n", data.backtrace.Select(b => b.asAndroid()))
    ));
  }
}
