/*
 * Bridges the code event system to a UnityEvent, so listeners wired in the inspector run when this
 * event fires.
 */
using AdvancedInspector;
using Code.events;
using com.beltelor.CalroRa.Concurrent;
using UnityEngine;
using UnityEngine.Events;

namespace Code.events {
  [AddComponentMenu("")]
  public sealed class CodeEventToUnityEvent : CodeEvent {
    [SerializeField] UnityEvent unityEvent;

    public override void onEvent() {
      unityEvent?.Invoke();
    }
  }
}
