namespace Assets.Code.Screens {
  /// <summary>
  /// A screen of the game that the player can be on.
  /// </summary>
  public interface IUsableScreen { }
}
