/*
 * Base component for per-game-type configuration: worlds, music, car groups, default cars and
 * purchases, with optional parts exposed as Option values. Subclasses add their own fields and
 * extend allIAPs, which collects every purchase together with a readable path to where it is
 * configured.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Cars;
using Assets.Code.Screens;
using Assets.Code.Screens.Bindings;
using Assets.Code.UI;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.CalroRa.Components.Interfaces;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Utilities;
using com.beltelor.CalroRa.validations;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.Code.GameType {
  public abstract class DataForGameType : MonoBehaviour, IMB_OnValidate {
    private const string GROUP_OPTIONAL = "Optional";

    public enum DefaultCarsType {
      FIRST_WORLD_AND_ADDITIONAL = 0,
      ADDITIONAL_ONLY = 1
    }

    public Sprite loadingText;
    [AdvancedInspector.HelpAttribute(AdvancedInspector.HelpType.None, "Outline Color is not used")]
    public GraphicStyle loadingStyle;

    [NotNull, NonEmpty]
    public WorldBinding[] worlds;

    [NotNull]
    public AudioClip backgroundAudio;
    [FormerlySerializedAs("backgrounAudioVolume")]
    public float backgroundAudioVolume = 1;

    [SerializeField, AdvancedInspector.Group(GROUP_OPTIONAL)]
    private SoundModule _voiceOver;
    public Option<SoundModule> voiceOver => F.opt(_voiceOver);

    [SerializeField, AdvancedInspector.Group(GROUP_OPTIONAL)]
    LogoUIBinding _logoUiPrefab;
    public Option<LogoUIBinding> logoUiPrefab => F.opt(_logoUiPrefab);
    
    public GamePrefabs gamePrefabs;

    [NonEmpty, NotNull] 
    public CarsGroup[] availableCarGroups;

    [FormerlySerializedAs("iaps")]
    public GameIAPs gameIAPs;

    public DefaultCarsType defaultCarsType;
    public TryMoreGamesLORVARELModule tryMoreGamesLORVARELModule;

    [SerializeField, NotNull] private CarBinding[] _additionalDefaultCars;
    public CarBinding[] additionalDefaultCars => _additionalDefaultCars.ensureNotNull();

    [SerializeField] private GreedyGameValues _greedyGame;
    public GreedyGameValues greedyGame => _greedyGame;

    /// <summary>
    /// Only the purchase block is validated here. Unity calls this when the script loads or when a
    /// value changes in the inspector.
    /// </summary>
    public void OnValidate() {
      gameIAPs.OnValidate();
    }

    /// <summary>
    /// Names mirror field paths, so the third car of the first group becomes
    /// "availableCarGroups[0].cars[2]". The IAPOptions flags are read when allIAPs is called, but
    /// the world and car arrays are walked only when the result is enumerated.
    /// </summary>
    public virtual IEnumerable<UnvalidatedIAP> allIAPs() =>
      gameIAPs.all
      .Concat(IAPOptions.useUnlockWorld ? worlds.Select((w, idx) => new UnvalidatedIAP($"{nameof(worlds)}[{idx}]", w.iapData)) : Enumerable.Empty<UnvalidatedIAP>())
      .Concat(IAPOptions.useUnlockCar ? availableCarGroups.SelectMany((group, id) => group.cars.Select((c, idx) => new UnvalidatedIAP($"{nameof(availableCarGroups)}[{id}].{nameof(group.cars)}[{idx}]", c.iapData))) : Enumerable.Empty<UnvalidatedIAP>());
  }
}
