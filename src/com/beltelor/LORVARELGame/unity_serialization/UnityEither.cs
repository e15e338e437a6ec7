using System;
using AdvancedInspector;

namespace com.beltelor.LORVARELGame.unity_serialization {
  /// <summary>
  /// An Either that the inspector can keep: which side, and the value of each.
  /// </summary>
  [Serializable]
  public abstract class UnityEither<A, B> {
    /// <summary>
    /// The inspector's label for the A side.
    /// </summary>
    protected abstract Description isADescription { get; }
  }
}
