/// <summary>
/// The project's sorting layers, as the editor's tag manager numbers them.
/// </summary>
public enum SRSortingLayers {
  Default = 0,
  Foreground = 1
}
