using UnityEngine;

namespace com.beltelor.CalroRa.Data {
  public partial class PrefValStorage {
    /// <summary>
    /// PlayerPrefs returns the default only while the key is absent, and doesn't store it.
    /// </summary>
    public PrefVal<int> integer(string key, int defaultValue = 0, bool saveOnEveryWrite = true) =>
      new PrefVal<int>(key, defaultValue, d => PlayerPrefs.GetInt(key, d), v => PlayerPrefs.SetInt(key, v), saveOnEveryWrite);

    /// <summary>
    /// Kept in an int pref, bit for bit.
    /// </summary>
    public PrefVal<uint> uinteger(string key, uint defaultValue = 0, bool saveOnEveryWrite = true) =>
      new PrefVal<uint>(
        key, defaultValue, d => unchecked((uint) PlayerPrefs.GetInt(key, unchecked((int) d))),
        v => PlayerPrefs.SetInt(key, unchecked((int) v)), saveOnEveryWrite
      );
  }
}
