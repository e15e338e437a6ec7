using System.Collections.Generic;
using com.beltelor.CalroRa.Data;
using com.beltelor.GoogleAnalytics;

namespace com.beltelor.LORVARELGame.Analytics {
  /// <summary>
  /// How long one loader stage took, and how long loading has taken in total when it ended. GA gets
  /// both as timings in the "Loader" category.
  /// </summary>
  public class AE_Loader_StageTiming : IConvertableToGATimings, ICrunchyEvent {
    public readonly string name;
    public readonly Duration stageDuration, totalDuration;

    public AE_Loader_StageTiming(string name, Duration stageDuration, Duration totalDuration) {
      this.name = name;
      this.stageDuration = stageDuration;
      this.totalDuration = totalDuration;
    }

    public IEnumerable<GATiming> toGA() => new[] {
      new GATiming("Loader", $"{name} stage", stageDuration.millis),
      new GATiming("Loader", $"{name} total", totalDuration.millis)
    };

    public CrunchyData crunchy => new CrunchyData("loader-stage-timing", new Dictionary<string, string> {
      { "name", name },
      { "stage_ms", stageDuration.millis.ToString() },
      { "total_ms", totalDuration.millis.ToString() }
    });
  }
}
