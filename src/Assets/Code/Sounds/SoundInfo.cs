/*
 * Sound assets and helpers. SoundInfoBase creates and configures an AudioSource on a given or new
 * object and starts it only when sounds are enabled, optionally scheduled on the DSP clock.
 * SoundInfo builds one-shot sounds on top of it, picking a random clip, pitch and volume for each
 * play and destroying the temporary object afterwards. SoundInfoExts play an optional or possibly
 * unassigned SoundInfo and return the source as an option.
 */
using System;
using AdvancedInspector;
using com.beltelor.LORVARELGame.unity_serialization;
using com.beltelor.CalroRa.Functional;
using JetBrains.Annotations;
using UnityEngine;
using NonEmpty = com.beltelor.CalroRa.validations.NonEmptyAttribute;
using com.beltelor.CalroRa.Extensions;

namespace Assets.Code.Sounds
{
  [AdvancedInspector]
  [CreateAssetMenu]
  public class SoundInfo : SoundInfoBase
  {
    [RangeValue(-3, 3)] public RangeFloat pitchRange = new RangeFloat(1, 1);
    [RangeValue(0, 1)] public RangeFloat volumeRange = new RangeFloat(1, 1);

    /// <summary>
    /// Named by the Inspect attributes on the two fields below; mirrors customDelay.
    /// </summary>
    bool useCustom => customDelay;

    [NotNull, NonEmpty, Expandable(drawTexture: true)]
    public AudioClip[] clips;

    [Inspect("useCustom")] public int maxSimultaneousSounds = 4;
    [Inspect("useCustom")] public float delayBetweenSounds = 0.2f;
    public bool customDelay = false;

    public AudioSource play(float volume = 1)
    {
      // No object is passed, so every play gets a fresh Audio GameObject of its own.
      var source = internalPlay(
        clips.random().get, null,
        pitch: UnityEngine.Random.Range(pitchRange.min, pitchRange.max),
        volume: UnityEngine.Random.Range(volumeRange.min, volumeRange.max) * volume,
        false
      );
      var clipLength = source.clip.length;
      // The object is destroyed half a second after the clip has played at its pitch.
      Destroy(source.gameObject, clipLength / Mathf.Abs(source.pitch) + 0.5f);
      return source;
    }

    /// <summary>
    /// Shown as an inspector action gated by isPlaying, so it is only offered while the application
    /// runs.
    /// </summary>
    [Inspect(nameof(isPlaying))]
    public void playFromUnityEvent()
    {
      play();
    }

    static bool isPlaying() => Application.isPlaying;
  }

  [Serializable]
  public class SoundInfoOption : UnityOption<SoundInfo>
  {
  }

  public static class SoundInfoExts
  {
    /// <summary>
    /// Unity's object test treats null and destroyed assets alike as unset.
    /// </summary>
    public static Option<AudioSource> playIfSet(this SoundInfo sound) =>
      sound ? sound.play().some() : F.none<AudioSource>();

    /// <summary>
    /// A some holding an unset asset also yields none, through the inner overload.
    /// </summary>
    public static Option<AudioSource> playIfSet(this Option<SoundInfo> sound) =>
      sound.isSome ? sound.get.playIfSet() : F.none<AudioSource>();
  }

  public abstract class SoundInfoBase : ScriptableObject
  {
    public UnityEngine.Audio.AudioMixerGroup group;

    protected AudioSource internalPlay(AudioClip clip, GameObject go = null, float pitch = 1, float volume = 1, bool loop = false, float delay = 0)
    {
      if (go == null)
      {
        go = new GameObject("Audio");
      }
      // A new source is added on each call, so one object can carry several, such as an intro and
      // a loop.
      var audio = go.AddComponent<AudioSource>();
      audio.clip = clip;
      audio.outputAudioMixerGroup = group;
      audio.volume = volume;
      audio.pitch = pitch;
      audio.loop = loop;

      // With sounds off, the source is fully set up but left stopped, and callers still get it.
      if (Settings.soundsEnabled.value)
      {
        if (delay > 0)
        {
          audio.PlayScheduled(AudioSettings.dspTime + delay);
        }
        else
        {
          audio.Play();
        }
      }
      return audio;
    }
  }
}
