/*
 * Component front for ContinuousSoundInfo. play spawns at most one ContinuousSoundHelper tracking
 * this object, stop hands that helper its fade-out and forgets it, and setVolume adjusts the
 * helper's multiplier while it lives.
 */
using UnityEngine;

namespace Assets.Code.Sounds
{
  public class ContinuousSoundPlayer : MonoBehaviour
  {
    [SerializeField] ContinuousSoundInfo soundInfo;
    [SerializeField] bool playOnEnable;
    [SerializeField] float defaultPlayVolume = 1;
    ContinuousSoundHelper playingAudio;

    public void init(ContinuousSoundInfo soundInfo, bool playOnEnable = false) {
      this.soundInfo = soundInfo;
      this.playOnEnable = playOnEnable;
    }
    
    public void play()
    {
      playWithVolume(defaultPlayVolume);
    }

    public void playWithVolume(float volume)
    {
      // Unity's object test is false for a helper that has destroyed itself, so play can start
      // again after a finished fade.
      if (playingAudio) return;
      playingAudio = new GameObject("Continuous Sound").AddComponent<ContinuousSoundHelper>();
      playingAudio.init(gameObject, soundInfo, volume);
    }

    public void stop()
    {
      if (playingAudio)
      {
        playingAudio.stop();
        // Forgetting the helper lets a later play start a fresh one while the old one is still
        // fading.
        playingAudio = null;
      }
    }

    public void OnEnable()
    {
      if (playOnEnable)
      {
        play();
      }
    }

    public void setVolume(float volume)
    {
      if (playingAudio)
      {
        playingAudio.volumeMultiplier = volume;
      }
    }
  }
}
