using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Init {
  /// <summary>
  /// How the loader scene looks for this game: the loading bar's fill.
  /// </summary>
  public class LoaderStyle : MonoBehaviour {
    public BarStyle loadingBarStyle = new BarStyle();

    [Serializable]
    public class BarStyle {
      [SerializeField] Color color = Color.white;
      /// <summary>
      /// When unset, the image keeps its own sprite.
      /// </summary>
      [SerializeField] Sprite sprite;

      public void applyStyle(Image image) {
        image.color = color;
        if (sprite) image.sprite = sprite;
      }
    }
  }
}
