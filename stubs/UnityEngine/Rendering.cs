// Stand-in for Unity's rendering, which is not rebuilt: renderers have bounds, and after
// LateUpdate every enabled camera tells each renderer in its view OnWillRenderObject (with
// Camera.current set), then renderers that came into or left every view get OnBecameVisible or
// OnBecameInvisible. Art is blank: sprites and textures keep a size and no pixels. The screen
// keeps its size (SetResolution changes it), sleep timeout and allowed orientations.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
  public class Texture : Object {
    public int width { get; set; }
    public int height { get; set; }
  }

  public partial class Texture2D : Texture {
    public Texture2D(int width, int height) { this.width = width; this.height = height; }
  }

  public class Sprite : Object {
    public Texture2D texture { get; private set; }
    public Rect rect { get; private set; }
    public float pixelsPerUnit { get; private set; } = 100;
    public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
    /// <summary>
    /// pivot is ignored in this stub, so sprite bounds are always centred on the origin; Unity
    /// offsets them by the pivot.
    /// </summary>
    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100) =>
      new Sprite { texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit, name = texture?.name ?? "" };
  }

  public partial class Renderer : Component {
    public bool enabled { get; set; } = true;
    public bool isVisible { get; internal set; }
    internal bool seenThisFrame;
    protected virtual Vector2 localSize => Vector2.one;
    public Bounds bounds {
      get {
        var s = transform.lossyScale;
        return new Bounds(transform.position, new Vector3(Math.Abs(localSize.x * s.x), Math.Abs(localSize.y * s.y), 0));
      }
    }
  }

  public class SpriteRenderer : Renderer {
    public Sprite sprite { get; set; }
    public Color color { get; set; } = Color.white;
    protected override Vector2 localSize => sprite ? (Vector2) sprite.bounds.size : Vector2.one;
  }

  public class Camera : Behaviour {
    public static Camera main =>
      Engine.gameObjects.Where(g => g.activeInHierarchy && g.CompareTag("MainCamera"))
        .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c && c.enabled);
    public static Camera current { get; private set; }
    public static Camera[] allCameras =>
      Engine.gameObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Camera>())
        .Where(c => c.enabled).OrderBy(c => c.depth).ToArray();
    public float orthographicSize { get; set; } = 5;
    public float aspect { get; set; } = 16f / 9;
    public float depth { get; set; }
    public Color backgroundColor { get; set; }

    /// <summary>
    /// The part of the xy plane this camera shows.
    /// </summary>
    public Rect viewRect {
      get {
        var p = transform.position; var h = orthographicSize; var w = h * aspect;
        return new Rect(p.x - w, p.y - h, 2 * w, 2 * h);
      }
    }


    internal static void renderAll() {
      var renderers = Engine.gameObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.components)
        .OfType<Renderer>().Where(r => r.enabled).ToArray();
      foreach (var cam in allCameras) {
        var view = cam.viewRect;
        foreach (var r in renderers) {
          if (r.destroyed) continue;
          var b = r.bounds;
          if (!new Rect(b.min.x, b.min.y, b.size.x, b.size.y).Overlaps(view) && !view.Contains(b.center)) continue;
          current = cam;
          r.seenThisFrame = true;
          Engine.send(r.gameObject, "OnWillRenderObject");
        }
      }
      current = null;
      foreach (var r in Engine.gameObjects.SelectMany(g => g.components).OfType<Renderer>().ToArray()) {
        if (r.seenThisFrame != r.isVisible) {
          r.isVisible = r.seenThisFrame;
          Engine.send(r.gameObject, r.isVisible ? "OnBecameVisible" : "OnBecameInvisible");
        }
        r.seenThisFrame = false;
      }
    }
  }

  public static class Screen {
    public static int width { get; set; } = 1280;
    public static int height { get; set; } = 720;
    public static int sleepTimeout { get; set; }
    public static Resolution currentResolution => new Resolution { width = width, height = height };
    /// <summary>
    /// fullscreen is ignored in this stub; Unity also sets the full-screen mode.
    /// </summary>
    public static void SetResolution(int width, int height, bool fullscreen) {
      Screen.width = width;
      Screen.height = height;
    }
    public static bool autorotateToLandscapeLeft { get; set; }
    public static bool autorotateToLandscapeRight { get; set; }
    public static bool autorotateToPortrait { get; set; }
    public static bool autorotateToPortraitUpsideDown { get; set; }
  }

  public enum ScreenOrientation { Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, Landscape }

  public static class SleepTimeout {
    /// <summary>
    /// The screen never dims while the game runs.
    /// </summary>
    public const int NeverSleep = -1;
  }

  public struct Resolution {
    public int width, height;
  }
}
