/*
 * At Start, with probability percentage, flips the object by rotating it 180° around its local Y
 * axis (FlipX) or X axis (FlipY). ToggleX and ToggleY can also be called directly, and each call
 * reverses the previous flip.
 */
using AdvancedInspector;
using com.beltelor.CalroRa.Components.Interfaces;
using UnityEngine;

namespace Assets.Textures.Props.Prehistoric.miniScripts {
  public class ToggleAnimation : MonoBehaviour, IMB_Start {
    public enum FlipType {
      None,
      FlipX,
      FlipY
    }

    [SerializeField] private FlipType randomFlipType;

    [SerializeField, Help(HelpType.Info,
       "Percentage of random Flip\n" +
       "0 - 0%. 1 - 100%"
     )]
    private float percentage = 0.5f;

    public void ToggleX() {
      gameObject.transform.Rotate(0, 180, 0, Space.Self);
    }

    public void ToggleY() {
      gameObject.transform.Rotate(180, 0, 0, Space.Self);
    }

    public void Start() {
      // Random.value lies in 0..1, so a percentage of 0.25 flips about a quarter of instances.
      // With FlipType None, nothing happens.
      if (Random.value <= percentage) {
        if (randomFlipType == FlipType.FlipX) ToggleX();
        if (randomFlipType == FlipType.FlipY) ToggleY();
      }
    }
  }
}
