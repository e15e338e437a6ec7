namespace Assets.Code.Configuration {
  /// <summary>
  /// The part of the game's remote config that only one flavor of the game has.
  /// </summary>
  public interface IGameSpecificConfig { }
}
