// Stand-in for Unity's scenes: the host registers each scene by name with a function that builds
// its objects (scene files are not written); LoadSceneAsync builds them over a few frames and
// reports progress; UnloadSceneAsync destroys a scene's objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement {
  public struct Scene {
    internal static readonly Scene dontDestroyOnLoad = new Scene { name = "DontDestroyOnLoad", handle = -1 };
    public string name { get; internal set; }
    public int handle { get; internal set; }
    public bool isLoaded { get { var h = handle; return SceneManager.loaded.Any(s => s.handle == h); } }
    public GameObject[] GetRootGameObjects() {
      var h = handle;
      return Engine.gameObjects.Where(g => g.transform.parent == null && g.scene.handle == h).ToArray();
    }
    public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
    public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
    public override bool Equals(object o) => o is Scene s && s.handle == handle;
    public override int GetHashCode() => handle;
  }

  public enum LoadSceneMode { Single, Additive }

  public static class SceneManager {
    static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
    internal static readonly List<Scene> loaded = new List<Scene>();
    static readonly List<(AsyncOperation op, Action step)> loading = new List<(AsyncOperation, Action)>();
    static int nextHandle = 1;
    static Scene active;
    internal static Scene activeSceneForNewObjects => active;

    internal static void reset() {
      builders.Clear(); loaded.Clear(); loading.Clear();
      active = new Scene { name = "", handle = nextHandle++ };
      loaded.Add(active);
    }
    static SceneManager() => reset();

    /// <summary>
    /// The host names a scene and the function that builds its objects.
    /// </summary>
    public static void Register(string name, Action build) => builders[name] = build;

    public static Scene GetSceneByName(string name) => loaded.FirstOrDefault(s => s.name == name);

    public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode = LoadSceneMode.Single) {
      // An unregistered name throws ArgumentException here, unlike Unity, which logs an error and
      // returns null.
      if (!builders.TryGetValue(name, out var build)) throw new ArgumentException($"Scene '{name}' is not registered");
      var op = new AsyncOperation();
      var frames = 0;
      loading.Add((op, () => {
        frames++;
        op.progress = Math.Min(0.9f, frames * 0.3f);
        if (frames < 3) return;
        if (mode == LoadSceneMode.Single)
          foreach (var s in loaded.ToArray()) unload(s);
        var scene = new Scene { name = name, handle = nextHandle++ };
        loaded.Add(scene);
        var before = active;
        active = scene;
        build();
        if (mode == LoadSceneMode.Additive) active = before;
        op.finish();
      }));
      return op;
    }

    public static AsyncOperation UnloadSceneAsync(string name) {
      var op = new AsyncOperation();
      var scene = GetSceneByName(name);
      loading.Add((op, () => { unload(scene); op.finish(); }));
      return op;
    }
    public static AsyncOperation UnloadSceneAsync(Scene scene) => UnloadSceneAsync(scene.name);

    static void unload(Scene s) {
      foreach (var go in s.GetRootGameObjects()) Engine.destroyNow(go);
      loaded.RemoveAll(l => l.handle == s.handle);
      if (active == s && loaded.Count > 0) active = loaded[0];
    }

    internal static void tick() {
      foreach (var (op, step) in loading.ToArray()) {
        step();
        if (op.isDone) loading.RemoveAll(l => l.op == op);
      }
    }
  }
}
