using System;
using UnityEngine;

namespace com.beltelor.CalroRa.Utilities {
  public static class DebugUtils {
    /// <summary>
    /// Logs the message at the engine's level for the log type.
    /// </summary>
    public static void log(LogType type, object message) {
      switch (type) {
        case LogType.Error: Debug.LogError(message); break;
        case LogType.Assert: Debug.LogAssertion(message); break;
        case LogType.Warning: Debug.LogWarning(message); break;
        case LogType.Log: Debug.Log(message); break;
        case LogType.Exception: Debug.LogException(new Exception(message?.ToString())); break;
      }
    }
  }
}
