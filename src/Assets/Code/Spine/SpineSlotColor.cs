/*
 * Tints a single named slot once at start and rebuilds the mesh at once, so the color shows
 * immediately.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Assets.Code.Spine
{
  [RequireComponent(typeof(SkeletonRenderer))]
  public class SpineSlotColor : MonoBehaviour
  {
    [SpineSlot] public string targetSlot;
    public Color color = Color.white;

    internal void Start()
    {
      var skeletonRenderer = GetComponent<SkeletonRenderer>();

      skeletonRenderer.skeleton.FindSlot(targetSlot).SetColor(color);

      skeletonRenderer.LateUpdate();
    }
  }
}
