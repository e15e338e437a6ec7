namespace Assets.Code.Init {
  /// <summary>
  /// The loader's stages after the main scene loads, in the order they run; each is one step of the bar.
  /// </summary>
  public enum InitStageName {
    StartFetchConfigs, MiscInit, WaitingForConfigs, ParsingGameConfig, InitLORVARELGame, ModelsInit, LORVARELAdsInit, GC
  }
}
