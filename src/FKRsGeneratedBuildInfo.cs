using System;
using Assets.Code.Init;

/// <summary>
/// The game's own build facts, which the project's build scripts would generate. The flavor comes
/// from the GAME_FLAVOR environment variable (Advanced, NonFkrs, Fkrs); Fkrs when unset.
/// </summary>
public static class FKRsGeneratedBuildInfo {
  public static GameFlavor flavor {
    get {
      var s = Environment.GetEnvironmentVariable("GAME_FLAVOR");
      return string.IsNullOrEmpty(s) ? GameFlavor.Fkrs : Enum.Parse<GameFlavor>(s, ignoreCase: true);
    }
  }
}
