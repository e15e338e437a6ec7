/*
 * Pauses a SkeletonAnimation while its object is not rendered. OnWillRenderObject re-enables it
 * and marks the frame; LateUpdate disables it when no render callback came since the previous
 * LateUpdate, then clears the mark. The animation therefore stops about one frame after leaving
 * every camera's view.
 */
using Spine.Unity;
using UnityEngine;

namespace Assets.Code.Spine
{
  [RequireComponent(typeof(SkeletonAnimation))]
  public class SpineAnimateOnlyVisible : MonoBehaviour
  {
    SkeletonAnimation skeletonAnimation;
    bool render = true;

    internal void Start()
    {
      skeletonAnimation = GetComponent<SkeletonAnimation>();
    }

    internal void LateUpdate()
    {
      if (!render) {
        skeletonAnimation.enabled = false;
      }
      render = false;
    }

    internal void OnWillRenderObject()
    {
      skeletonAnimation.enabled = true;
      render = true;
    }
  }
}
