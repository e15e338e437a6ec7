/*
 * Packs two colors into per-vertex data. Every vertex gets color1's RGB with color2's red as
 * alpha, and color2's green and blue in uv2; both alphas are dropped. Example: color1 (1,0,0) and
 * color2 (0.2,0.4,0.6) give color (1,0,0,0.2) and uv2 (0.4,0.6).
 */
using UnityEngine;

namespace Assets.Code.Spine
{
  class SpineHelpers
  {
    public static void setMesh2Colors(Mesh mesh, Color color1, Color color2)
    {
      var color = new Color(color1.r, color1.g, color1.b, color2.r);
      var uv2 = new Vector2(color2.g, color2.b);

      var count = mesh.vertexCount;
      var colorsAllVertices = new Color[count];
      var uv2AllVertices = new Vector2[count];

      for (var i = 0; i < count; i++)
      {
        colorsAllVertices[i] = color;
        uv2AllVertices[i] = uv2;
      }

      mesh.colors = colorsAllVertices;
      mesh.uv2 = uv2AllVertices;
    }
  }
}
