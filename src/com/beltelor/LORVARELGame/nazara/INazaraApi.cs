using System.Collections.Generic;
using com.beltelor.LORVARELGame.Analytics;

namespace com.beltelor.LORVARELGame.nazara {
  /// <summary>
  /// The Nazara SDK once it is up; NazaraApi.init gives none in this build.
  /// </summary>
  public interface INazaraApi { }

  /// <summary>
  /// A named event with the parameters the Nazara SDK takes.
  /// </summary>
  public interface INazaraTDEvent : INamedAnalyticsEvent {
    IDictionary<string, string> nazaraParams { get; }
  }
}
