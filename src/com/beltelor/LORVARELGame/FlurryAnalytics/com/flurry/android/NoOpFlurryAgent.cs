/*
 * An IFlurryAgent whose logging methods do nothing; its private constructor makes the static
 * instance the only way to obtain one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace com.beltelor.LORVARELGame.FlurryAnalytics.com.flurry.android {
  public class NoOpFlurryAgent : IFlurryAgent {
    private NoOpFlurryAgent() {}

    public static IFlurryAgent instance = new NoOpFlurryAgent();

    public void logEvent(string eventName) {}
    public void logEvent(string eventName, IEnumerable<KeyValuePair<string, string>> parameters) {}
  }
}
