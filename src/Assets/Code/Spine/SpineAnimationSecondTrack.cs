/*
 * Plays a second, looping animation on a SkeletonAnimation's skeleton with its own AnimationState
 * and speed. It steps and applies that state from the animation's UpdateLocal callback, so its
 * poses are written onto the same skeleton.
 */
using UnityEngine;
using Spine;
using Spine.Unity;
using AnimationState = Spine.AnimationState;

namespace Assets.Code.Spine
{
  public class SpineAnimationSecondTrack : MonoBehaviour
  {
    public SkeletonAnimation animation;
    [SpineAnimation]public string animationName;

    public float timeScale = 1;

    AnimationState state;

    internal void Start()
    {
      state = new AnimationState(animation.skeletonDataAsset.GetAnimationStateData());
      state.SetAnimation(0, animationName, loop: true);
      animation.UpdateLocal += this.update;
    }

    /// <summary>
    /// Unsubscribes so the SkeletonAnimation stops calling into this destroyed component.
    /// </summary>
    internal void OnDestroy() => animation.UpdateLocal -= this.update;

    void update(ISkeletonAnimation renderer)
    {
      // timeScale scales only this state: a value of 2 runs the animation at twice normal speed.
      var delta = timeScale * Time.deltaTime;
      state.Update(delta, Time.deltaTime);
      state.Apply(animation.Skeleton);
    }
  }
}
