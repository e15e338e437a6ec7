/*
 * Filters events by name before they reach a backing stage. An event that has a name passes only
 * if that name is in the current whitelist, while events without a name always pass. Results come
 * back wrapped in Option, with None meaning the event was dropped.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Logger;
using JetBrains.Annotations;

namespace com.beltelor.LORVARELGame.Analytics {
  public static class LORVARELAnalyticsWhitelist {
    public static LORVARELAnalyticsWhitelist<A, R> a<A, R>(
      LORVARELAnalyticsPipelineStage<A, R> backing, Val<ImmutableHashSet<string>> whitelist, ILog log
    )
      where A : IAnalyticsEvent =>
      new LORVARELAnalyticsWhitelist<A, R>(backing, whitelist, log);
  }

  public class LORVARELAnalyticsWhitelist<A, R> : 
    LORVARELAnalyticsPipelineStage<A>, LORVARELAnalyticsPipelineStage<A, Option<R>> where A: IAnalyticsEvent {
    /// <summary>
    /// Read on every report, so changes to the set take effect from the next event.
    /// </summary>
    public readonly Val<ImmutableHashSet<string>> whitelist;
    public readonly LORVARELAnalyticsPipelineStage<A, R> backing;
    public readonly ILog log;
    public readonly string aTypeName;

    public LORVARELAnalyticsWhitelist(LORVARELAnalyticsPipelineStage<A, R> backing, Val<ImmutableHashSet<string>> whitelist, ILog log) {
      this.backing = backing;
      this.whitelist = whitelist;
      this.log = log;
      // Short type name for log text, for example "IConvertableToGA" for the GA stage.
      aTypeName = typeof(A).Name;
    }

    public Option<R> report(A data) {
      // The return inside the loop ends the method, so named events never reach the fallback line
      // below.
      foreach (var namedEvt in F.opt(data as INamedAnalyticsEvent))
        return isWhitelisted(whitelist.value, namedEvt.eventName) 
          ? backing.report(data).some() 
          : Option<R>.None;
      return backing.report(data).some();
    }

    bool isWhitelisted(ICollection<string> whitelist, string eventName) {
      if (whitelist.Contains(eventName)) return true;
      else {
        if (log.isVerbose())
          log.verbose(
            $"Ignoring analytics event '{eventName}' because it is not {aTypeName} whitelisted."
          );
        return false;
      }
    }

    void LORVARELAnalyticsPipelineStage<A>.report(A data) => report(data);
  }
}
