/*
 * Applies the same time-scale cooldown gate to onEvent. Once a call passes the cooldown, the
 * UnityEvent fires only if the current car health, read from PlayScreen.rxCarInstance, is not
 * listed in notOnHp.
 */
using Code.events;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using com.beltelor.CalroRa.Concurrent;
using Assets.Code;
using Assets.Code.Screens.PlayScreen;

namespace Assets.MiniScripts {
  [AddComponentMenu("")]
  public class UnityEventWithCooldownAndHp : CodeEvent {
    [UsedImplicitly, SerializeField] private float cooldownSeconds = 1.5f;
    [UsedImplicitly, SerializeField] private TimeScale timeScale = TimeScale.Time;
    [UsedImplicitly, SerializeField] private int[] notOnHp;
    
    [UsedImplicitly, NotNull, SerializeField]
    private UnityEvent evt;

    private float _savedTime;

    public override void onEvent() {

      // Health is resolved on every call, before the cooldown check, even when the call is then
      // dropped.
      var carHp =
        PlayScreen.rxCarInstance.optFlatMap(car =>
                  car.healthOpt.map(health => health.asVal).extract()
        );

      if (timeScale.now() >= _savedTime + cooldownSeconds) {
        // The timestamp is refreshed before the health filter. A call that notOnHp suppresses
        // therefore still starts a new cooldown window.
        _savedTime = timeScale.now();

        // Invokes evt once, unless the current health is one of the notOnHp entries.
        if (System.Array.IndexOf(notOnHp, (int) carHp.value.get) < 0)
            evt.Invoke();
       
      }
    }
  }
}
