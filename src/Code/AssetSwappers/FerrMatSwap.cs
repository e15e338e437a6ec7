/*
 * Plugs Ferr2D terrain materials into SwapBase: it reads the level part's material-array
 * dictionary, unwraps each entry to its array, and applies an element by forcing it onto the
 * required path terrain on this object.
 */
using System.Collections.Generic;
using com.beltelor.CalroRa.Extensions;
using static Assets.Code.WorldBindingLevelPart;

namespace Code.AssetSwappers {
  [UnityEngine.RequireComponent(typeof(Ferr2DT_PathTerrain))]
  public class FerrMatSwap : SwapBase<Ferr2DMatArray, Ferr2DT_TerrainMaterial> {
    protected override IDictionary<string, Ferr2DMatArray> extract(Assets.Code.WorldBindingLevelPart lp) =>
      lp.assetSwapFerrMat;
    protected override Ferr2DT_TerrainMaterial[] extract(Ferr2DMatArray arrayStruct) => arrayStruct.array;
    protected override void awake(Ferr2DT_TerrainMaterial element) =>
      GetComponent<Ferr2DT_PathTerrain>().ForceMaterial(element, false, false);

    protected override string typeName => nameof(FerrMatSwap);
  }
}
