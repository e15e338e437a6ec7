using System.Linq;
using com.beltelor.CalroRa.Components.DebugConsole;
using UnityEngine;
using UnityEngine.UI;

namespace Code.Utils {
  /// <summary>
  /// The sizes of the textures the shown sprites use, for the developer console.
  /// </summary>
  public static class TextureSize {
    public static void registerTextureConsole() {
      DConsole.instance.onShow += dc => dc.registrarFor("Textures").register("Sprite textures", describe);
    }

    /// <summary>
    /// Each distinct texture with its size, and their total in bytes at 4 bytes a pixel.
    /// </summary>
    static string describe() {
      var textures = Object.FindObjectsOfType<SpriteRenderer>().Select(r => r.sprite)
        .Concat(Object.FindObjectsOfType<Image>().Select(i => i.sprite))
        .Where(s => s && s.texture).Select(s => s.texture).Distinct().ToArray();
      var bytes = textures.Sum(t => 4L * t.width * t.height);
      return string.Join("\n", textures.Select(t => $"{t.name}: {t.width}x{t.height}"))
        + $"\n{textures.Length} textures, {bytes} bytes";
    }
  }
}
