/*
 * Lets one body part of a biker swap its sprite to a set sprite and back again. On Start it looks
 * up SwapBikerSprites in a parent, takes the SpriteRenderer that matches the chosen part, and
 * remembers the sprite that renderer shows at that moment. SwapToNewSprite and SwapBack only
 * assign to that renderer, so both must be called after Start has run.
 */
using Assets.MiniScripts.MadMax;
using com.beltelor.CalroRa.Components.Interfaces;
using UnityEngine;

namespace Assets.MiniScripts.BikerSpriteChange
{
    internal class BikerSpriteSwapAnimation : MonoBehaviour, IMB_Start
    {
        public enum SpriteType { Head, Torso, UpperArm, UpperLeg, LowerArm, LowerLeg }

        [SerializeField] private SpriteType spriteType;
        /// <summary>
        /// Sprite that SwapToNewSprite puts on the part.
        /// </summary>
        [SerializeField] private Sprite spriteToChange;

        SpriteRenderer sr;
        /// <summary>
        /// Sprite the renderer showed at Start; SwapBack restores this, not whatever was shown just
        /// before the latest swap.
        /// </summary>
        Sprite oldSprite;

        public void Start()
        {
            switch (spriteType)
            {
                case SpriteType.Head:
                    SetRenderer(GetComponentInParent<SwapBikerSprites>().headSprite);
                    break;
                case SpriteType.Torso:
                    SetRenderer(GetComponentInParent<SwapBikerSprites>().bodySprite);
                    break;
                case SpriteType.UpperLeg:
                    SetRenderer(GetComponentInParent<SwapBikerSprites>().upperLegSprite);
                    break;
                case SpriteType.UpperArm:
                    SetRenderer(GetComponentInParent<SwapBikerSprites>().upperArmSprite);
                    break;
                case SpriteType.LowerArm:
                    SetRenderer(GetComponentInParent<SwapBikerSprites>().lowerArmSprite);
                    break;
                case SpriteType.LowerLeg:
                    SetRenderer(GetComponentInParent<SwapBikerSprites>().lowerLegSprite);
                    break;
            }
        }

        void SetRenderer(SpriteRenderer spriteRenderer)
        {
            sr = spriteRenderer;
            oldSprite = sr.sprite;
        }

        public void SwapToNewSprite()
        {
            sr.sprite = spriteToChange;
        }

        public void SwapBack()
        {
            sr.sprite = oldSprite;
        }
    }
}
