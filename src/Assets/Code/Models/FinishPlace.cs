namespace Assets.Code.Models {
  /// <summary>
  /// Where the player finished a race, 1 for first.
  /// </summary>
  public struct FinishPlace {
    public readonly int place;
    public FinishPlace(int place) { this.place = place; }
  }
}
