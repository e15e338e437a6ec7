/// <summary>The project's physics layers, as the editor's tag manager numbers them.</summary>
public enum SRLayers {
  Default = 0,
  Body = 8,
  Wheel = 9,
  Terrain = 10,
  Enemy = 11
}
