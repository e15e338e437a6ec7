/// <summary>
/// The project's scenes, as the editor's build settings list them.
/// </summary>
public static class SRScenes {
  public struct SceneRef {
    public readonly string name;
    public SceneRef(string name) { this.name = name; }
  }

  public static readonly SceneRef Loader = new SceneRef("Loader");
  public static readonly SceneRef Main = new SceneRef("Main");
}
