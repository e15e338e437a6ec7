using com.beltelor.CalroRa.Functional;
using UnityEngine;

namespace Assets.Code.Utils {
  /// <summary>
  /// The game's one player of sounds, over the main scene's audio source.
  /// </summary>
  public class AudioPlayer {
    public static Option<AudioPlayer> instance { get; private set; } = Option<AudioPlayer>.None;

    public static void init(AudioPlayer player) => instance = F.some(player);

    public readonly AudioSource source;

    public AudioPlayer(AudioSource source) { this.source = source; }
  }
}
