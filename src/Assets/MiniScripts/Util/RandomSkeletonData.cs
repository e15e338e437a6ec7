/*
 * In Awake, assigns the sibling Spine SkeletonAnimation a skeleton data asset picked at random
 * from dataAsset. The integer Random.Range excludes its upper bound, so the index is always valid.
 */
using com.beltelor.CalroRa.Components.Interfaces;
using com.beltelor.CalroRa.validations;
using Spine.Unity;
using UnityEngine;

namespace Assets.MiniScripts.Util {
  [RequireComponent(typeof(SkeletonAnimation))]
  class RandomSkeletonData : MonoBehaviour, IMB_Awake {
    [SerializeField, NonEmpty] private SkeletonDataAsset[] dataAsset;
    public void Awake() {
      var skeleton = gameObject.GetComponent<SkeletonAnimation>();
      var index = Random.Range(0, dataAsset.Length);
      skeleton.skeletonDataAsset = dataAsset[index];
    }
  }
}
