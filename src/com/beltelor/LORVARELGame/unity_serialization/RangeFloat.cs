using System;

namespace com.beltelor.LORVARELGame.unity_serialization {
  /// <summary>
  /// A range of floats the inspector can set.
  /// </summary>
  [Serializable]
  public struct RangeFloat {
    public float min, max;
    public RangeFloat(float min, float max) { this.min = min; this.max = max; }
  }
}
