/*
 * Gives each particle reported by the trigger callback the same remaining lifetime, in seconds.
 */
using UnityEngine;

namespace Assets.MiniScripts.Util {
  class OnParticleTriggerChangeLifetime : OnParticleTriggerBase {

    [SerializeField] private float remainingLifetime;

    protected override ParticleSystem.Particle doEvent(ParticleSystem.Particle particle) {
      particle.remainingLifetime = remainingLifetime;
      return particle;
    }
  }
}
