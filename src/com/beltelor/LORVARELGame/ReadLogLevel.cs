using com.beltelor.CalroRa.Components.DebugConsole;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Logger;
using com.beltelor.CalroRa.Utilities;
using static com.beltelor.CalroRa.Functional.F;

namespace com.beltelor.LORVARELGame {
  public static class ReadLogLevel {
    /// <summary>
    /// Stored as "none" or the enum's integer. Text that does not parse as an integer reads back as
    /// none instead of failing; the key carries v2 so older saved values are not read in this
    /// format.
    /// </summary>
    public static readonly PrefVal<Option<Log.Level>> level = PrefVal.player.custom(
      "ReadLogLevel_level_v2", none<Log.Level>(),
      lOpt => lOpt.fold("none", l => ((int) l).ToString()),
      s => (s == "none" ? none<Log.Level>() : s.parseInt().rightValue.flatMap(i => doTry(() => (Log.Level) i).toOption))
        .some()
    );

    static ReadLogLevel() {
      DConsole.instance.onShow += dc => {
        var registrar = dc.registrarFor("ReadLogLevel");
        registrar.register("current", () => level.value);
        // Clearing leaves the logger's current level alone; it only stops readLogLevel from
        // overriding it.
        registrar.register("clear", () => level.value = Option<Log.Level>.None);
        foreach (var l in EnumUtils.GetValues<Log.Level>()) {
          registrar.register($"set {l}", () => level.value = l.some());
        }
      };
    }

    /// <summary>
    /// Does nothing when no level is saved, so the logger keeps its default.
    /// </summary>
    public static void readLogLevel(this ILog log) {
      foreach (var l in level.value) log.level = l;
    }
  }
}
