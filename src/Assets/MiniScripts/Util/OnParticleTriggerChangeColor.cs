/*
 * Sets the start color of each particle that the base trigger handler passes in to the configured
 * color.
 */
using UnityEngine;

namespace Assets.MiniScripts.Util {
  class OnParticleTriggerChangeColor : OnParticleTriggerBase {
    [SerializeField] private Color color = new Color();

    protected override ParticleSystem.Particle doEvent(ParticleSystem.Particle particle) {
      particle.startColor = color;
      return particle;
    }
  }
}
