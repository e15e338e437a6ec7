/*
 * Turns the body's per-step contact with masked layers into a debounced colliding state. It fires
 * start events on entering that state, while events on every FixedUpdate it lasts, and end events
 * on leaving it. Contact counts as lasting until more than durationInFrames steps pass without
 * touching.
 */
using com.beltelor.CalroRa.Components.Interfaces;
using AdvancedInspector;
using Code.events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace Assets.Code.Triggers
{
  [RequireComponent(typeof(Rigidbody2D))]
  public class UnityEventWhileColliding : MonoBehaviour, IMB_Awake, IMB_FixedUpdate
  {
    [SerializeField] LayerMask layerMask;

    [Help(HelpType.Info, "Number of FixedUpdate frames not colliding until collision stops.")]
    [SerializeField] int durationInFrames;

    [SerializeField, CreateDerived]
    CodeEvent[] startCollidingCodeEvents;
    [SerializeField, CreateDerived]
    CodeEvent[] whileCollidingCodeEvents;
    [SerializeField, CreateDerived]
    CodeEvent[] endCollidingCodeEvents;

    [FormerlySerializedAs("startColliding"), SerializeField]
    UnityEvent startCollidingUnityEvent;
    [FormerlySerializedAs("whileColliding"), SerializeField]
    UnityEvent whileCollidingUnityEvent;
    [FormerlySerializedAs("endColliding"), SerializeField]
    UnityEvent endCollidingUnityEvent;

    Rigidbody2D rigidbody2D;
    bool prevColliding;
    int framesNotColliding;

    public void Awake()
    {
      rigidbody2D = GetComponent<Rigidbody2D>();
      // Starts past the threshold, so the first step without contact does not count as colliding
      // or fire start events.
      framesNotColliding = durationInFrames + 1;
    }

    public void FixedUpdate()
    {
      var colliding = rigidbody2D.IsTouchingLayers(layerMask);

      if (colliding) {
        framesNotColliding = 0;
      } else {
        framesNotColliding++;
      }

      // Example with durationInFrames 2: contact at step 1 and none at steps 2 to 4 gives counts
      // 1, 2 and 3. Steps 2 and 3 still count as colliding, and the end events fire at step 4.
      var countsAsColliding = colliding || framesNotColliding <= durationInFrames;

      if (countsAsColliding) {
        // On the entering step, start events fire before the first while events.
        if (!prevColliding)
        {
          startCollidingCodeEvents.invoke();
          startCollidingUnityEvent?.Invoke();
        }
        whileCollidingCodeEvents.invoke();
        whileCollidingUnityEvent?.Invoke();
      } else {
        if (prevColliding) {
          endCollidingCodeEvents.invoke();
          endCollidingUnityEvent?.Invoke();
        }
      }
        
      prevColliding = countsAsColliding;
    }
  }
}
