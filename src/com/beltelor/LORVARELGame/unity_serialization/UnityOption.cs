using System;
using com.beltelor.CalroRa.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELGame.unity_serialization {
  /// <summary>
  /// An Option that the inspector can keep: a flag and a value.
  /// </summary>
  [Serializable]
  public class UnityOption<A> {
    [SerializeField] bool _isSome;
    [SerializeField] A _value;

    public UnityOption() { }
    public UnityOption(Option<A> value) {
      _isSome = value.isSome;
      _value = value.__unsafeGetValue;
    }

    /// <summary>
    /// Only the flag decides. A stored _value is ignored while _isSome is false, and it comes back
    /// if the flag is set again.
    /// </summary>
    public Option<A> value => _isSome ? F.some(_value) : Option<A>.None;
    public bool isSome => _isSome;
  }

  [Serializable] public class UnityOptionTransform : UnityOption<Transform> {
    public UnityOptionTransform() { }
    public UnityOptionTransform(Option<Transform> value) : base(value) { }
  }

  [Serializable] public class UnityOptionFloat : UnityOption<float> { }
  [Serializable] public class UnityOptionUIntArray : UnityOption<uint[]> { }
  [Serializable] public class UnityOptionAudioClip : UnityOption<AudioClip> { }
}
