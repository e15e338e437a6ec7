/*
 * Holds an observable integer that starts at startingNumber and fires CodeEvent lists when it
 * takes given values. Awake creates the value and subscribes one filter per OnNumber entry, tied
 * to this game object's lifetime. changeNumber and addNumber then drive the value, so they must
 * not run before Awake.
 */
using Code.events;
using com.beltelor.CalroRa.Components.Interfaces;
using UnityEngine;
using AdvancedInspector;
using JetBrains.Annotations;
using com.beltelor.CalroRa.Reactive;
using static com.beltelor.CalroRa.Extensions.ObservableExts;

namespace Assets.MiniScripts.Util {
  class NumericEvent : MonoBehaviour, IMB_Awake {
    [SerializeField]
    private int startingNumber;

    private IRxRef<int> _number;
    [SerializeField]
    private OnNumber[] onNumberEvents;
    [ReadOnly, AdvancedInspector.Inspect, Expandable(false)]
    public IRxVal<int> number => _number;

    public void Awake() {
      _number = RxRef.a(startingNumber);

      foreach (var evt in onNumberEvents) {
        // Each entry gets its own subscription, so two entries with the same number both fire. For
        // example, an entry for 3 fires after addNumber(1) takes the value from 2 to 3.
        _number.filter(number => number == evt.number)
              .subscribeWhileAlive(gameObject, _ => evt.codeEvents.invoke());
      }
    }

    public void changeNumber(int number) => _number.value = number;
    public void addNumber(int number) => _number.value += number;

    [System.Serializable]
    class OnNumber {

      [SerializeField]
      public int number;
      [CreateDerived, SerializeField]
      public CodeEvent[] codeEvents;
    }
  }
}
