using com.beltelor.CalroRa.Filesystem;

namespace com.beltelor.LORVARELGame {
  public static class BuildPaths {
    /// <summary>
    /// Paths are relative to the project root; generated resources sit under
    /// Assets/Generated/Resources.
    /// </summary>
    public static readonly PathStr GENERATED_DIR = new PathStr("Assets/Generated");
    public static readonly PathStr GENERATED_RESOURCES_DIR = GENERATED_DIR / "Resources";
  }
}
