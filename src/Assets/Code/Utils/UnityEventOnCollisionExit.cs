/*
 * Fires code events, per-object code events and a UnityEvent when a 2D collision ends with an
 * object on a masked layer, optionally only the first time.
 */
using AdvancedInspector;
using com.beltelor.CalroRa.Components.Interfaces;
using Code.events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace Assets.Code.Utils {
  public class UnityEventOnCollisionExit : MonoBehaviour, IMB_OnCollisionExit2D {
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

    public void OnCollisionExit2D(Collision2D collision) {
      // Unity sends collision messages even to disabled components, so that case is filtered here.
      if (!enabled) return;
      if (unityEvent == null && !codeEvents.isSet()) return;
      if (onlyOnce && triggered) return;
      var layer = collision.gameObject.layer;
      // For layer 8, 1 << 8 gives 256, and the events run only if bit 8 is set in layerMask.
      if (((1 << layer) & layerMask) == 0) return;
      triggered = true;
      codeEvents.invoke();
      codeEventCollision.invoke(collision.gameObject);
      unityEvent?.Invoke();
    }
  }
}
