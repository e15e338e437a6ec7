using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Reactive;

namespace Assets.Code {
  /// <summary>
  /// The player's settings, kept in PlayerPrefs.
  /// </summary>
  public static partial class Settings {
    static IRxRef<bool> _soundsEnabled;

    /// <summary>
    /// Whether the game plays sounds; on until the player turns it off.
    /// </summary>
    public static IRxRef<bool> soundsEnabled =>
      _soundsEnabled ??= PrefVal.player.boolean("settings-sounds-enabled", true).toRxRef();
  }
}
