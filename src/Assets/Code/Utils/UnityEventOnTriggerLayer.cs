/*
 * Fires code events, per-object code events and a UnityEvent when a collider on a masked layer
 * enters this 2D trigger, optionally only the first time.
 */
using AdvancedInspector;
using Code.events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace Assets.Code.Utils {
  public class UnityEventOnTriggerLayer : MonoBehaviour {
    [SerializeField]
    LayerMask layerMask;
    [SerializeField]
    bool onlyOnce = true;
    [SerializeField]
    [CreateDerived]
    CodeEvent[] codeEvents;
    [SerializeField]
    [CreateDerived]
    CodeEventGameObject[] codeEventCollision;
    [SerializeField]
    [FormerlySerializedAs("onTrigger")]
    UnityEvent unityEvent;

    bool triggered;

    /// <summary>
    /// Unity finds this message by name, so it runs even though it is internal. Disabled components
    /// still receive it, hence the enabled check.
    /// </summary>
    internal void OnTriggerEnter2D(Collider2D collision) {
      if (!enabled) return;
      if (unityEvent == null && !codeEvents.isSet()) return;
      if (onlyOnce && triggered) return;
      var layer = collision.gameObject.layer;
      if (((1 << layer) & layerMask) == 0) return;
      triggered = true;
      codeEvents.invoke();
      codeEventCollision.invoke(collision.gameObject);
      unityEvent?.Invoke();
    }
  }
}
