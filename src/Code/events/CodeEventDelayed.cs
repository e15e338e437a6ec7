/*
 * Event action that schedules its nested events to run after a delay measured on the chosen time
 * scale.
 */
using AdvancedInspector;
using Code.events;
using com.beltelor.CalroRa.Concurrent;
using UnityEngine;

namespace Code.events {
  [AddComponentMenu("")]
  public sealed class CodeEventDelayed : CodeEvent {
    [SerializeField, CreateDerived] CodeEvent[] codeEvents;
    [SerializeField] float delaySeconds;
    [SerializeField] TimeScale timeScale = TimeScale.Time;
    [SerializeField, Help("If not set, executes events after delay even if this " +
                          "object gets destroyed in the meantime.")] 
    bool runOnSelf = true;

    public override void onEvent() {
      // A missing or empty array schedules nothing.
      if (codeEvents.isSet()) {
        ASync.WithDelay(
          delaySeconds, invokeEvents, runOnSelf ? this : null, timeScale
        );
      }
    }

    /// <summary>
    /// The field is read when the delay ends rather than when it is scheduled, so changes to the
    /// array made in between take effect.
    /// </summary>
    void invokeEvents() => codeEvents.invoke();
  }
}
