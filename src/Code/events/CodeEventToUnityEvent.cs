using AdvancedInspector;
using Code.events;
using Common.general;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Unity;
using Core;
using UnityEngine;
using UnityEngine.Events;

namespace Code.events {
  [AddComponentMenu("")]
  public sealed class CodeEventToUnityEvent : CodeEvent {
    [SerializeField] UnityEvent unityEvent;

    public override void onEvent() {
      // The null-conditional skips an unassigned event field.
      unityEvent?.Invoke();
    }
  }
}
