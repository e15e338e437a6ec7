using System;

namespace Assets.Code.Ads.GreedyGame {
  /// <summary>
  /// The game's GreedyGame ad settings.
  /// </summary>
  [Serializable]
  public class GreedyGameValues { }
}
