// Stand-in for the Ferr2D terrain tools: a path of local 2D vertices, a terrain material (the
// materials it lends to the renderer) and a path terrain that Build turns into a filled mesh,
// every vertex in the terrain's vertex colour, drawn with its terrain material's fill material.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Ferr2D_Path : MonoBehaviour {
  public List<Vector2> pathVerts = new List<Vector2>();
  public bool closed;
}

public class Ferr2DT_TerrainMaterial : ScriptableObject {
  public Material fillMaterial;
}

[RequireComponent(typeof(Ferr2D_Path), typeof(MeshFilter), typeof(MeshRenderer))]
public class Ferr2DT_PathTerrain : MonoBehaviour {
  public Color vertexColor = Color.white;
  [SerializeField] Ferr2DT_TerrainMaterial terrainMaterial;

  public void ForceMaterial(Ferr2DT_TerrainMaterial material, bool forceUpdate, bool recreateColliders = true) {
    terrainMaterial = material;
    if (forceUpdate) Build(true);
    else GetComponent<MeshRenderer>().sharedMaterial = material ? material.fillMaterial : null;
  }

  /// <summary>
  /// The path's outline as a triangle fan, coloured with vertexColor.
  /// </summary>
  public void Build(bool fullBuild) {
    var verts = GetComponent<Ferr2D_Path>().pathVerts;
    var tris = new List<int>();
    for (var i = 1; i + 1 < verts.Count; i++) tris.AddRange(new[] { 0, i, i + 1 });
    GetComponent<MeshFilter>().mesh = new Mesh {
      vertices = verts.Select(v => (Vector3) v).ToArray(),
      triangles = tris.ToArray(),
      colors = verts.Select(_ => vertexColor).ToArray()
    };
    GetComponent<MeshRenderer>().sharedMaterial = terrainMaterial ? terrainMaterial.fillMaterial : null;
  }
}
