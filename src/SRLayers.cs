/// <summary>
/// The project's physics layers, as the editor's tag manager numbers them.
/// </summary>
public enum SRLayers {
  Default = 0,
  Body = 8,
  Wheel = 9,
  Terrain = 10,
  Enemy = 11,
  Enemy_Wheel = 12
}

public static class SRLayersExts {
  extension(SRLayers layer) {
    /// <summary>
    /// The layer mask with only this layer.
    /// </summary>
    public int mask => 1 << (int) layer;
  }
}
