using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.CalroRa.Functional;
using UnityEngine;
using UnityEngine.UI;

namespace com.beltelor.CalroRa.Extensions {
  public static class ObjectExts {
    /// <summary>
    /// A copy of the object (with its hierarchy), as Instantiate makes it.
    /// </summary>
    public static A clone<A>(this A a) where A : Object => Object.Instantiate(a);

    public static ImmutableArray<A> filter<A>(this ImmutableArray<A> a, Fn<A, bool> predicate) =>
      a.Where(x => predicate(x)).ToImmutableArray();

    /// <summary>
    /// Shows the whole texture in place of the image's sprite.
    /// </summary>
    public static void replaceSpriteTexture(this Image image, Texture2D texture) =>
      image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
  }
}
