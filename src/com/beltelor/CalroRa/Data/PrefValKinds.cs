using System;
using System.Globalization;
using UnityEngine;

namespace com.beltelor.CalroRa.Data {
  public partial class PrefValStorage {
    /// <summary>
    /// Kept as the round-trip text of the time; the default is stored when the key is missing.
    /// </summary>
    public PrefVal<DateTime> dateTime(string key, DateTime defaultValue, bool saveOnEveryWrite = true) {
      var pv = new PrefVal<DateTime>(
        key, defaultValue,
        d => DateTime.Parse(PlayerPrefs.GetString(key, d.ToString("o")), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind),
        v => PlayerPrefs.SetString(key, v.ToString("o", CultureInfo.InvariantCulture)), saveOnEveryWrite
      );
      if (!PlayerPrefs.HasKey(key)) pv.value = defaultValue;
      return pv;
    }
  }
}
