using System.Collections.Generic;

namespace com.beltelor.LORVARELGame.FlurryAnalytics.com.flurry.android {
  /// <summary>
  /// What the game asks of the Flurry agent.
  /// </summary>
  public interface IFlurryAgent {
    void logEvent(string eventName);
    void logEvent(string eventName, IEnumerable<KeyValuePair<string, string>> parameters);
  }
}
