using System;
using AdvancedInspector;
using com.beltelor.CalroRa.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELGame.unity_serialization {
  /// <summary>
  /// An Either that the inspector can keep: which side, and the value of each.
  /// </summary>
  [Serializable]
  public abstract class UnityEither<A, B> {
    [SerializeField] bool _isA;
    [SerializeField] A _a;
    [SerializeField] B _b;

    /// <summary>
    /// The inspector's label for the A side.
    /// </summary>
    protected abstract Description isADescription { get; }

    public Either<A, B> value => _isA ? Either<A, B>.Left(_a) : Either<A, B>.Right(_b);
  }
}
