using System.Collections;
using UnityEngine;

namespace com.beltelor.CalroRa.Concurrent {
  /// <summary>
  /// Work running over frames that can be stopped.
  /// </summary>
  public interface Coroutine {
    void stop();
  }

  /// <summary>
  /// Runs the enumerator as a coroutine of the behaviour (with none, of the ASync helper, which
  /// outlives scenes) until it ends or is stopped.
  /// </summary>
  public class UnityCoroutine : Coroutine {
    bool stopped;

    public UnityCoroutine(MonoBehaviour behaviour, IEnumerator enumerator) {
      var routine = run(enumerator);
      if (behaviour) behaviour.StartCoroutine(routine);
      else ASync.StartCoroutine(routine);
    }

    IEnumerator run(IEnumerator enumerator) {
      while (!stopped && enumerator.MoveNext()) yield return enumerator.Current;
    }

    public void stop() => stopped = true;
  }
}
