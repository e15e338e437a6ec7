using System;

namespace Assets.Code.Models {
  /// <summary>
  /// A kind of car sprites a world shows; the world keeps at least one.
  /// </summary>
  [Serializable]
  public class WorldCarType { }
}
