using System.Collections.Generic;
using com.beltelor.CalroRa.Functional;
using UnityEngine;

namespace Code.SR.Model.UI.SpineAlpha {
  /// <summary>
  /// Copies of prototype materials, one per prototype and key, made on first request.
  /// </summary>
  public class MaterialCache<K> {
    readonly Act<Material, K> onCreate;
    readonly Dictionary<(Material, K), Material> materials = new Dictionary<(Material, K), Material>();

    /// <param name="onCreate">Sets up each new copy for its key.</param>
    public MaterialCache(Act<Material, K> onCreate) { this.onCreate = onCreate; }

    public Material add(Material prototype, K key) {
      if (!materials.TryGetValue((prototype, key), out var material)) {
        material = new Material(prototype);
        onCreate(material, key);
        materials[(prototype, key)] = material;
      }
      return material;
    }
  }
}
