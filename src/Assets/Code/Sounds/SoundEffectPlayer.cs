/*
 * Component that plays a SoundInfo at a position. It uses the volume PlayScreen.instance gives for
 * that position when an instance is present, and full volume otherwise; it can also play when
 * enabled.
 */
using com.beltelor.CalroRa.Components.Interfaces;
using UnityEngine;

namespace Assets.Code.Sounds
{
  class SoundEffectPlayer : MonoBehaviour, IMB_OnEnable
  {
    public SoundInfo soundInfo;
    public bool playOnEnable;

    public void play()
    {
      playAtPosition(transform.position);
    }

    public void playWithVolume(float volume)
    {
      // Does nothing when no SoundInfo is assigned.
      if (soundInfo) soundInfo.play(volume);
    }

    protected void playAtPosition(Vector3 pos)
    {
      // instance is iterated as an option: at most one pass, which returns before the fallback.
      foreach (var levelInit in Screens.PlayScreen.PlayScreen.instance)
      {
        playWithVolume(levelInit.soundEffectVolume(pos));
        return;
      }
      playWithVolume(1);
    }

    public void OnEnable()
    {
      if (playOnEnable)
      {
        play();
      }
    }
  }
}
