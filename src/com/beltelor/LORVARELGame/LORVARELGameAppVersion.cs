using com.beltelor.CalroRa.Data;
using UnityEngine;

namespace com.beltelor.LORVARELGame {
  /// <summary>
  /// The one member of LORVARELGame (LORVARELGame.cs) that the config fetcher reads, until that
  /// file comes into the build and this one goes: the app's version, "editor" in the editor.
  /// </summary>
  public class LORVARELGame {
    public static readonly string appVersion = Application.isEditor ? "editor" : Application.version;

    // The ad networks' two switches, as LORVARELGame.cs holds them.
    public static readonly PrefVal<bool> adNetworkLogging =
      PrefVal.player.boolean("LORVARELGame_adNetworkLogging", false, true);
    public static readonly PrefVal<bool> adNetworkTestMode =
      PrefVal.player.boolean("LORVARELGame_adNetworkTestMode",false,true);
  }
}
