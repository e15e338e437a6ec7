// Stand-in for the Unity engine's services: Time (counted from the host's steps), Debug and the
// log callback, Application, PlayerPrefs (kept in the file that UNITY_PLAYERPREFS names), the
// serialization and editor attributes, and scenes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine {
  public static class Time {
    public static float time { get; private set; }
    public static float deltaTime { get; private set; }
    public static float unscaledTime { get; private set; }
    public static float unscaledDeltaTime { get; private set; }
    public static float fixedDeltaTime { get; set; } = 0.02f;
    /// <summary>
    /// Counts the host's steps here; Unity reads the real wall clock.
    /// </summary>
    public static float realtimeSinceStartup => unscaledTime;
    public static float timeScale { get; set; } = 1;
    public static int frameCount { get; private set; }

    internal static void reset() {
      time = deltaTime = unscaledTime = unscaledDeltaTime = 0;
      timeScale = 1;
      fixedDeltaTime = 0.02f;
      frameCount = 0;
    }

    internal static void advance(float dt) {
      frameCount++;
      unscaledDeltaTime = dt;
      unscaledTime += dt;
      // Not capped here; Unity limits deltaTime to maximumDeltaTime.
      deltaTime = dt * timeScale;
      time += deltaTime;
      // Follows each frame's scaled step here. In Unity it stays the fixed timestep it was set to.
      fixedDeltaTime = deltaTime;
    }
  }

  public enum LogType { Error, Assert, Warning, Log, Exception }

  public static class Debug {
    static void emit(LogType type, object message) =>
      Application.log(message?.ToString() ?? "Null", type == LogType.Exception ? Environment.StackTrace : "", type);
    public static void Log(object message) => emit(LogType.Log, message);
    public static void LogWarning(object message) => emit(LogType.Warning, message);
    public static void LogError(object message) => emit(LogType.Error, message);
    public static void LogException(Exception e) => Application.log(e.ToString(), e.StackTrace ?? "", LogType.Exception);
    public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0) { }
    public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0) { }
    public static bool isDebugBuild => true;
    public static void LogAssertion(object message) => emit(LogType.Assert, message);
  }

  public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

  public static partial class Application {
    public delegate void LogCallback(string condition, string stackTrace, LogType type);
    public static event LogCallback logMessageReceived;

    internal static void resetLogCallbacks() => logMessageReceived = null;

    internal static void log(string condition, string stackTrace, LogType type) {
      logMessageReceived?.Invoke(condition, stackTrace, type);
    }

    public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
    public static bool isEditor => false;
    public static string persistentDataPath { get; set; } =
      Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA") ?? Path.Combine(Path.GetTempPath(), "unity-persistent");
    public static string temporaryCachePath => Path.Combine(persistentDataPath, "cache");
    public static string version { get; set; } = "1.0";
    public static string identifier { get; set; } = "com.example.game";
    public static bool isPlaying => true;
    public static int targetFrameRate { get; set; } = 60;
    /// <summary>
    /// Every URL opened, in order.
    /// </summary>
    public static readonly List<string> openedUrls = new List<string>();
    /// <summary>
    /// Only recorded here; Unity opens the URL.
    /// </summary>
    public static void OpenURL(string url) => openedUrls.Add(url);
  }

  public static class PlayerPrefs {
    static Dictionary<string, JsonElement> values;
    static string loadedFrom;
    /// <summary>
    /// The file the prefs live in; the UNITY_PLAYERPREFS setting gives it.
    /// </summary>
    public static string path {
      get => pathField ?? Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS")
        ?? Path.Combine(Application.persistentDataPath, "playerprefs.json");
      set { pathField = value; values = null; }
    }
    static string pathField;

    static Dictionary<string, JsonElement> data {
      get {
        if (values != null && loadedFrom == path) return values;
        loadedFrom = path;
        values = File.Exists(path)
          ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path))
          : new Dictionary<string, JsonElement>();
        return values;
      }
    }

    static void set(string key, object value) {
      data[key] = JsonSerializer.SerializeToElement(value);
      // Every set writes the file at once. Unity keeps changes in memory until Save or quit.
      Save();
    }

    public static void Save() {
      var dir = Path.GetDirectoryName(path);
      if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
      File.WriteAllText(path, JsonSerializer.Serialize(data));
    }
    public static bool HasKey(string key) => data.ContainsKey(key);
    public static void DeleteKey(string key) { data.Remove(key); Save(); }
    public static void DeleteAll() { data.Clear(); Save(); }
    public static void SetInt(string key, int value) => set(key, value);
    public static void SetString(string key, string value) => set(key, value);
    public static int GetInt(string key, int defaultValue = 0) =>
      data.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out var i) ? i : defaultValue;
    public static string GetString(string key, string defaultValue = "") =>
      data.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
  }

  [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
  [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
  [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class PropertyAttribute : Attribute { }
  public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
  public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
  [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
  [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute {
    public string menuName { get; set; }
  }
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
  public sealed class RequireComponent : Attribute {
    public Type m_Type0, m_Type1, m_Type2;
    public RequireComponent(Type t) { m_Type0 = t; }
    public RequireComponent(Type t, Type t1) { m_Type0 = t; m_Type1 = t1; }
    public RequireComponent(Type t, Type t1, Type t2) { m_Type0 = t; m_Type1 = t1; m_Type2 = t2; }
  }
}

namespace UnityEngine.Serialization {
  [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
  public sealed class FormerlySerializedAsAttribute : Attribute {
    public FormerlySerializedAsAttribute(string oldName) { }
  }
}
