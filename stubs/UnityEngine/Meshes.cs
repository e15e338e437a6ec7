// Stand-in for Unity's meshes, materials, shaders, texture pixels and fog settings. Nothing is
// drawn: these keep the data the game sets, so it can be read back.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
  public class Shader : Object {
    static readonly Dictionary<string, Shader> byName = new Dictionary<string, Shader>();
    /// <summary>
    /// Unity returns null for an unknown name. Here every name gets a new cached shader.
    /// </summary>
    public static Shader Find(string name) {
      if (!byName.TryGetValue(name, out var s)) byName[name] = s = new Shader { name = name };
      return s;
    }
  }

  public class Material : Object {
    public Shader shader { get; set; }
    public Texture mainTexture { get; set; }
    public Material(Shader shader) { this.shader = shader; name = shader ? shader.name : ""; }
    public Material(Material source) { shader = source.shader; mainTexture = source.mainTexture; name = source.name; }
  }

  public class Mesh : Object {
    public Vector3[] vertices { get; set; } = new Vector3[0];
    public int[] triangles { get; set; } = new int[0];
    public Vector2[] uv { get; set; } = new Vector2[0];
    public Vector2[] uv2 { get; set; } = new Vector2[0];
    public Color[] colors { get; set; } = new Color[0];
    public int vertexCount => vertices.Length;
    public Bounds bounds {
      get {
        if (vertices.Length == 0) return new Bounds();
        Vector3 min = vertices.Aggregate(Vector3.Min), max = vertices.Aggregate(Vector3.Max);
        return new Bounds((min + max) / 2, max - min);
      }
    }
  }

  public class MeshFilter : Component {
    public Mesh mesh { get; set; }
  }

  public class MeshRenderer : Renderer {
    protected override Vector2 localSize {
      get {
        var mf = GetComponent<MeshFilter>();
        return mf && mf.mesh ? (Vector2) mf.mesh.bounds.size : Vector2.one;
      }
    }
  }

  public partial class Renderer {
    Material sharedField;
    bool instanced;
    public Material sharedMaterial { get => sharedField; set { sharedField = value; instanced = false; } }
    /// <summary>
    /// This renderer's own copy of the material, made on first use.
    /// </summary>
    public Material material {
      get {
        if (!instanced && sharedField) sharedField = new Material(sharedField);
        instanced = true;
        return sharedField;
      }
      set { sharedField = value; instanced = true; }
    }
  }

  public partial class Texture2D {
    Color32[] pixels;
    public Color32[] GetPixels32() => (Color32[]) (pixels ??= new Color32[width * height]).Clone();
    public void SetPixels32(Color32[] colors) => pixels = (Color32[]) colors.Clone();
    public Color GetPixel(int x, int y) => pixels == null ? Color.clear : (Color) pixels[x + y * width];
    public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
  }

  public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }

  public static class RenderSettings {
    public static Color fogColor { get; set; } = Color.gray;
    public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
    public static float fogDensity { get; set; } = 0.01f;
    public static float fogStartDistance { get; set; }
    public static float fogEndDistance { get; set; } = 300;
  }
}
