/*
 * In Awake, gives each listed DOTween animation its own random duration drawn between from and to.
 */
using com.beltelor.CalroRa.Components.Interfaces;
using JetBrains.Annotations;
using UnityEngine;
using DG.Tweening;

namespace Assets.MiniScripts.Util {
  class RandomDoTweenDuration : MonoBehaviour, IMB_Awake {

    [SerializeField, NotNull] private DOTweenAnimation[] animations = null;
    [SerializeField] private float from;
    [SerializeField] private float to;
    public void Awake() {
      foreach (var animation in animations) {
        animation.duration = Random.Range(from, to);
      }
    }
  }
}
