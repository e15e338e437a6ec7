/*
 * Spawns a random dirt prefab when any floating part of a car splashes into something tagged
 * "mud". Init merges the splash streams of every WaterFloatSimple under the car, keeps only mud
 * hits, lets at most one through per second of unscaled time and instantiates a pick from
 * dirtPrefabs. Disposing Init ends the subscription.
 */
using System;
using System.Linq;
using Assets.Code.Utils;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.Reactive;
using com.beltelor.CalroRa.validations;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.Code.GamePlugins {
  [AdvancedInspector.AdvancedInspector]
  [CreateAssetMenu(menuName = "Game/Screen dirt data")]
  public class ScreenDirtData : ScriptableObject {
    public class Init : IDisposable {
      readonly ScreenDirtData backing;
      readonly ISubscription subscription;

      public Init(ScreenDirtData backing, BaseCar car) {
        this.backing = backing;
        this.subscription = car
          .GetComponentsInChildren<WaterFloatSimple>()
          .Select(c => c.splash)
          .ToArray()
          .joinAll()
          .filter(t => t.CompareTag("mud"))
          .onceEvery(1.second(), TimeScale.UnscaledTime)
          .subscribe(_ => this.spawn());
      }

      void spawn() {
        // dirtPrefabs must be non-empty because .get on the random pick has no empty case.
        Instantiate(backing.dirtPrefabs.random().get);
      }

      public void Dispose() => subscription.unsubscribe();
    }

    [NonEmpty, NotNull, SerializeField] GameObject[] dirtPrefabs;
  }
}
