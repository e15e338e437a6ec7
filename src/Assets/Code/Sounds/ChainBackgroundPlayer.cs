/*
 * Plays the clips of a ChainBackgroundAudio one after another without gaps, looping back to the
 * first. It alternates two AudioSources: while one plays, the other is already scheduled on the
 * DSP clock to start when it ends. init must run before Update, since Update reads both sources.
 */
using com.beltelor.CalroRa.Components.Interfaces;
using UnityEngine;

namespace Assets.Code.Sounds
{
  public class ChainBackgroundPlayer : MonoBehaviour, IMB_Update
  {
    ChainBackgroundAudio chainSO;
    int chainIndex = 0;

    AudioSource currentSource;
    AudioSource nextSource;

    public void init(ChainBackgroundAudio chainSO)
    {
      this.chainSO = chainSO;

      currentSource = createAudioSource();
      nextSource = createAudioSource();

      playNext(currentSource, 0);
      // Scheduled for the exact end of the first clip, so the switch has no gap.
      playNext(nextSource, currentSource.clip.length);
    }

    AudioSource createAudioSource()
    {
      var audio = gameObject.AddComponent<AudioSource>();
      audio.loop = false;
      return audio;
    }

    void playNext(AudioSource audio, float delay)
    {
      audio.clip = chainSO.chain[chainIndex];
      audio.PlayScheduled(AudioSettings.dspTime + delay);
      chainIndex++;
      // Wraps to 0 after the last clip, so the chain repeats; with a single clip, both sources
      // alternate that clip.
      if (chainIndex >= chainSO.chain.Length)
        chainIndex = 0;
    }

    public void Update()
    {
      if (!currentSource.isPlaying)
      {
        // Current has finished and next is now playing, so current is rescheduled with the
        // following clip for when next ends, and then the two swap roles. Example: if A ends while
        // B (8 s) has played 0.2 s, C is scheduled 7.8 s ahead.
        playNext(currentSource, nextSource.clip.length - nextSource.time);
        swap();
      }
    }

    void swap()
    {
      var temp = currentSource;
      currentSource = nextSource;
      nextSource = temp;
    }
  }
}
