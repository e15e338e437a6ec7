/*
 * Shows one atlas region as a mesh and makes that region fully opaque in a copy of the atlas
 * texture, leaving the original shared texture untouched.
 */
using Spine.Unity;
using UnityEngine;

namespace Assets.Code.Spine
{
  public class SpineAtlasTest : MonoBehaviour
  {
    [SerializeField]
    AtlasAsset atlasAsset;

    [SerializeField, SpineAtlasRegion] string atlasRegion;

    MeshFilter mf;
    MeshRenderer mr;

    internal void Awake()
    {
      mf = gameObject.AddComponent<MeshFilter>();
      mr = gameObject.AddComponent<MeshRenderer>();
      var region = atlasAsset.GetAtlas().FindRegion(atlasRegion);
      Material material;
      mf.mesh = atlasAsset.GenerateMesh(atlasRegion, null, out material, 0.01f);
      mr.material = material;

      var texture = Instantiate((Texture2D)material.mainTexture);
      var pixels = texture.GetPixels32();
      // Region UVs are fractions: on a 1024 px wide texture, u 0.25 starts at column 256.
      var startX = (int)(region.u * texture.width);
      // X bounds scale by the texture width, Y bounds by its height.
      var startY = (int)(region.v * texture.height);
      var endX = (int)(region.u2 * texture.width);
      var endY = (int)(region.v2 * texture.height);
      for (var x = startX; x < endX; x++)
      {
        // The region's rows, from v up to v2.
        for(var y = startY; y < endY; y++)
        {
          // GetPixels32 returns rows one after another, so a pixel's index is its column plus its
          // row times the width.
          var i = x + y * texture.width;
          var color = pixels[i];
          color.a = 255;
          pixels[i] = color;
        }
      }
      texture.SetPixels32(pixels);
      // Uploads the edited pixels and rebuilds mipmaps.
      texture.Apply(true);
      material.mainTexture = texture;
    }
  }
}
