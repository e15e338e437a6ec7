/*
 * Fires enter and exit events when objects on the Body layer enter or leave this 2D trigger.
 * collidersInside counts bodies inside, so enter events fire on the first arrival and exit events
 * on the last departure. onlyOnce limits each side to one run.
 */
using AdvancedInspector;
using com.beltelor.CalroRa.Components.Interfaces;
using Code.events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace Assets.Code.Utils {
  public class UnityEventOnTriggerEnterExit : MonoBehaviour, IMB_OnTriggerEnter2D, IMB_OnTriggerExit2D {
    [SerializeField]
    private bool onlyOnce = true;
    [SerializeField]
    [CreateDerived]
    CodeEvent[] onEnterCodeEvent;
    [SerializeField]
    [CreateDerived]
    CodeEvent[] onExitCodeEvent;
    [SerializeField]
    [CreateDerived]
    CodeEventGameObject[] onEnterCodeEventCollision;
    [SerializeField]
    [CreateDerived]
    CodeEventGameObject[] onExitCodeEventCollision;
    [SerializeField]
    [FormerlySerializedAs("onEnter")]
    UnityEvent onEnterUnityEvent;
    [SerializeField]
    [FormerlySerializedAs("onExit")]
    UnityEvent onExitUnityEvent;

    /// <summary>
    /// Example: two bodies enter and the count goes 1 then 2, so enter fires once. As they leave it
    /// goes 1 then 0, and exit fires on the second exit.
    /// </summary>
    int collidersInside;
    bool triggeredEnter;
    bool triggeredExit;

    public void OnTriggerEnter2D(Collider2D collision) {
      if (!enabled) return;
      if (onEnterUnityEvent == null && !onEnterCodeEvent.isSet()) return;
      // With onlyOnce, the early return comes before counting. After the first enter, later bodies
      // are not counted, so the next exit of any body brings the count to 0.
      if (onlyOnce && triggeredEnter) return;
      if (collision.gameObject.layer == (int)SRLayers.Body) {
        collidersInside++;
        triggeredEnter = true;
        if (collidersInside == 1) {
          onEnterCodeEvent.invoke();
          onEnterCodeEventCollision.invoke(collision.gameObject);
          onEnterUnityEvent?.Invoke();
        }
      }
    }

    public void OnTriggerExit2D(Collider2D collision) {
      if (!enabled) return;
      if (onExitUnityEvent == null && !onExitCodeEvent.isSet()) return;
      if (onlyOnce && triggeredExit) return;
      if (collision.gameObject.layer == (int)SRLayers.Body) {
        collidersInside--;
        triggeredExit = true;
        if (collidersInside == 0) {
          onExitCodeEvent.invoke();
          onExitCodeEventCollision.invoke(collision.gameObject);
          onExitUnityEvent?.Invoke();
        }
      }
    }
  }
}
