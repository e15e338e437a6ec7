/*
 * Plays its sound when a collider on the Body layer enters this trigger, at that collider's
 * position, optionally only the first time.
 */
using com.beltelor.CalroRa.Components.Interfaces;
using UnityEngine;

namespace Assets.Code.Sounds
{
  class SoundEffectOnTrigger : SoundEffectPlayer, IMB_OnTriggerEnter2D
  {
    public bool onlyOnce;

    bool triggered;

    public void OnTriggerEnter2D(Collider2D collision)
    {
      if (onlyOnce && triggered) return;

      if (collision.gameObject.layer == (int)SRLayers.Body)
      {
        // Set on every hit, but only consulted when onlyOnce is true.
        triggered = true;
        playAtPosition(collision.transform.position);
      }
    }
  }
}
