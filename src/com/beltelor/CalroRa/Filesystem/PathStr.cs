using System.IO;

namespace com.beltelor.CalroRa.Filesystem {
  /// <summary>
  /// A file path; / joins paths.
  /// </summary>
  public struct PathStr {
    public readonly string path;

    public PathStr(string path) { this.path = path; }
    public static PathStr a(string path) => new PathStr(path);

    public static PathStr operator /(PathStr a, PathStr b) => new PathStr(Path.Combine(a.path, b.path));
    public static PathStr operator /(PathStr a, string b) => new PathStr(Path.Combine(a.path, b));

    /// <summary>
    /// With forward slashes, as Unity's asset and resource paths take it.
    /// </summary>
    public string unityPath => path.Replace('\\', '/');

    public override string ToString() => path;
  }
}
