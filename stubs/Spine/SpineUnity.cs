// Stand-in for Spine's Unity runtime: the data and atlas assets (holding data the host built), the
// SkeletonRenderer that builds its skeleton from the data asset (again whenever the asset is
// changed) and in LateUpdate rebuilds its mesh, a quad per slot with an attachment coloured by the
// slot, and the SkeletonAnimation that in Update advances its AnimationState, applies it and
// raises UpdateLocal. Also the inspector attributes and the slot colour helper.
using System;
using UnityEngine;

namespace Spine.Unity {
  public class SpineAnimation : PropertyAttribute { public SpineAnimation(string startsWith = "") { } }
  public class SpineSlot : PropertyAttribute { public SpineSlot(string startsWith = "") { } }
  public class SpineAtlasRegion : PropertyAttribute { public SpineAtlasRegion(string atlasAssetField = "") { } }

  public static class SkeletonExtensions {
    public static void SetColor(this Slot slot, Color color) {
      slot.R = color.r; slot.G = color.g; slot.B = color.b; slot.A = color.a;
    }
  }

  public class SkeletonDataAsset : ScriptableObject {
    /// <summary>
    /// The skeleton data the asset holds.
    /// </summary>
    [NonSerialized] public SkeletonData skeletonData;
    AnimationStateData stateData;
    public SkeletonData GetSkeletonData(bool quiet) => skeletonData;
    public AnimationStateData GetAnimationStateData() {
      if (stateData == null || stateData.SkeletonData != skeletonData) stateData = new AnimationStateData(skeletonData);
      return stateData;
    }
  }

  public class AtlasAsset : ScriptableObject {
    /// <summary>
    /// The atlas the asset holds; its pages' renderer objects are materials.
    /// </summary>
    [NonSerialized] public Atlas atlas;
    public Atlas GetAtlas() => atlas;

    /// <summary>
    /// A quad of the region's size times scale, centred, with the region's uvs.
    /// </summary>
    public Mesh GenerateMesh(string name, Mesh mesh, out Material material, float scale = 0.01f) {
      var region = atlas.FindRegion(name);
      float w = region.width * scale / 2, h = region.height * scale / 2;
      mesh = mesh ?? new Mesh();
      mesh.vertices = new[] { new Vector3(-w, -h), new Vector3(-w, h), new Vector3(w, h), new Vector3(w, -h) };
      mesh.uv = new[] { new Vector2(region.u, region.v), new Vector2(region.u, region.v2), new Vector2(region.u2, region.v2), new Vector2(region.u2, region.v) };
      mesh.triangles = new[] { 0, 1, 2, 2, 3, 0 };
      material = region.page.rendererObject as Material;
      return mesh;
    }
  }

  public delegate void UpdateBonesDelegate(ISkeletonAnimation animated);

  public interface ISkeletonAnimation {
    event UpdateBonesDelegate UpdateLocal;
    Skeleton Skeleton { get; }
  }

  [RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
  public class SkeletonRenderer : MonoBehaviour {
    public SkeletonDataAsset skeletonDataAsset;
    [NonSerialized] public Skeleton skeleton;
    SkeletonDataAsset builtFrom;

    public Skeleton Skeleton { get { Initialize(false); return skeleton; } }

    /// <summary>
    /// Builds the skeleton from the data asset, unless it is built from this asset already.
    /// </summary>
    public void Initialize(bool overwrite) {
      if (!overwrite && skeleton != null && builtFrom == skeletonDataAsset) return;
      builtFrom = skeletonDataAsset;
      skeleton = null;
      if (!skeletonDataAsset || skeletonDataAsset.GetSkeletonData(false) == null) return;
      skeleton = new Skeleton(skeletonDataAsset.GetSkeletonData(false));
      initialized();
    }
    protected virtual void initialized() { }

    public virtual void Awake() => Initialize(false);
    public virtual void Start() => Initialize(false);

    /// <summary>
    /// Rebuilds the mesh from the slots: vertex colours are the skeleton's colour times the
    /// slot's, uv2 holds the slot's u2 and v2; the material is the first attachment's page's.
    /// </summary>
    public virtual void LateUpdate() {
      Initialize(false);
      if (skeleton == null) return;
      var mesh = new Mesh();
      var verts = new System.Collections.Generic.List<Vector3>();
      var colors = new System.Collections.Generic.List<Color>();
      var uv2 = new System.Collections.Generic.List<Vector2>();
      Material material = null;
      foreach (var slot in skeleton.slots) {
        var (rendererObject, w, h) = slot.Attachment switch {
          RegionAttachment r => (r.RendererObject, r.width / 200, r.height / 200),
          MeshAttachment m => (m.RendererObject, 0.5f, 0.5f),
          _ => (null, 0f, 0f)
        };
        if (w == 0) continue;
        if (material == null) material = (rendererObject as AtlasRegion)?.page.rendererObject as Material;
        verts.AddRange(new[] { new Vector3(-w, -h), new Vector3(-w, h), new Vector3(w, h), new Vector3(w, -h) });
        var c = new Color(skeleton.R * slot.R, skeleton.G * slot.G, skeleton.B * slot.B, skeleton.A * slot.A);
        for (var i = 0; i < 4; i++) { colors.Add(c); uv2.Add(new Vector2(slot.u2, slot.v2)); }
      }
      mesh.vertices = verts.ToArray(); mesh.colors = colors.ToArray(); mesh.uv2 = uv2.ToArray();
      GetComponent<MeshFilter>().mesh = mesh;
      GetComponent<MeshRenderer>().sharedMaterial = material;
    }
  }

  public class SkeletonAnimation : SkeletonRenderer, ISkeletonAnimation {
    [NonSerialized] public AnimationState state;
    public float timeScale = 1;
    public bool loop;
    [SpineAnimation] public string AnimationName;
    public event UpdateBonesDelegate UpdateLocal;

    protected override void initialized() {
      state = new AnimationState(skeletonDataAsset.GetAnimationStateData());
      if (!string.IsNullOrEmpty(AnimationName)) state.SetAnimation(0, AnimationName, loop);
    }

    public virtual void Update() {
      Initialize(false);
      if (skeleton == null) return;
      state.Update(Time.deltaTime * timeScale, Time.unscaledDeltaTime);
      state.Apply(skeleton);
      UpdateLocal?.Invoke(this);
    }
  }
}
