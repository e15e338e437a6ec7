/*
 * Reactions to the current car's health. CarEvents subscribes in Awake to the play screen's car
 * instance, unwraps its optional health to an optional hp value, and calls each configured
 * CarEventOnHpChange with every present value; OnDestroy ends that subscription, so Awake must
 * have run first. The delayed variant forwards the same hp to its own nested events after a set
 * delay.
 */
using AdvancedInspector;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Reactive;
using UnityEngine;

namespace Code.Cars.events {
  public abstract class CarEventOnHpChange : ComponentMonoBehaviour {
    public abstract void onHpChanged(uint newHp);
  }

  public sealed class CarEventOnHpChangeDelayed : CarEventOnHpChange {
    [SerializeField, CreateDerived] CarEventOnHpChange[] events;
    [SerializeField] TimeScale timeScale = TimeScale.Realtime;
    [SerializeField] float delaySeconds;

    public override void onHpChanged(uint newHp) {
      // A null or empty array schedules nothing; newHp is captured, so each delayed call reports
      // the hp from its own change.
      if (events != null && events.Length > 0)
        ASync.WithDelay(delaySeconds, () => {
            foreach (var evnt in events) {
              evnt.onHpChanged(newHp);
            }
          },
          timeScale: timeScale);
    }
  }

  public class CarEvents : MonoBehaviour, com.beltelor.CalroRa.Components.Interfaces.IMB_Awake, com.beltelor.CalroRa.Components.Interfaces.IMB_OnDestroy {
    [SerializeField, CreateDerived] CarEventOnHpChange[] onHpChanged;

    ISubscription hpSubscription;

    public void Awake() {
      var hpRef =
        Assets.Code.Screens.PlayScreen.PlayScreen.rxCarInstance
        .optFlatMap(
          car => car.healthOpt
            .map(a => a.asVal).extract()
        );

      hpSubscription = hpRef.subscribe(hpOpt => {
        foreach (var hp in hpOpt) {
          foreach (var evnt in onHpChanged) {
            evnt.onHpChanged(hp);
          }
        }
      });
    }

    public void OnDestroy() {
      hpSubscription.unsubscribe();
    }
  }
}
