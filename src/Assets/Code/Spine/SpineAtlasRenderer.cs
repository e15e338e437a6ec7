/*
 * Draws one atlas region as a standalone mesh with two packed tint colors. Awake adds the mesh
 * components and builds once; each setter stores its value and rebuilds the mesh and material
 * through refresh, so the setters need Awake to have run. With a material prototype set, the atlas
 * material is swapped for one derived from the prototype that carries the atlas texture.
 */
using Spine.Unity;
using UnityEngine;

namespace Assets.Code.Spine
{
  public class SpineAtlasRenderer : MonoBehaviour
  {
    [SerializeField] AtlasAsset atlasAsset;
    [SerializeField, SpineAtlasRegion] string atlasRegion;
    [SerializeField] Color color1;
    [SerializeField] Color color2;

    MeshFilter mf;
    MeshRenderer mr;

    Material materialPrototype;

    public void setMaterialPrototype(Material materialPrototype)
    {
      this.materialPrototype = materialPrototype;
      refresh();
    }

    internal void Awake()
    {
      mf = gameObject.AddComponent<MeshFilter>();
      mr = gameObject.AddComponent<MeshRenderer>();
      refresh();
    }

    void refresh() {
      Material material;
      mf.mesh = atlasAsset.GenerateMesh(atlasRegion, null, out material, 0.01f);
      SpineHelpers.setMesh2Colors(mf.mesh, color1, color2);
      // Without a prototype, the material from GenerateMesh is used as is.
      if (material != null && materialPrototype != null)
      {
        material = SpineAttachmentMaterial.convertMaterial(material, materialPrototype);
      }
      mr.material = material;
    }

    public void set2Colors(Color color1, Color color2) {
      this.color1 = color1;
      this.color2 = color2;
      refresh();
    }

    public void setAtlasRegion(string atlasRegion) {
      this.atlasRegion = atlasRegion;
      refresh();
    }
  }
}
