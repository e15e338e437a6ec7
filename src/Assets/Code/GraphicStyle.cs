using System;
using com.beltelor.LORVARELGame.unity_serialization;
using UnityEngine;

namespace Assets.Code {
  /// <summary>
  /// How a text or image is drawn: its colour and outline.
  /// </summary>
  [Serializable]
  public class GraphicStyle {
    public Color color = Color.white, outlineColor = Color.black;
  }

  [Serializable] public class UnityOptionGraphicStyle : UnityOption<GraphicStyle> { }
}
