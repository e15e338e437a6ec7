using System.Collections.Immutable;
using System.Linq;
using System.Text.RegularExpressions;
using com.beltelor.CalroRa.Functional;

namespace com.beltelor.CalroRa.Logger {
  /// <summary>
  /// One frame of a backtrace: the method and, when known, where it is in the sources.
  /// </summary>
  public struct BacktraceElem {
    public struct FileInfo {
      public readonly string file;
      public readonly int lineNo;
      public FileInfo(string file, int lineNo) {
        this.file = file;
        this.lineNo = lineNo;
      }
      public override string ToString() => $"{file}:{lineNo}";
    }

    public readonly string method;
    public readonly Option<FileInfo> fileInfo;

    public BacktraceElem(string method, Option<FileInfo> fileInfo) {
      this.method = method;
      this.fileInfo = fileInfo;
    }

    /// <summary>
    /// In Unity's form: "Class:Method() (at file:line)".
    /// </summary>
    public override string ToString() => method + fileInfo.fold("", fi => $" (at {fi})");

    /// <summary>
    /// In a Java stack trace's form: "Class.Method(file:line)".
    /// </summary>
    public string asAndroid() => $"{method.Replace(':', '.')}({fileInfo.fold("Unknown Source", fi => fi.ToString())})";

    /// <summary>
    /// The frames of the caller of this, innermost first.
    /// </summary>
    public static ImmutableList<BacktraceElem> generateFromHere() =>
      new System.Diagnostics.StackTrace(1, true).GetFrames().Where(f => f.GetMethod() != null).Select(f => {
        var m = f.GetMethod();
        var file = f.GetFileName();
        return new BacktraceElem(
          $"{m.DeclaringType?.FullName}:{m.Name}",
          file == null ? F.none<FileInfo>() : F.some(new FileInfo(file, f.GetFileLineNumber()))
        );
      }).ToImmutableList();

    // "Class:Method(Args) (at file:12)" from Unity, "at Ns.Class.Method(Args) in file:line 12" from .NET.
    static readonly Regex unityLine = new Regex(@"^(?<method>.+?)(?: \(at (?<file>.+):(?<line>\d+)\))?$");
    static readonly Regex dotNetLine = new Regex(@"^at (?<method>.+?)(?: in (?<file>.+):line (?<line>\d+))?$");

    /// <summary>
    /// The frames of a stack trace as the engine's log callback gives it.
    /// </summary>
    public static ImmutableList<BacktraceElem> parseUnityBacktrace(string backtrace) =>
      backtrace.Split('\n').Select(l => l.Trim()).Where(l => l.Length != 0).Select(l => {
        var m = l.StartsWith("at ") ? dotNetLine.Match(l) : unityLine.Match(l);
        return new BacktraceElem(
          m.Groups["method"].Value,
          m.Groups["file"].Success
            ? F.some(new FileInfo(m.Groups["file"].Value, int.Parse(m.Groups["line"].Value)))
            : F.none<FileInfo>()
        );
      }).ToImmutableList();
  }
}
