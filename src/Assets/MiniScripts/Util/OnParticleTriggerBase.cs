/*
 * Serves as a base for components that edit particles of their own particle system when it raises
 * a trigger callback. Each callback fetches the particles for the chosen trigger event type,
 * passes each through the subclass's doEvent, and writes the list back.
 */
using com.beltelor.CalroRa.Components.Interfaces;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.MiniScripts.Util {
  [RequireComponent(typeof(ParticleSystem))]
  abstract class OnParticleTriggerBase : MonoBehaviour, IMB_OnParticleTrigger {
    [SerializeField] private ParticleSystemTriggerEventType eventType; //On which particle trigger should it trigger. https://docs.unity3d.com/ScriptReference/ParticleSystemTriggerEventType.html
    /// <summary>
    /// Reused on every callback; GetTriggerParticles refills it with the current particles.
    /// </summary>
    private readonly List<ParticleSystem.Particle> particles = new List<ParticleSystem.Particle>();
    private ParticleSystem ps;

    protected abstract ParticleSystem.Particle doEvent(ParticleSystem.Particle particle); //What it does with the particle;


    public void OnParticleTrigger() {
      if (ps == null) ps = GetComponent<ParticleSystem>();
      var particleCount = ps.GetTriggerParticles(eventType, particles);
      for (int i = 0; i < particleCount; i++) {
        particles[i] = doEvent(particles[i]);
      }
      // Particles are structs, so the edits take effect only once the modified copies are written
      // back here.
      ps.SetTriggerParticles(eventType, particles);
    }

  }
}
