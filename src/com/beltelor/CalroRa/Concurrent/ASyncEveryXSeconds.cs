using System.Collections;
using com.beltelor.CalroRa.Functional;
using UnityEngine;

namespace com.beltelor.CalroRa.Concurrent {
  public static partial class ASync {
    /// <summary>
    /// Calls f every given seconds while the behaviour lives, until f returns false.
    /// </summary>
    public static UnityEngine.Coroutine EveryXSeconds(float seconds, MonoBehaviour behaviour, Fn<bool> f) =>
      behaviour.StartCoroutine(everyXSeconds(seconds, f));

    static IEnumerator everyXSeconds(float seconds, Fn<bool> f) {
      do yield return new WaitForSeconds(seconds); while (f());
    }
  }
}
