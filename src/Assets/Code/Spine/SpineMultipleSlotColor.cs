/*
 * Tints each named slot of the skeleton once at start.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Assets.Code.Spine
{
  [RequireComponent(typeof(SkeletonRenderer))]
  public class SpineMultipleSlotColor : MonoBehaviour
  {
    [SpineSlot] public string[] targetSlot;
    public Color color = Color.white;

    internal void Start()
    {
      var skeletonRenderer = GetComponent<SkeletonRenderer>();

      foreach (var target in targetSlot) {
        skeletonRenderer.skeleton.FindSlot(target).SetColor(color);
      }

      // Rebuilds the renderer's mesh right away, so the new colors show without waiting for its
      // own update.
      skeletonRenderer.LateUpdate();
    }
  }
}
