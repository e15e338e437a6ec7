/*
 * Holds inspector-assigned UI references for a level finish placement panel (place text, trophy
 * image, background and two DOTween animations) along with per-place trophy data. Trophies stores
 * one TrophyData each for first, second and third place. trophyByPlace turns a FinishPlace into an
 * optional entry, and denominator reads the first-place multiplier. FormerlySerializedAs lets data
 * saved under the old field names load into the underscored fields.
 */
using System;
using Assets.Code.Models;
using com.beltelor.CalroRa.Functional;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Assets.Code.Screens.LevelFinish {
  public class WinningBoxRc : MonoBehaviour {
    [NotNull] public DOTweenAnimation placeTextAnimation;
    [NotNull] public DOTweenAnimation trophyAnimation;
    [NotNull] public Text placeText;
    [NotNull] public Image placeTrophy;
    [NotNull] public Image background;

    [SerializeField, FormerlySerializedAs("trophies")] Trophies _trophies;
    public Trophies trophies => _trophies;
    /// <summary>
    /// Comes from the first-place multiplier, so editing that inspector value also changes this
    /// result.
    /// </summary>
    public int denominator => trophies.first.multiplier;

    [Serializable]
    public struct Trophies {
      [SerializeField, FormerlySerializedAs("first")] TrophyData _first;
      [SerializeField, FormerlySerializedAs("second")] TrophyData _second;
      [SerializeField, FormerlySerializedAs("third")] TrophyData _third;

      public TrophyData first => _first;
      public TrophyData second => _second;
      public TrophyData third => _third;

      /// <summary>
      /// Place 1 gives first, 2 gives second and 3 gives third; 0, 4 or any other number gives
      /// none, so callers must handle the empty case.
      /// </summary>
      public Option<TrophyData> trophyByPlace(FinishPlace place) {
        switch (place.place) {
          case 1: return F.some(_first);
          case 2: return F.some(_second);
          case 3: return F.some(_third);
          default: return F.none<TrophyData>();
        }
      }
    }

    [Serializable]
    public struct TrophyData {
      [SerializeField, NotNull, FormerlySerializedAs("trophySprite")] Sprite _trophySprite;
      [SerializeField, NotNull, FormerlySerializedAs("multiplierSprite")] Sprite _multiplierSprite;
      /// <summary>
      /// A plain serialized int with no range check in this struct.
      /// </summary>
      [SerializeField, FormerlySerializedAs("multiplier")] int _multiplier;
      public Sprite trophySprite => _trophySprite;
      public Sprite multiplierSprite => _multiplierSprite;
      public int multiplier => _multiplier;
    }
  }
}
