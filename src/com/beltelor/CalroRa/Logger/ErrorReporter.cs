using System.Collections.Immutable;
using UnityEngine;

namespace com.beltelor.CalroRa.Logger {
  /// <summary>
  /// Errors the engine logs, handed to a reporter.
  /// </summary>
  public static class ErrorReporter {
    public struct AppInfo {
      public readonly string bundleIdentifier, bundleVersion, productName;

      public AppInfo(string bundleIdentifier, string bundleVersion, string productName) {
        this.bundleIdentifier = bundleIdentifier;
        this.bundleVersion = bundleVersion;
        this.productName = productName;
      }
    }

    public struct ErrorData {
      public readonly LogType errorType;
      public readonly string message;
      public readonly ImmutableList<BacktraceElem> backtrace;

      public ErrorData(LogType errorType, string message, ImmutableList<BacktraceElem> backtrace) {
        this.errorType = errorType;
        this.message = message;
        this.backtrace = backtrace;
      }

      public override string ToString() => $"{errorType}: {message}";
    }

    public delegate void OnError(ErrorData data);

    /// <summary>
    /// Hands every error, exception and failed assertion the engine logs to onError. What the
    /// reporter logs while it runs is not reported again.
    /// </summary>
    public static void registerToUnity(this OnError onError) {
      var reporting = false;
      Application.logMessageReceived += (message, backtrace, type) => {
        if (reporting || !(type == LogType.Error || type == LogType.Exception || type == LogType.Assert)) return;
        reporting = true;
        try { onError(new ErrorData(type, message, BacktraceElem.parseUnityBacktrace(backtrace))); }
        finally { reporting = false; }
      };
    }
  }
}
