/*
 * Reads a Size from a config's integer "w" and "h" entries, either directly or from a named
 * sub-config.
 */
using com.beltelor.CalroRa.Configuration;
using com.beltelor.CalroRa.Data;

namespace com.beltelor.LORVARELGame.Configuration {
  public static class LORVARELConfigExts {
    public static Size asSize(this IConfig cfg) {
      return new Size(cfg.getInt("w"), cfg.getInt("h"));
    }

    public static Size getSize(this IConfig cfg, string key) =>
      cfg.getSubConfig(key).asSize();
  }
}
