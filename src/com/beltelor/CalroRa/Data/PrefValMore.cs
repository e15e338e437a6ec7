using System;
using System.Collections.Immutable;
using System.IO;
using UnityEngine;

namespace com.beltelor.CalroRa.Data {
  public partial class PrefValStorage {
    /// <summary>
    /// Kept as base64 of the count and each item; items that no longer read are left out.
    /// </summary>
    public PrefVal<ImmutableHashSet<A>> hashSet<A>(string key, ISerializedRW<A> rw, bool saveOnEveryWrite = true) =>
      new PrefVal<ImmutableHashSet<A>>(key, ImmutableHashSet<A>.Empty, d => {
        // An absent key reads as "", which gives no bytes; this and any other read failure yield
        // the default.
        try {
          var r = new BinaryReader(new MemoryStream(Convert.FromBase64String(PlayerPrefs.GetString(key, ""))));
          var b = ImmutableHashSet.CreateBuilder<A>();
          // The stored count decides how many items are read; whatever deserialize yields for each
          // is added.
          for (var n = r.ReadInt32(); n > 0; n--) foreach (var a in rw.deserialize(r)) b.Add(a);
          return b.ToImmutable();
        }
        catch (Exception) { return d; }
      }, set => {
        var ms = new MemoryStream();
        var w = new BinaryWriter(ms);
        // Count first, then the items, in the order the reader expects.
        w.Write(set.Count);
        foreach (var a in set) rw.serialize(w, a);
        // Flushed before ToArray so that no written bytes are left in the writer.
        w.Flush();
        PlayerPrefs.SetString(key, Convert.ToBase64String(ms.ToArray()));
      }, saveOnEveryWrite);
  }
}
