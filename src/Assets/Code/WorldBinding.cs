/*
 * Unity component that holds one world's settings: identity, menu visuals, cars, camera and
 * physics tuning, sounds, optional player health, per-level achievements and the level layout. The
 * level count and scene names come from the optional block-based layout when one is set; otherwise
 * they come from a serialized count and generated "sceneName Level N" labels. Achievements are
 * matched to levels by a number parsed from each scene name. That match works only after init has
 * run, and init does so only in advanced mode. OnValidate passes validation on to the IAP data and
 * makes sure the car sprite types array is never left empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Cars;
using Assets.Code.Daily;
using Assets.Code.Models;
using Assets.Code.Screens.Forwarded;
using Assets.Code.Screens.PlayUI;
using Assets.Code.Sounds;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELGame.unity_serialization;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Logger;
using com.beltelor.CalroRa.unity_serialization;
using com.beltelor.CalroRa.Utilities;
using com.beltelor.CalroRa.validations;
using UnityEngine;
using Assets.Code.GamePlugins;
using com.beltelor.CalroRa.Components.Interfaces;
using JetBrains.Annotations;
using UnityEngine.Audio;
using UnityEngine.Serialization;
using AdvancedInspector;

namespace Assets.Code {
  [AdvancedInspector(true)]
  public class WorldBinding : MonoBehaviour, IMB_OnValidate {
    [Inspect(InspectorLevel.Advanced)]
    [Help(HelpType.Error, "This should never be changed after first release.")]
    [SerializeField] string _prefix;
    bool customSceneNameEnabled { get { return useCustomSceneName; } }
    [SerializeField] bool useCustomSceneName;
    [Inspect("customSceneNameEnabled"), SerializeField] string _sceneName;
    [SerializeField] bool useTiltControlsColor = true;
    public bool tiltControlsColorsBeingUsed { get { return useTiltControlsColor; } }
    public Color backgroundImageColorInMenu = Color.white;

    [Inspect, ReadOnly]
    [Help(HelpType.Info, "Prefix can be edited in advanced mode.\nIt is used in analytics and playerPrefs.")]
    public string prefix { get { return _prefix; } }
    /// <summary>
    /// Returns the prefix unless the custom-name toggle is on. getLevelLabel builds on this value,
    /// so a prefix of Desert with the toggle off gives labels such as "Desert Level 3".
    /// </summary>
    [Inspect, ReadOnly]
    public string sceneName => useCustomSceneName ? _sceneName : prefix;

    [SerializeField, Inspect("tiltControlsColorsBeingUsed")] public Color tiltControlsColor;

    public UnityOptionGraphicStyle tricksGraphicStyleOpt;
    public WorldBackgroundBinding backgroundEither;
    public Sprite levelButtonImage, worldButton, playIcon;
    public Sprite optionalPlayIconWorldSelect;
    public Sprite lockIcon;
    [Header("Optional")]
    public Sprite lockIconLevelSelect;
    public Ferr2DT_TerrainMaterial terrain;

    /// <summary>
    /// Unity object truthiness is used here, so an unassigned or destroyed world-select icon falls
    /// back to the general play icon.
    /// </summary>
    public Sprite worldSelectPlayIcon => 
      optionalPlayIconWorldSelect ? optionalPlayIconWorldSelect : playIcon;

    [SerializeField, NonEmpty] CarBinding[] _cars;
    /// <summary>
    /// The 1–12 range is only an inspector slider limit; the value is returned unchanged through
    /// UnlockedCarsInWorld.
    /// </summary>
    [Range(1, 12), SerializeField] int unlockedCars = 4;
    public int UnlockedCarsInWorld { get { return unlockedCars; } }
    [FormerlySerializedAs("customCar")]
    public BaseCar carPhysics;
    public float carZ;

    [SerializeField] Vector3 _cameraOffset = new Vector3(7, 0, 0);
    public Vector3 cameraOffset { get { return _cameraOffset; } }

    public float gravity = -15;

    public bool advancedMode, alwaysUnlocked;

    public float initialCameraZoom = -28.3f;
    public float cameraSpeedZoom = 0.3f;
    public float cameraZoomChangeSpeed = 5;
    public float cameraMoveChangeSpeed = 100000;
    public float cameraFarClip = 1210f;
    public bool enableCameraShake = true;
    public enum CameraSpeedZoomMode { Normal, OnlyX }
    public CameraSpeedZoomMode cameraSpeedZoomMode = CameraSpeedZoomMode.Normal;

    const string 
      GROUP_SOUNDS = "Sounds"
    ;

    [Group(GROUP_SOUNDS)] public AudioMixerGroup backgroundAudioGroup;
    [SerializeField, Group(GROUP_SOUNDS)] AudioMixerSnapshot _defaultAMSnapshot;
    [Group(GROUP_SOUNDS)] public UnityOptionAudioClip backgroundMusic;

    public Option<AudioMixerSnapshot> defaultAMSnapshot =>
      F.opt(_defaultAMSnapshot);

    public enum AchievementType { TIME, STAR, BACKFLIPS, FRONTFLIPS }

    [Serializable, AdvancedInspector(true)]
    public class Achievment {
      /// <summary>
      /// STAR is the only type without a numeric value. The inspector hides value for it and
      /// ToString leaves it out, so BACKFLIPS with 3 prints "[BACKFLIPS: 3]" while STAR prints
      /// "[STAR]".
      /// </summary>
      private bool hasValue { get { return type != AchievementType.STAR; } }

      public AchievementType type;
      [Inspect("hasValue")]
      public int value;

      public override string ToString() {
        var extra = hasValue ? $": {value}" : "";
        return $"[{type}{extra}]";
      }

      public string description() {
        // The plural suffix is added only for counts above one: value 1 gives "Do 1 Backflip" and
        // 2 gives "Do 2 Backflips". For TIME, the value goes to the finish screen's time formatter
        // instead.
        var s = value > 1 ? "s" : "";
        switch (type) {
          case AchievementType.TIME:
            return $"Complete level in {LevelFinishedScreenAdvanced.Init.timeFormat(value, false)}";
          case AchievementType.STAR:
            return "Find special star";
          case AchievementType.BACKFLIPS:
            return $"Do {value} Backflip{s}";
          case AchievementType.FRONTFLIPS:
            return $"Do {value} Frontflip{s}";
          default:
            // Reached only by integers cast to AchievementType outside the four declared members.
            throw new ArgumentOutOfRangeException();
        }
      }
    }

    [Serializable]
    [Expandable(AlwaysExpanded = true)]
    public class LevelAchievments {
      [DisplayAsParent]
      public RuntimeSceneRef sceneRef;
      /// <summary>
      /// Holds the -2 placeholder until init replaces it with the number parsed from sceneRef.
      /// </summary>
      public LevelNumber levelNumber { get; set; } = new LevelNumber(-2);

      [DisplayAsParent(false)]
      public Achievment
        achievement1 = new Achievment(),
        achievement2 = new Achievment();

      public void init() {
        levelNumber = parseLevelNumber();
      }

      /// <summary>
      /// An empty scene name gives -1. Otherwise the last space-separated token must be an integer:
      /// "Desert Level 7" gives 7, and a name with no trailing number makes int.Parse throw.
      /// </summary>
      LevelNumber parseLevelNumber() =>
        new LevelNumber(sceneRef.sceneName.isEmpty() ? -1 :
          int.Parse(sceneRef.sceneName.Split(' ').Last()));

      public override string ToString() {
        // Parses the scene name again instead of reading levelNumber, so the output follows the
        // current scene reference even before init.
        return $"Level: [{parseLevelNumber()}], 1: {achievement1}, 2: {achievement2}";
      }
    }
    /// <summary>
    /// Shown in the inspector only in advanced mode, which is also the only mode in which init
    /// prepares these entries.
    /// </summary>
    [SerializeField]
    [Inspect("isAdvanced")]
    List<LevelAchievments> achievements;

    private bool isAdvanced { get { return advancedMode; } }
    [SerializeField, FormerlySerializedAs("numberOfLevels")]
    int _numberOfLevels = 12;
    public int numberOfLevels {
      get {
        // When block layouts are configured, the count is the number of block levels and the
        // serialized _numberOfLevels is ignored.
        return levelsFromBlocks.value.map(lb => lb.levels.Length).getOrElse(_numberOfLevels);
      }
    }
    /// <summary>
    /// Added only to the displayed number in getLevelLabel. For example, an offset of 12 labels
    /// level 1 as "... Level 13".
    /// </summary>
    [SerializeField] int levelIndexOffset;

    /// <summary>
    /// The max-hp field is shown only while a starting hp is configured.
    /// </summary>
    bool displayMaxHp { get { return _playerStartingHp.isSome; } }
    [SerializeField, Help(HelpType.Info, "If this is set, players have health in game.")]
    UnityOptionInt _playerStartingHp;
    [SerializeField, Inspect("displayMaxHp")]
    UnityOptionInt _playerMaxHp;

    public struct PlayerHp {
      public uint hp;
      public Option<uint> maxHP;

      public PlayerHp(uint hp, Option<uint> maxHp) {
        this.hp = hp;
        maxHP = maxHp;
      }
    }

    public CarBinding[] cars => _cars;

    [UsedImplicitly]
    [Inspect]
    void inspectorPrintTitleToConsole() =>
      Log.info($"world: {name}, title: {iapData.defaultLanguageListing.title}");

    /// <summary>
    /// Built from the serialized localized notification lists, with an English title and body
    /// passed along to the helper.
    /// </summary>
    public NotificationTexts notificationTexts =>
      localNotificationTexts.randomLocalNotificationText(
        "New world unlocked!", "Click on me and see it now."
      );
    public WorldCarType[] carSpriteTypes;
    public IAP iapData;
    [SerializeField, NotNull] 
    NotificationTextsLists localNotificationTexts;

    public LevelFinishedScreenBase finishScreenPrefab;
    public LevelSelectScreen levelSelectScreenPrefab;
    public CarSelectScreenBase carSelectScreenPrefab;

    public PlayUI playUIPrefab;

    /// <summary>
    /// Returns None when no starting hp is configured. A configured value below 1 is logged and
    /// raised to 1 before the uint cast, so -5 becomes 1. The optional max is cast to uint without
    /// such a check.
    /// </summary>
    public Option<PlayerHp> playerStartingHp {
      get {
        var startHpOpt = _playerStartingHp.value;
        if (!startHpOpt.isSome) return Option<PlayerHp>.None;
        var startHp = startHpOpt.get;
        if (startHp < 1) {
          Log.error($"{nameof(playerStartingHp)} for {name} is less than 1!");
          startHp = 1;
        }
        return new PlayerHp((uint) startHp, _playerMaxHp.value.map(mh => (uint) mh)).some();
      }
    }
    /// <summary>
    /// Compares against each entry's levelNumber set by init. A missing entry is logged and
    /// replaced by a new LevelAchievments whose number stays -2 and whose two achievements default
    /// to TIME with value 0.
    /// </summary>
    public LevelAchievments getAchievements(LevelId levelId) {
      return 
        achievements.find(a => a.levelNumber == (LevelNumber) levelId).getOrElse(() => {
          Log.warn($"No achievements for {levelId}!");
          return new LevelAchievments();
        });
    }

    [FormerlySerializedAs("worldTextStyle")] public GraphicStyle worldButtonTextStyle;
    [FormerlySerializedAs("LevelNumberStyle"), FormerlySerializedAs("LBTextStyle"), FormerlySerializedAs("levelButtonStyle")]
    public GraphicStyle levelNumberStyle;
    [FormerlySerializedAs("lockColor")]
    public Color worldButtonLockEffectColor;

    public string getLevelLabel(LevelNumber level) {
      return string.Format("{0} Level {1}", sceneName, level.value + levelIndexOffset);
    }

    /// <summary>
    /// Produces labels for levels 1 through numberOfLevels inclusive; a count of 0 gives an empty
    /// list.
    /// </summary>
    public List<string> getAllLevelLabels() {
      var levels = new List<string>();
      for (var i = 1; i <= numberOfLevels; i++)
        levels.Add(getLevelLabel(new LevelNumber(i)));
      return levels;
    }

    [Serializable]
    public class LevelsFromBlocksOpt : UnityOption<LevelsFromBlocks> { }

    [Serializable]
    public class LevelFromBlocks {
      [Serializable]
      public class BlockData {
        [Expandable(AlwaysExpanded = true)]
        public RuntimeSceneRef scene;
        /// <summary>
        /// Defaults to the zero vector when the constructor is called without an offset.
        /// </summary>
        public Vector2 offset;

        /// <summary>
        /// The private parameterless constructor leaves the public overload, which takes a scene,
        /// as the only way for code to build a block.
        /// </summary>
        BlockData() {}
        public BlockData(RuntimeSceneRef scene, Vector2 offset = default(Vector2)) {
          this.scene = scene;
          this.offset = offset;
        }
      }
      [Collection(AlwaysExpanded = true)]
      [Expandable(AlwaysExpanded = true)]
      public BlockData[] blocks;

      LevelFromBlocks() {}
      public LevelFromBlocks(BlockData[] blocks) { this.blocks = blocks; }
    }

    [Serializable]
    public class LevelsFromBlocks {
      public RuntimeSceneRef worldDataScene;
      [Collection(AlwaysExpanded = true)]
      public LevelFromBlocks[] levels;
    }

    /// <summary>
    /// With block layouts, this returns the distinct scene names of every block plus the world data
    /// scene. Without them, it falls back to the generated level labels, which then serve as scene
    /// names.
    /// </summary>
    public IEnumerable<string> getAllSceneNames() =>
      levelsFromBlocks.value.map(lb => 
        lb.levels.SelectMany(l => l.blocks.Select(b => b.scene))
        .Concat(lb.worldDataScene)
        .Select(sceneRef => sceneRef.sceneName)
        .Distinct()
      ).getOrElse(getAllLevelLabels);

    public LevelsFromBlocksOpt levelsFromBlocks;

    /// <summary>
    /// Must run before getAchievements so that entries carry parsed level numbers. Outside advanced
    /// mode it does nothing.
    /// </summary>
    public void init() {
      if (isAdvanced) {
        foreach (var achievement in achievements)
          achievement.init();
      }
    }

    public void OnValidate() {
      // Replaces a null or empty carSpriteTypes with a one-element array holding a default entry,
      // so later code can index element 0.
      iapData.onValidate();

      if ((carSpriteTypes?.Length ?? 0) == 0) {
        carSpriteTypes = new WorldCarType[1];
      }
    }
  }
}
