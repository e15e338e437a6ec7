using UnityEngine;

namespace com.beltelor.CalroRa.Data {
  /// <summary>
  /// A point on the screen, in pixels from the bottom left.
  /// </summary>
  public struct ScreenPosition {
    public readonly Vector2 value;
    public ScreenPosition(Vector2 value) { this.value = value; }
    public override string ToString() => $"ScreenPosition({value.x}, {value.y})";
  }
}
