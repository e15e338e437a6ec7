using UnityEngine;

namespace com.beltelor.CalroRa.Extensions {
  public static partial class ColorExts {
    /// <summary>
    /// A new color; the original keeps its alpha.
    /// </summary>
    public static Color withAlpha(this Color c, float alpha) => new Color(c.r, c.g, c.b, alpha);
  }
}
