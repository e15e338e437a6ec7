using System;
using com.beltelor.CalroRa.Functional;
using com.beltelor.LORVARELGame.unity_serialization;

namespace com.beltelor.CalroRa.unity_serialization {
  [Serializable] public class UnityOptionInt : UnityOption<int> {
    public UnityOptionInt() { }
    public UnityOptionInt(Option<int> value) : base(value) { }
  }
}
