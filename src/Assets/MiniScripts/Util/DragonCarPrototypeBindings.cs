/*
 * Holds the particle system that DragonCarPrototype plays on each shot. Its transform marks where
 * bullets spawn.
 */
using UnityEngine;

namespace Assets.MiniScripts.Util {
  class DragonCarPrototypeBindings : MonoBehaviour {
    public ParticleSystem prefireParticles;
  }
}
