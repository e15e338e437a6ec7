using System;
using System.IO;
using com.beltelor.CalroRa.Functional;
using UnityEngine;

namespace com.beltelor.CalroRa.Data {
  public partial class PrefValStorage {
    /// <summary>
    /// Kept as the base64 of the bytes rw writes; stored bytes it cannot read give the default.
    /// </summary>
    public PrefVal<A> custom<A>(string key, A defaultValue, ISerializedRW<A> rw, bool saveOnEveryWrite = true) =>
      new PrefVal<A>(
        key, defaultValue,
        d => {
          try {
            using (var r = new BinaryReader(new MemoryStream(Convert.FromBase64String(PlayerPrefs.GetString(key, "")))))
              return rw.deserialize(r).getOrElse(d);
          }
          catch (Exception e) when (e is FormatException || e is EndOfStreamException) { return d; }
        },
        v => {
          var m = new MemoryStream();
          using (var w = new BinaryWriter(m)) rw.serialize(w, v);
          PlayerPrefs.SetString(key, Convert.ToBase64String(m.ToArray()));
        },
        saveOnEveryWrite
      );
  }
}
