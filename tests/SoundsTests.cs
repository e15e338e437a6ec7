using System.Collections.Generic;
using System.Linq;
using Assets.Code;
using Assets.Code.Screens.PlayScreen.Init;
using Assets.Code.Sounds;
using com.beltelor.CalroRa.Functional;
using com.beltelor.LORVARELGame.unity_serialization;
using UnityEngine;
using Xunit;
using PlayScreen = Assets.Code.Screens.PlayScreen.PlayScreen;

namespace Game.Tests {
  public class SoundsTests : EngineTest {
    /// <summary>
    /// The clip has 1000 mono samples per second, so its length in seconds equals the seconds
    /// argument.
    /// </summary>
    static AudioClip clip(string name, float seconds) => AudioClip.Create(name, (int) (seconds * 1000), 1, 1000, false);

    static SoundInfo info(params AudioClip[] clips) {
      var s = ScriptableObject.CreateInstance<SoundInfo>();
      s.clips = clips;
      return s;
    }

    /// <summary>
    /// Volume falls in a straight line, from 1 at no distance to 0 at the far end.
    /// </summary>
    static AnimationCurve linearFalloff => new AnimationCurve(new Keyframe(0, 1, -1, -1), new Keyframe(1, 0, -1, -1));

    static void mainCamera() => new GameObject("cam") { tag = "MainCamera" }.AddComponent<Camera>();

    static AudioSource[] playing() => Object.FindObjectsOfType<AudioSource>().Where(a => a.isPlaying).ToArray();

    [Fact]
    public void triggerPlaysOnceForTheBodyAndTheObjectGoesHalfASecondAfterTheClip() {
      // Only bodies on the Body layer set it off. The rock on layer 0 starts no sound.
      var zone = body("zone", 0, 0, trigger: true, rigidbody: false);
      add<SoundEffectOnTrigger>(zone, ("soundInfo", info(clip("hit", 1))), ("onlyOnce", true));
      body("rock", 0, 0);
      frames(1);
      Assert.Empty(Object.FindObjectsOfType<AudioSource>());
      var car = body("car", (int) SRLayers.Body, 0);
      frames(1);
      var audio = Assert.Single(playing());
      Assert.Equal("hit", audio.clip.name);
      // The clip is 1 s long. At 1.4 s it has ended but its object still exists. By 1.6 s the
      // object is gone, so it is destroyed at 1.5 s, half a second after the clip ends.
      Engine.Run(1.4f, 0.1f);
      Assert.Empty(playing());
      Assert.True(audio);
      Engine.Run(0.2f, 0.1f);
      Assert.False(audio);
      // With onlyOnce set, leaving the zone and coming back plays nothing.
      car.transform.position = new Vector3(9, 0); frames(1);
      car.transform.position = Vector3.zero; frames(1);
      Assert.Empty(Object.FindObjectsOfType<AudioSource>());
    }

    [Fact]
    public void clipPitchAndVolumeAreRandomWithinTheirRanges() {
      AudioClip a = clip("a", 1), b = clip("b", 1);
      var s = info(a, b);
      s.pitchRange = new RangeFloat(0.5f, 2);
      s.volumeRange = new RangeFloat(0.2f, 0.4f);
      // The 0.5 argument scales the volume. The range 0.2 to 0.4 becomes 0.1 to 0.2. Forty plays
      // make it all but certain that both clips are picked.
      var sources = Enumerable.Range(0, 40).Select(_ => s.play(0.5f)).ToArray();
      Assert.All(sources, x => Assert.InRange(x.pitch, 0.5f, 2));
      Assert.All(sources, x => Assert.InRange(x.volume, 0.1f, 0.2f));
      Assert.Equal(new[] { a, b }, sources.Select(x => x.clip).Distinct().OrderBy(c => c.name));
    }

    [Fact]
    public void effectVolumeComesFromTheLevelsDistanceFalloff() {
      mainCamera();
      var level = new GameObject("level").AddComponent<LevelInit>();
      set(level, "soundEffectFalloff", linearFalloff);
      PlayScreen.setInstance(F.some(level));
      try {
        var go = new GameObject("horn");
        go.transform.position = new Vector3(30, 40, -10);
        add<SoundEffectPlayer>(go, ("soundInfo", info(clip("horn", 1))), ("playOnEnable", true));
        // The camera is at the origin and the falloff reaches 0 at 50, here measured in x and y
        // only. At (30, 40), the distance is 50, so the volume is 0.
        Assert.Equal(0, Assert.Single(playing()).volume, 4);
        go.transform.position = new Vector3(0, 10);
        go.GetComponent<SoundEffectPlayer>().play();
        // At (0, 10), the volume is 1 - 10/50 = 0.8.
        Assert.Equal(0.8f, playing().Last().volume, 4);
      }
      finally { PlayScreen.setInstance(F.none<LevelInit>()); }
    }

    [Fact]
    public void continuousSoundFollowsDistanceCutsUnderTwoPercentAndFadesOutWhenStopped() {
      mainCamera();
      var sound = ScriptableObject.CreateInstance<ContinuousSoundInfo>();
      sound.optionalPreloop = clip("start", 0.5f);
      sound.loop = clip("engine", 1);
      sound.curve = linearFalloff;
      var car = new GameObject("car");
      car.transform.position = new Vector3(25, 0, 40);
      var player = add<ContinuousSoundPlayer>(car, ("soundInfo", sound), ("playOnEnable", true));
      var sources = GameObject.Find("Continuous Sound").GetComponents<AudioSource>();
      // The first source plays the preloop and the second plays the loop.
      var loop = sources[1];
      Engine.Run(0.3f, 0.1f);
      Assert.Equal(new[] { "start", "engine" }, sources.Select(s => s.clip.name));
      // At 0.3 s the 0.5 s preloop is still playing and the loop has not started. The distance is
      // 25 in x, with z left out, so the volume is 1 - 25/50 = 0.5.
      Assert.Equal(0, loop.time);
      Assert.Equal(0.5f, loop.volume, 4);
      Engine.Run(0.5f, 0.1f);
      // At 0.8 s the loop is 0.3 s in, so it started just as the preloop ended, with no gap.
      Assert.Equal(0.3f, loop.time, 3);
      car.transform.position = new Vector3(48.5f, 0);
      frames(1);
      // At a distance of 48.5, the volume is 1 - 48.5/50 = 0.03.
      Assert.Equal(0.03f, loop.volume, 4);
      car.transform.position = new Vector3(49.5f, 0);
      frames(1);
      // At a distance of 49.5, the volume would be 0.01, which is under 2%, so it is cut to 0.
      Assert.Equal(0, loop.volume);
      car.transform.position = new Vector3(25, 0);
      frames(1);
      player.stop();
      // Stopping fades the volume by 0.1 per 0.01 s frame. It goes from 0.5 to 0.2 after three
      // frames and reaches 0 after five. The object is gone on the sixth.
      frames(3, 0.01f);
      Assert.Equal(0.2f, loop.volume, 4);
      frames(2, 0.01f);
      Assert.True(loop);
      frames(1, 0.01f);
      Assert.False(loop);
    }

    [Fact]
    public void soundsOffMutesContinuousSoundsAndStartsNoEffects() {
      mainCamera();
      var sound = ScriptableObject.CreateInstance<ContinuousSoundInfo>();
      sound.loop = clip("engine", 1);
      sound.curve = linearFalloff;
      var player = add<ContinuousSoundPlayer>(new GameObject("car"), ("soundInfo", sound));
      player.play();
      var loop = GameObject.Find("Continuous Sound").GetComponent<AudioSource>();
      try {
        // With sounds off, the loop keeps playing at volume 0 while new effects do not start. The
        // setting is stored as 0.
        Settings.soundsEnabled.value = false;
        frames(1);
        Assert.True(loop.isPlaying);
        Assert.Equal(0, loop.volume);
        var effect = info(clip("hit", 1)).play();
        Assert.False(effect.isPlaying);
        Assert.Equal(0, PlayerPrefs.GetInt("settings-sounds-enabled", 1));
        player.stop();
        Engine.Run(0.5f);
        player.play();
        loop = GameObject.Find("Continuous Sound").GetComponent<AudioSource>();
      }
      finally { Settings.soundsEnabled.value = true; }
      frames(1);
      Assert.True(loop.isPlaying);
      // The car is at the camera, so once sounds are back on the volume is 1.
      Assert.Equal(1, loop.volume);
    }

    [Fact]
    public void chainPlaysItsClipsBackToBackWithoutGapsAndRepeats() {
      var chain = ScriptableObject.CreateInstance<ChainBackgroundAudio>();
      chain.chain = new[] { clip("a", 1), clip("b", 2) };
      frames(1);
      // Timing starts one frame in, right before the player is made.
      var start = Time.unscaledTime;
      new GameObject("music").AddComponent<ChainBackgroundPlayer>().init(chain);
      var heard = new SortedSet<(float, string)>();
      for (var i = 0; i < 100; i++) {
        foreach (var s in playing().Where(s => s.time > 0))
          heard.Add((Mathf.Round((Time.unscaledTime - s.time - start) * 100) / 100, s.clip.name));
        frames(1, 0.07f);
      }
      // Clip a is 1 s and clip b is 2 s, so they start at 0, 1, 3, 4 and 6. Within 100 frames of
      // 0.07 s, that is 7 s, the chain repeats without gaps.
      Assert.Equal(new[] { (0f, "a"), (1f, "b"), (3f, "a"), (4f, "b"), (6f, "a") }, heard);
    }

    [Fact]
    public void sequencePlaysQueuedSoundsOneAtATimeInOrder() {
      var seq = new SoundSequence();
      seq.play(info(clip("a", 1)));
      seq.play(info(clip("b", 0.5f)));
      seq.play(info(clip("c", 0.5f)));
      var order = new List<string>();
      for (var i = 0; i < 30; i++) {
        var now = playing();
        // There is never more than one sound at a time. Clip a lasts 1 s, then b and c take 0.5 s
        // each, all within 3 s.
        Assert.True(now.Length <= 1);
        foreach (var s in now) if (order.LastOrDefault() != s.clip.name) order.Add(s.clip.name);
        frames(1, 0.1f);
      }
      Assert.Equal(new[] { "a", "b", "c" }, order);
    }
  }
}
