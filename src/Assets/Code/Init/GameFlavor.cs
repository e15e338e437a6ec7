namespace Assets.Code.Init {
  /// <summary>Which game the build is: its main controller, configs and screens.</summary>
  public enum GameFlavor { Advanced, NonFkrs, Fkrs }
}
