using com.beltelor.CalroRa.Reactive;
using UnityEngine;

namespace Assets.Code {
  /// <summary>The player's settings, kept in PlayerPrefs.</summary>
  public static partial class Settings {
    const string SOUNDS_ENABLED = "settings-sounds-enabled";
    static IRxRef<bool> _soundsEnabled;

    /// <summary>Whether the game plays sounds; on until the player turns it off.</summary>
    public static IRxRef<bool> soundsEnabled {
      get {
        if (_soundsEnabled == null) {
          _soundsEnabled = RxRef.a(PlayerPrefs.GetInt(SOUNDS_ENABLED, 1) != 0);
          _soundsEnabled.subscribe(on => PlayerPrefs.SetInt(SOUNDS_ENABLED, on ? 1 : 0));
        }
        return _soundsEnabled;
      }
    }
  }
}
