using System.IO;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELGame {
  /// <summary>
  /// Values kept in files of the app's cache folder, written and read with serializedRW.
  /// </summary>
  public abstract class LORVARELCacheOpsBase<A> {
    public abstract ISerializedRW<A> serializedRW { get; }

    public static string path(string fileName) => Path.Combine(Application.temporaryCachePath, fileName);

    public void write(string fileName, A a) {
      Directory.CreateDirectory(Application.temporaryCachePath);
      using (var w = new BinaryWriter(File.Create(path(fileName)))) serializedRW.serialize(w, a);
    }

    /// <summary>
    /// None when the file is not there or does not hold a value.
    /// </summary>
    public Option<A> read(string fileName) {
      if (!File.Exists(path(fileName))) return Option<A>.None;
      try {
        using (var r = new BinaryReader(File.OpenRead(path(fileName)))) return serializedRW.deserialize(r);
      }
      catch (IOException) {
        return Option<A>.None;
      }
    }
  }
}
