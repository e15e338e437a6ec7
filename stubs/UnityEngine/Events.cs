// Stand-in for UnityEngine.Events: events with runtime listeners (AddListener) and persistent
// ones (the editor's UnityEventTools), which Instantiate points at the cloned objects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events {
  public delegate void UnityAction();
  public delegate void UnityAction<T0>(T0 arg0);
  public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

  [Serializable]
  public class PersistentCall {
    public Object target;
    public string methodName;
    internal void invoke(object[] args) {
      if (!target) return;
      var m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
        .First(mi => mi.Name == methodName && mi.GetParameters().Length == args.Length);
      m.Invoke(target, args);
    }
  }

  [Serializable]
  public abstract class UnityEventBase {
    public List<PersistentCall> persistentCalls = new List<PersistentCall>();
    [NonSerialized] internal List<Delegate> listeners = new List<Delegate>();
    protected void invoke(params object[] args) {
      foreach (var call in persistentCalls.ToArray()) call.invoke(args);
      foreach (var l in listeners.ToArray()) l.DynamicInvoke(args);
    }
    public void RemoveAllListeners() => listeners.Clear();
    public int GetPersistentEventCount() => persistentCalls.Count;
  }

  [Serializable]
  public class UnityEvent : UnityEventBase {
    public void AddListener(UnityAction call) => listeners.Add(call);
    public void RemoveListener(UnityAction call) => listeners.Remove(call);
    public void Invoke() => invoke();
  }

  [Serializable]
  public class UnityEvent<T0> : UnityEventBase {
    public void AddListener(UnityAction<T0> call) => listeners.Add(call);
    public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
    public void Invoke(T0 arg0) => invoke(arg0);
  }

  [Serializable]
  public class UnityEvent<T0, T1> : UnityEventBase {
    public void AddListener(UnityAction<T0, T1> call) => listeners.Add(call);
    public void RemoveListener(UnityAction<T0, T1> call) => listeners.Remove(call);
    public void Invoke(T0 arg0, T1 arg1) => invoke(arg0, arg1);
  }
}

namespace UnityEditor.Events {
  using UnityEngine.Events;

  /// <summary>What the editor does when a listener is wired in the inspector.</summary>
  public static class UnityEventTools {
    public static void AddPersistentListener(UnityEvent evt, UnityAction call) =>
      evt.persistentCalls.Add(new PersistentCall { target = (UnityEngine.Object) call.Target, methodName = call.Method.Name });
    public static void AddPersistentListener<T0>(UnityEvent<T0> evt, UnityAction<T0> call) =>
      evt.persistentCalls.Add(new PersistentCall { target = (UnityEngine.Object) call.Target, methodName = call.Method.Name });
  }
}
