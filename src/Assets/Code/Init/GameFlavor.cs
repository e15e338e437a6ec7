namespace Assets.Code.Init {
  /// <summary>
  /// The game a build makes: the advanced moto game, the game without FKRs (Pony), the FKRs game.
  /// </summary>
  public enum GameFlavor { Advanced, NonFkrs, Fkrs }
}
