// Stand-in for UnityEngine.Events: an event with the listeners code adds (AddListener). Runtime
// listeners are not serialized, so Instantiate does not copy them, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
  public delegate void UnityAction();

  [Serializable]
  public class UnityEvent {
    [NonSerialized] List<UnityAction> listeners = new List<UnityAction>();
    public void AddListener(UnityAction call) => listeners.Add(call);
    public void Invoke() {
      foreach (var l in listeners.ToArray()) l();
    }
  }
}
