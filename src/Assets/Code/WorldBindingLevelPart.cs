/*
 * ScriptableObject of level-side world assets with no behaviour of its own. It holds optional
 * sounds and their distance attenuation settings, the car mixer group and optional screen dirt
 * data. It also holds string-keyed asset-swap dictionaries, sprite-paired hit and drive sounds,
 * and splash particles chosen by tag. Several sound fields appear in the inspector only when
 * player-distance sound effects are enabled.
 */
using System;
using System.Collections.Generic;
using Assets.Code.Sounds;
using AdvancedInspector;
using com.beltelor.LORVARELGame.unity_serialization;
using UnityEngine;
using Assets.Code.GamePlugins;
using JetBrains.Annotations;
using UnityEngine.Audio;
using UnityEngine.Serialization;

namespace Assets.Code {
  [AdvancedInspector(true)]
  public class WorldBindingLevelPart : ScriptableObject {
    const string 
      GROUP_SOUNDS = "Sounds",
      GROUP_PARTICLES = "Particles",
      GROUP_BATCH_ADD = "Batch add to levels",
      GROUP_ASSET_SWAP = "Asset swap"
    ;

    [Group(GROUP_SOUNDS, Description = "All sounds are optional")] public SoundInfo customCoinSound, carShakeSound, finishSound, startSound;
    [Group(GROUP_SOUNDS)] public bool useSoundEffectPlayerDistance;
    /// <summary>
    /// Read-only mirror of the toggle; it is used as the inspector condition for soundDistanceCurve
    /// and soundMaxDistance.
    /// </summary>
    bool useSoundEffectDistance { get { return useSoundEffectPlayerDistance; } }

    [Group(GROUP_SOUNDS), Inspect("useSoundEffectDistance")]
    public AnimationCurve soundDistanceCurve;
    [Group(GROUP_SOUNDS)]
    public AudioMixerGroup carAudioGroup;
    [SerializeField, Group(GROUP_PARTICLES), FormerlySerializedAs("screenDirtOpt")]
    ScreenDirtOption _screenDirtOpt;
    public ScreenDirtOption screenDirtOpt => _screenDirtOpt;
    [Serializable]
    public class ScreenDirtOption : UnityOption<ScreenDirtData> { }

    /// <summary>
    /// Each array is wrapped in a serializable struct so that a dictionary value is one serialized
    /// object instead of a bare array.
    /// </summary>
    [Serializable]
    public struct SpriteArray {
      [Collection(AlwaysExpanded = true)]
      [NotNull] public Sprite[] array;
    }
    [Serializable]
    public struct PrefabArray {
      [Collection(AlwaysExpanded = true)]
      [NotNull] public GameObject[] array;
    }
    [Serializable]
    public struct Ferr2DMatArray {
      [Collection(AlwaysExpanded = true)]
      [NotNull] public Ferr2DT_TerrainMaterial[] array;
    }
    [Serializable]
    public struct SoundInfoArray {
      [Collection(AlwaysExpanded = true)]
      [NotNull] public SoundInfo[] array;
    }

    [Serializable]
    public class SpriteArrayDictionary : UDictionary<string, SpriteArray> { }
    [Serializable]
    public class PrefabArrayDictionary : UDictionary<string, PrefabArray> { }
    [Serializable]
    public class Ferr2DMatArrayDictionary : UDictionary<string, Ferr2DMatArray> { }
    [Serializable]
    public class SoundInfoArrayDictionary : UDictionary<string, SoundInfoArray> { }

    /// <summary>
    /// Each asset-swap dictionary maps a string key to an array of replacement assets of one kind.
    /// </summary>
    [Group(GROUP_ASSET_SWAP), Expandable(AlwaysExpanded = true)]
    public SpriteArrayDictionary assetSwapSprites = new SpriteArrayDictionary();

    [Group(GROUP_ASSET_SWAP), Expandable(AlwaysExpanded = true)]
    public PrefabArrayDictionary assetSwapPrefabs = new PrefabArrayDictionary();
    
    [Group(GROUP_ASSET_SWAP), Expandable(AlwaysExpanded = true)]
    public Ferr2DMatArrayDictionary assetSwapFerrMat = new Ferr2DMatArrayDictionary();

    [Group(GROUP_ASSET_SWAP), Expandable(AlwaysExpanded = true)]
    public SoundInfoArrayDictionary assetSwapSoundInfo = new SoundInfoArrayDictionary();

    /// <summary>
    /// Pairs a sprite with a one-shot sound; drive entries below pair a sprite with a continuous
    /// sound instead.
    /// </summary>
    [Serializable, Expandable]
    public class HitSoundData {
      public Sprite sprite;
      public SoundInfo sound;
    }
    [Serializable, Expandable]
    public class DriveSoundData {
      public Sprite sprite;
      public ContinuousSoundInfo sound;
    }

    [Group(GROUP_SOUNDS)] public List<HitSoundData> hitSoundData = new List<HitSoundData>();
    [Group(GROUP_SOUNDS)] public List<DriveSoundData> driveSoundData = new List<DriveSoundData>();

    [Group(GROUP_SOUNDS), Inspect("useSoundEffectDistance")]
    public float soundMaxDistance = 50;

    [Serializable, Expandable]
    public class SplashParticleData {
      /// <summary>
      /// Edited in the inspector as a tag picker, so the value should match a tag defined in the
      /// project.
      /// </summary>
      [TextField(TextFieldType.Tag)]
      public string tag;
      public GameObject particle;
      public float emitCountMultiplier = 1;
    }
    [Group(GROUP_PARTICLES)]
    public List<SplashParticleData> splashParticles = new List<SplashParticleData>();
  }
}
