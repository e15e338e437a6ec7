// Stand-in for Unity's audio: no sound is made. A clip is a blank placeholder with a length; a
// source plays it by the clock: AudioSettings.dspTime follows the host's steps (unscaled, like
// the audio clock), and a started source reports isPlaying and time from it, at its pitch.
// AudioListener.volume is the master volume.
using System;

namespace UnityEngine {
  public sealed class AudioClip : Object {
    public float length { get; private set; }

    public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
      new AudioClip { name = name, length = (float) lengthSamples / frequency };
  }

  public static class AudioSettings {
    public static double dspTime => Time.unscaledTime;
  }

  public class AudioSource : Behaviour {
    public AudioClip clip { get; set; }
    public float volume { get; set; } = 1;
    public float pitch { get; set; } = 1;
    public bool loop { get; set; }
    public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
    /// <summary>
    /// When the play was started or scheduled, on the DSP clock; null before that.
    /// </summary>
    double? startedAt;

    public void Play() => PlayScheduled(AudioSettings.dspTime);
    public void PlayScheduled(double time) => startedAt = time;

    /// <summary>
    /// Seconds of the clip played so far, 0 while the start is still ahead.
    /// </summary>
    double played => startedAt == null ? 0 : Math.Max(0, (AudioSettings.dspTime - startedAt.Value) * Math.Abs(pitch));

    /// <summary>
    /// True from Play or PlayScheduled until a clip that does not loop has run out.
    /// </summary>
    public bool isPlaying => startedAt != null && clip && (loop || played < clip.length);

    public float time {
      get {
        if (!isPlaying) return 0;
        return (float) (loop && clip.length > 0 ? played % clip.length : played);
      }
    }
    public void Stop() => startedAt = null;
  }
}

namespace UnityEngine {
  public class AudioListener : Behaviour {
    /// <summary>
    /// The master volume of every sound, 0 to 1.
    /// </summary>
    public static float volume { get; set; } = 1;
  }
}

namespace UnityEngine.Audio {
  public class AudioMixerGroup : Object { }
  public class AudioMixerSnapshot : Object { }
}
