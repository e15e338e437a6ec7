/*
 * An analytics event carrying a name and a string-to-string parameter map, both set only at
 * construction and exposed through three event interfaces.
 */
using System.Collections.Generic;
using com.beltelor.LORVARELGame.Analytics;

namespace com.beltelor.LORVARELGame.nazara {
  public class NazaraTDEvent : IAnalyticsEvent, INamedAnalyticsEvent, INazaraTDEvent {
    public string eventName { get; }
    public IDictionary<string, string> nazaraParams { get; }
    public NazaraTDEvent(string eventName, IDictionary<string, string> nazaraParams) {
      this.eventName = eventName;
      this.nazaraParams = nazaraParams;
    }
  }
}
