using UnityEngine;

/// <summary>
/// A sprite drawn as a quad mesh whose top edge sways in the wind, swaySize units either way,
/// swaySpeed swings a second.
/// </summary>
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class WindySprite : MonoBehaviour {
  public Sprite sprite;
  public float swaySize = 0.1f;
  public float swaySpeed = 1;
  Sprite builtFor;
  Vector3[] rest;

  /// <summary>
  /// Rebuilds the mesh for the sprite; without force, only when the sprite has changed.
  /// </summary>
  public void regenerate(bool force) {
    if (!force && builtFor == sprite && rest != null) return;
    builtFor = sprite;
    var size = sprite ? (Vector2) sprite.bounds.size : Vector2.zero;
    float w = size.x / 2, h = size.y / 2;
    rest = new[] { new Vector3(-w, -h), new Vector3(-w, h), new Vector3(w, h), new Vector3(w, -h) };
    GetComponent<MeshFilter>().mesh = new Mesh {
      vertices = (Vector3[]) rest.Clone(),
      uv = new[] { Vector2.zero, Vector2.up, Vector2.one, Vector2.right },
      triangles = new[] { 0, 1, 2, 2, 3, 0 }
    };
  }

  void Update() {
    if (rest == null) regenerate(true);
    var sway = swaySize * Mathf.Sin(Time.time * swaySpeed * 2 * Mathf.PI);
    var verts = (Vector3[]) rest.Clone();
    verts[1].x += sway;
    verts[2].x += sway;
    GetComponent<MeshFilter>().mesh.vertices = verts;
  }
}
