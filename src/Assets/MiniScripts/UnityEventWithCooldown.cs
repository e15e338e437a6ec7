/*
 * Invokes a serialized UnityEvent when onEvent is called, but only if at least cooldownSeconds
 * have passed on the chosen time scale since the last invocation. Calls inside that window are
 * dropped, not queued.
 */
using com.beltelor.CalroRa.Concurrent;
using Code.events;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.MiniScripts {
  [AddComponentMenu("")]
  public class UnityEventWithCooldown : CodeEvent {
    [UsedImplicitly, SerializeField] private float cooldownSeconds = 1.5f;
    [UsedImplicitly, SerializeField] private TimeScale timeScale = TimeScale.Time;

    [UsedImplicitly, NotNull, SerializeField]
    private UnityEvent evt;

    /// <summary>
    /// Starts at 0, so the first call fires only once the time scale's now() has reached
    /// cooldownSeconds.
    /// </summary>
    private float _savedTime;

    public override void onEvent() {
      if (timeScale.now() >= _savedTime + cooldownSeconds) {
        _savedTime = timeScale.now();
        evt.Invoke();
      }
    }
  }
}
