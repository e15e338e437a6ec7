/*
 * At Start, picks one random index and applies the sprite at that index from every pack to that
 * pack's renderer, so all the renderers switch to matching variants. The index range comes from
 * the first pack only, so every other pack needs at least as many sprites. A null entry leaves its
 * renderer unchanged.
 */
using com.beltelor.CalroRa.Components.Interfaces;
using com.beltelor.CalroRa.validations;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.MiniScripts.Util {
  class RandomSpriteMultiple : MonoBehaviour, IMB_Start {

    [System.Serializable]
    public struct SpritePack {
      [NotNull, UnityEngine.SerializeField]
      public SpriteRenderer spriteRenderer;
      [NotNull, UnityEngine.SerializeField, NonEmpty]
      public Sprite[] spriteToAssign;
    }
    [NotNull, SerializeField, NonEmpty]
    private SpritePack[] spritePacks;

    public void Start() {
      int index = Random.Range(0, spritePacks[0].spriteToAssign.Length);

      foreach (var spritePack in spritePacks) {
        var sprite = spritePack.spriteToAssign[index];
        if(sprite == null) {
          continue;
        }
        spritePack.spriteRenderer.sprite = sprite;
      }
    }
  }
}
