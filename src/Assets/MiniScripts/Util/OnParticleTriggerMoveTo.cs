/*
 * Steps each triggered particle toward moveTo, by at most speed times deltaTime per callback.
 */
using UnityEngine;

namespace Assets.MiniScripts.Util {
  class OnParticleTriggerMoveTo : OnParticleTriggerBase {
    [SerializeField]
    private Transform moveTo;
    [SerializeField]
    private float speed;

    protected override ParticleSystem.Particle doEvent(ParticleSystem.Particle particle) {
      
      // The target point is moveTo's localPosition, not its world position.
      particle.position = Vector3.MoveTowards(particle.position, moveTo.localPosition, speed * Time.deltaTime);
      return particle;
    }
  }
}
