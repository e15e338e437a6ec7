/*
 * Fires its code events, per-collision code events and UnityEvent once, on the counter-th
 * collision with an object on one of the masked layers. After that it ignores all collisions.
 */
using com.beltelor.CalroRa.Components.Interfaces;
using AdvancedInspector;
using Code.events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace Assets.Code.Triggers
{
  public class UnityEventOnCollisionLayerWithCounter : MonoBehaviour, IMB_OnCollisionEnter2D
  {
    [SerializeField] LayerMask layerMask;
    [SerializeField] int counter = 1;

    [CreateDerived] [SerializeField] private CodeEvent[] codeEvents;

    [CreateDerived] [SerializeField] private CodeEventGameObject[] codeEventCollision;
    
    [SerializeField] [FormerlySerializedAs("onCollision")] UnityEvent unityEvent;

    bool triggered;

    public void OnCollisionEnter2D(Collision2D collision)
    {
      // Collision messages also reach disabled components, so this check is needed explicitly.
      if(!enabled) return;
      // codeEventCollision alone does not keep the handler active.
      if (unityEvent == null && !codeEvents.isSet()) return;
      if (triggered) return;

      var layer = collision.gameObject.layer;
      // Shift binds tighter than &: layer 8 gives 256, which is tested against the mask bits.
      if ((1 << layer & layerMask) == 0) return;

      counter--;

      // With counter 3, the third matching collision fires the events.
      if (counter == 0)
      {
        triggered = true;
        codeEvents.invoke();
        codeEventCollision.invoke(collision.gameObject);
        unityEvent?.Invoke();
      }
    }
  }
}
