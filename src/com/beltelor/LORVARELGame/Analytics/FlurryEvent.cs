/*
 * Generic Flurry event built from any name and string parameter map. The map is exposed both as a
 * public field and through the IFlurryEvent method.
 */
using System.Collections.Generic;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Logger;
using JetBrains.Annotations;

namespace com.beltelor.LORVARELGame.Analytics {
  public class FlurryEvent : IAnalyticsEvent, INamedAnalyticsEvent, IFlurryEvent {
    public readonly IDictionary<string, string> flurryParams;

    public string eventName { get; }
    public FlurryEvent(string eventName, IDictionary<string, string> flurryParams) {
      this.eventName = eventName;
      this.flurryParams = flurryParams;
    }

    IDictionary<string, string> IFlurryEvent.flurryParams() => flurryParams;

    /// <summary>
    /// One dictionary shared by every event that returns it, so an entry added through it would
    /// show up in all of them. createEmptyParams gives a separate dictionary on each call.
    /// </summary>
    public static readonly IDictionary<string, string> emptyParamsDoNotMutate =
      createEmptyParams();

    public static IDictionary<string, string> createEmptyParams() =>
      new Dictionary<string, string>();
  }
}
