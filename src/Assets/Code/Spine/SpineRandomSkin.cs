/*
 * Gives this skeleton a randomly chosen skin at start, on a fresh Skeleton built from the same
 * data.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Assets.Code.Spine
{
  [RequireComponent(typeof(SkeletonAnimation))]
  public class SpineRandomSkin : MonoBehaviour
  {
    internal void Start()
    {
      var anim = GetComponent<SkeletonAnimation>();
      var skins = anim.skeleton.data.skins;
      // The int overload excludes the upper bound, so with 4 skins the index is 1, 2 or 3, and the
      // skin at index 0 is never picked.
      var randomIndex = Random.Range(1, skins.Count);
      var skeletonData = anim.skeleton.data;
      anim.skeleton = new Skeleton(skeletonData);
      anim.skeleton.SetSkin(skins.Items[randomIndex]);
    }
  }
}
