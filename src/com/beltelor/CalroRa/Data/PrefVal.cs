using com.beltelor.CalroRa.Functional;
using UnityEngine;

namespace com.beltelor.CalroRa.Data {
  /// <summary>
  /// A value kept in the player's preferences under a key; reads give the default until set.
  /// </summary>
  public class PrefVal<A> : Ref<A> {
    public readonly string key;
    readonly A defaultValue;
    readonly Fn<A, A> read;
    readonly Act<A> write;
    readonly bool saveOnEveryWrite;

    public PrefVal(string key, A defaultValue, Fn<A, A> read, Act<A> write, bool saveOnEveryWrite) {
      this.key = key;
      this.defaultValue = defaultValue;
      this.read = read;
      this.write = write;
      this.saveOnEveryWrite = saveOnEveryWrite;
    }

    public A value {
      get => PlayerPrefs.HasKey(key) ? read(defaultValue) : defaultValue;
      set {
        write(value);
        if (saveOnEveryWrite) PlayerPrefs.Save();
      }
    }

    public override string ToString() => $"{nameof(PrefVal<A>)}({key}: {value})";
  }

  public static class PrefVal {
    public static readonly PrefValStorage player = new PrefValStorage();
  }

  public partial class PrefValStorage {
    public PrefVal<bool> boolean(string key, bool defaultValue, bool saveOnEveryWrite = true) =>
      new PrefVal<bool>(
        key, defaultValue, d => PlayerPrefs.GetInt(key, d ? 1 : 0) != 0,
        v => PlayerPrefs.SetInt(key, v ? 1 : 0), saveOnEveryWrite
      );

    /// <summary>
    /// Kept as the string serialize gives; a string deserialize refuses reads as the default.
    /// </summary>
    public PrefVal<A> custom<A>(
      string key, A defaultValue, Fn<A, string> serialize, Fn<string, Option<A>> deserialize,
      bool saveOnEveryWrite = true
    ) => new PrefVal<A>(
      key, defaultValue, d => deserialize(PlayerPrefs.GetString(key, "")).getOrElse(d),
      v => PlayerPrefs.SetString(key, serialize(v)), saveOnEveryWrite
    );
  }
}
