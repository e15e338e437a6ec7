using System;
using System.Collections;
using UnityEngine;

namespace com.beltelor.CalroRa.Concurrent {
  public enum TimeScale : byte { Time, Realtime, UnscaledTime }

  public static class TimeScaleExts {
    public static float now(this TimeScale s) {
      switch (s) {
        case TimeScale.Realtime: return UnityEngine.Time.realtimeSinceStartup;
        case TimeScale.UnscaledTime: return UnityEngine.Time.unscaledTime;
        default: return UnityEngine.Time.time;
      }
    }
  }

  public static partial class ASync {
    static ASyncHelperBehaviour helperField;

    /// <summary>
    /// Runs coroutines that belong to no object; lives across scenes.
    /// </summary>
    static ASyncHelperBehaviour helper {
      get {
        if (!helperField) {
          var go = new GameObject("ASync Helper");
          UnityEngine.Object.DontDestroyOnLoad(go);
          helperField = go.AddComponent<ASyncHelperBehaviour>();
        }
        return helperField;
      }
    }

    /// <summary>
    /// Runs the coroutine on the helper; the result stops it.
    /// </summary>
    public static Coroutine StartCoroutine(IEnumerator coroutine) => new UnityCoroutine(helper, coroutine);

    /// <summary>
    /// Runs act once the given seconds have passed on the time scale. With a behaviour the delay
    /// dies with it; without one it runs even if the caller is destroyed.
    /// </summary>
    public static UnityEngine.Coroutine WithDelay(
      float seconds, Action act, MonoBehaviour behaviour = null, TimeScale timeScale = TimeScale.Time
    ) => (behaviour ? behaviour : helper).StartCoroutine(withDelay(seconds, act, timeScale));

    static IEnumerator withDelay(float seconds, Action act, TimeScale timeScale) {
      var end = timeScale.now() + seconds;
      while (timeScale.now() < end) yield return null;
      act();
    }
  }

  class ASyncHelperBehaviour : MonoBehaviour { }
}
