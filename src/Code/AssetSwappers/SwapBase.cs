using System.Collections.Generic;
using Assets.Code;
using Assets.Code.Screens.PlayScreen;
using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.Logger;
using UnityEngine;

namespace Code.AssetSwappers {
  /// <summary>
  /// When the level starts, takes one of the assets that the level's part lists under this
  /// object's key and hands it to awake.
  /// </summary>
  public abstract class SwapBase<ArrayStruct, Element> : MonoBehaviour {
    [SerializeField] string key = "";

    protected abstract IDictionary<string, ArrayStruct> extract(WorldBindingLevelPart lp);
    protected abstract Element[] extract(ArrayStruct arrayStruct);
    protected abstract void awake(Element element);
    protected abstract string typeName { get; }

    void Awake() => PlayScreen.onPlayScreenInitialized(level => {
      foreach (var lp in level.levelPart) swap(lp);
    });

    void swap(WorldBindingLevelPart lp) {
      if (!this) return;
      if (!extract(lp).TryGetValue(key, out var array)) {
        Log.warn($"{typeName} on {name}: level part {lp.name} has no assets for '{key}'");
        return;
      }
      foreach (var element in extract(array).random()) awake(element);
    }
  }
}
