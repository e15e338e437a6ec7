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

    /// <summary>
    /// The car health is read before the cooldown check, on every call.
    /// </summary>
    public override void onEvent() {

      var carHp =
        PlayScreen.rxCarInstance.optFlatMap(car =>
                  car.healthOpt.map(health => health.asVal).extract()
        );

      if (timeScale.now() >= _savedTime + cooldownSeconds) {
        _savedTime = timeScale.now();

        // Invokes evt once for every notOnHp entry that differs from the current health, so with
        // three entries and no match it fires three times.
        foreach (var i in notOnHp) {
          if (carHp.value.get == i) continue;
            evt.Invoke();
        }
       
      }
    }
  }
}
