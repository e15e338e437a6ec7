/*
 * Invokes its events after each wait in intervals, in order, going back to the first wait when
 * loop is set. The waits are built once in Awake and reused, so start must come after Awake. start
 * cancels any running cycle first.
 */
using System.Collections;
using com.beltelor.CalroRa.Components.Interfaces;
using com.beltelor.CalroRa.Extensions;
using Code.events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace Assets.Code.Utils {
  public class UnityEventRepeatedly : MonoBehaviour, IMB_Awake {
    [SerializeField]
    float[] intervals = {1};
    [SerializeField]
    bool loop = true;
    [SerializeField]
    [AdvancedInspector.CreateDerived]
    CodeEvent[] codeEvent;
    [SerializeField]
    [FormerlySerializedAs("onInterval")]
    UnityEvent unityEvent;
    WaitForSeconds[] cachedIntervals;

    public void Awake() {
      cachedIntervals = intervals.map(f => new WaitForSeconds(f));
    }

    public void start() {
      if (cachedIntervals.Length == 0) {
        Debug.LogError($"{nameof(cachedIntervals)} must contain at least one element");
        return;
      }
      stop();
      StartCoroutine(run());
    }

    public void stop() {
      StopAllCoroutines();
    }

    /// <summary>
    /// Example: intervals {1, 2} with loop off fires at 1 s and 3 s of scaled time, then ends.
    /// </summary>
    IEnumerator run() {
      var index = 0;
      while (true) {
        yield return cachedIntervals[index];
        index++;
        codeEvent.invoke();
        unityEvent.Invoke();
        if (index >= cachedIntervals.Length) {
          index = 0;
          if (!loop)
            break;
        }
      }
    }
  }
}
