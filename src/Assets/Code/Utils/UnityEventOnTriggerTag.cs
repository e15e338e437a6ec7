/*
 * Fires code events, per-object code events and a UnityEvent when a collider with the chosen tag
 * enters this 2D trigger, optionally only the first time.
 */
using AdvancedInspector;
using Code.events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace Assets.Code.Utils {
  [AdvancedInspector.AdvancedInspector]
  public class UnityEventOnTriggerTag : MonoBehaviour {
    [TextField(TextFieldType.Tag)]
    [SerializeField]
    string tag;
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

    internal void OnTriggerEnter2D(Collider2D collision) {
      if (!enabled) return;
      if (unityEvent == null && !codeEvents.isSet()) return;
      if (onlyOnce && triggered) return;
      // tag here is the serialized field, which hides Component.tag. CompareTag checks the
      // collider's GameObject against it.
      if (!collision.CompareTag(tag)) return;
      triggered = true;

      codeEvents.invoke();
      codeEventCollision.invoke(collision.gameObject);
      unityEvent?.Invoke();
    }
  }
}
