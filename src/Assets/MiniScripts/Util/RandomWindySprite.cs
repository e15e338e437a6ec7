/*
 * In Awake, gives the sibling WindySprite a random sprite from the list and then regenerates it.
 */
using com.beltelor.CalroRa.Components.Interfaces;
using UnityEngine;

namespace Assets.MiniScripts.Util {
  [RequireComponent(typeof(WindySprite))]
  class RandomWindySprite : MonoBehaviour, IMB_Awake {
    [SerializeField] private Sprite[] sprites;

    public void Awake() {
      var windySprite = gameObject.GetComponent<WindySprite>();
      windySprite.sprite = sprites[Random.Range(0, sprites.Length)];
      windySprite.regenerate(false);
    }
  }
}
