using UnityEngine;

namespace com.beltelor.LORVARELGame {
  public static partial class LORVARELGameAnalytics {
    /// <summary>
    /// This install's segment: a number in [0, int.MaxValue) drawn at random the first time it
    /// is read and kept in the player prefs from then on.
    /// </summary>
    public static readonly Segment segment = new Segment();

    public sealed class Segment {
      const string KEY = "lorvarel-game-segment";

      public int value {
        get {
          if (!PlayerPrefs.HasKey(KEY)) PlayerPrefs.SetInt(KEY, new System.Random().Next(int.MaxValue));
          return PlayerPrefs.GetInt(KEY);
        }
      }
    }
  }
}
