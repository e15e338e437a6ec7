/*
 * Plugs prefabs into SwapBase: entries come from the level part's prefab dictionary, and an
 * element is applied by instantiating it as a child of this object.
 */
using System.Collections.Generic;
using com.beltelor.CalroRa.Extensions;
using static Assets.Code.WorldBindingLevelPart;
using UnityEngine;

namespace Code.AssetSwappers {
  public class PrefabSwap : SwapBase<PrefabArray, GameObject> {
    protected override IDictionary<string, PrefabArray> extract(Assets.Code.WorldBindingLevelPart lp) =>
      lp.assetSwapPrefabs;
    protected override GameObject[] extract(PrefabArray arrayStruct) => arrayStruct.array;
    protected override void awake(GameObject element) {
      var gameObj = Instantiate(element);
      var transform = gameObj.transform;
      // With worldPositionStays false the copy keeps its local values instead of being shifted to
      // preserve its world placement.
      transform.SetParent(this.transform, worldPositionStays: false);
      transform.resetLocalAll();
    }

    protected override string typeName => nameof(PrefabSwap);
  }
}
