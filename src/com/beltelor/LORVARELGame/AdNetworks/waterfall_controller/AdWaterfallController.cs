/*
 * Runs an ordered list of ad network entries. It starts a fetch for the first entry whose network
 * has no recorded state, tracks each network's state in a dictionary, and hands out the
 * highest-priority ready ad when asked. Status changes come from subscriptions made in the
 * constructor and from fetch futures; both end in setAdNetworkState, which recomputes the reactive
 * hasAd flag. After each completion, timeout, retrieval or consumption, checkStartFetching decides
 * whether to reset the waterfall, which is rate-limited by config.resetMinPeriod, and whether to
 * start the next fetch. The waterfall list and the adNetworkStates dictionary are shared state,
 * changed in place.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.LORVARELGame.AdNetworks.ad_fetch_report;
using com.beltelor.LORVARELGame.AdNetworks.AdWaterfallController;
using com.beltelor.CalroRa.Collection;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Data.typeclasses;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Logger;
using com.beltelor.CalroRa.Reactive;
using UnityEngine;
using static com.beltelor.CalroRa.Functional.F;


namespace com.beltelor.LORVARELGame.AdNetworks.waterfall_controller {
  public class AdWaterfallController<A> : IAdWaterfallController<A> {
    /// <summary>
    /// Index order is priority: lower indexes are tried first by readyIdx and notStartedIdx, and
    /// retrieveOutOfOrder prefers the smallest index. Entries are replaced through withState rather
    /// than edited.
    /// </summary>
    private readonly List<AdWaterfallEntry<A>> waterfall;
    /// <summary>
    /// A network with no key counts as clean (adNetworkClean), so removing a key lets notStartedIdx
    /// fetch that network again.
    /// </summary>
    private readonly Dictionary<AdNetwork, IAdNetworkState<A>> adNetworkStates = new Dictionary<AdNetwork, IAdNetworkState<A>>();
    private readonly AdWaterfallControllerConfig config;
    private readonly AdFetchReport report;
    private readonly ILog log;
    private readonly ITimeContext timeContext;
    public IReadOnlyDictionary<AdNetwork, IAdNetworkState<A>> debugAdNetStates { get; }
    /// <summary>
    /// True when any network state carries a value; only recalculateHasAd writes it.
    /// </summary>
    private readonly IRxRef<bool> _hasAd = RxRef.a(false);
    public IRxVal<bool> hasAd => _hasAd;
    private readonly Fn<Option<Ad>> fallbackFunc;
    /// <summary>
    /// Time since startup of the last reset; checkStartFetching compares it with
    /// config.resetMinPeriod.
    /// </summary>
    private Duration lastReset;
    /// <summary>
    /// Keeps more than one delayed reset check from being queued at the same time.
    /// </summary>
    private bool resetScheduled = false;
    /// <summary>
    /// One promise per network, created by fetch and completed by onAdStatusChange when that
    /// network reports a status.
    /// </summary>
    private readonly IDictionary<AdNetwork, Promise<Option<A>>> requestedFetches = 
      new Dictionary<AdNetwork, Promise<Option<A>>>();

    public AdWaterfallController(
      IEnumerable<AdWaterfallInit<A>> waterfall, AdWaterfallControllerConfig config, 
      AdFetchReport report, ILog log, Fn<Option<A>> retrieveFallbackAd = null,
      ITimeContext timeContext = null
    ) {
      // Assigns both the parameter and the field, so the later use of timeContext in the
      // constructor sees the defaulted context.
      this.timeContext = timeContext = TimeContext.orDefault(timeContext);
      this.config = config;
      this.report = report;
      this.log = log;
      // Defaulting to None means fallbackFunc can always be called.
      retrieveFallbackAd = retrieveFallbackAd ?? (() => Option<A>.None);
      // A fallback result is tagged AdNetwork.Fallback and its consumed callback does nothing.
      fallbackFunc = F.andThen(
        retrieveFallbackAd,
        aOpt => aOpt.map<Ad>(result => new Ad(AdNetwork.Fallback, result, () => {}))
      );

      debugAdNetStates = adNetworkStates.asReadOnly();
      lastReset = timeContext.passedSinceStartup;

      // A network listed in several entries is subscribed only once, but each listing still gets
      // its own waterfall entry.
      var subscribedNetworks = new HashSet<AdNetwork>();
      this.waterfall = waterfall.Select(init => {
        if (subscribedNetworks.Add(init.network))
          init.adStatusChanged.subscribe(adStatus => {
            if (log.isDebug()) log.debug($"onAdStatusChanged({init.network}): {adStatus}");
            onAdStatusChange(init.network, adStatus);
          });
        return new AdWaterfallEntry<A>(init, AdWaterfallState.Initial);
      }).ToList();

      // The first fetch starts as soon as the controller is built.
      tryStartFetching();
    }

    /// <summary>
    /// Three cases: the status answers a pending fetch, it is an unsolicited expiry, or it is some
    /// other unsolicited status.
    /// </summary>
    private void onAdStatusChange(AdNetwork network, IAdStatus<A> adStatus) {
      if (log.isDebug()) log.debug($"{nameof(onAdStatusChange)}({network}): {adStatus}");
      // The promise is taken out of the map, so a second status for the same network cannot
      // complete it twice.
      var pendingRequest = requestedFetches.getAndRemove(network);
      if (pendingRequest.isDefined) {
        var promise = pendingRequest.get;
        if (adStatus.isAdExpired()) logIllegalStateSwitch(network, adStatus);
        foreach (var failure in adStatus.asFailure())
          report(network, failure.reportState);
        // Completing with the value, or with None, triggers fetch's onComplete, which stores the
        // result and calls checkStartFetching.
        promise.complete(adStatus.gotAdValue());
      }
      else if (adStatus.isAdExpired()) {
        // An expiry only makes sense for a network that holds a ready ad; any other expiry is
        // logged as illegal.
        if (adNetworkHasAd(network)) {
          report(network, AdFetchReportState.AdExpired);
          adNetworkStates.Remove(network);
          // Because we didn't consume ad, it is possible to try reclaiming it
          changeWaterfallStateConditionally(network, AdWaterfallState.Ongoing, AdWaterfallState.Initial);
          tryStartFetching();
        }
        else logIllegalStateSwitch(network, adStatus);
      }

      else {
        // An unsolicited ad is reported as a Start and then stored like a fetch result.
        // onAdFetchCompleted ignores it if the network already holds a ready ad.
        foreach (var result in adStatus.gotAdValue()) {
          report(network, AdFetchReportState.Start);
          onAdFetchCompleted(network, result);
          return;
        }

        foreach (var reportState in adStatus.asFailure()) {
          // A failure for a clean or NoAd network is only reported. Any other prior state is
          // treated as illegal and forced to NoAd, and Consumed entries are reopened.
          if (adNetworkClean(network) || adNetworkNoAd(network)) {
            report(network, AdFetchReportState.Start);
            report(network, reportState.reportState);
          }
          else {
            logIllegalStateSwitch(network, adStatus);
            setAdNetworkState(network, AdNetworkState<A>.NoAd.instance);
            // Because we didn't consume ad, it is possible to try reclaiming it
            changeWaterfallStateConditionally(network, AdWaterfallState.Consumed, AdWaterfallState.Initial);
            tryStartFetching();
          }
          return;
        }

        // Reached only when the status is neither a value, a failure nor an expiry.
        if (log.isError()) log.error(new ArgumentOutOfRangeException(nameof(adStatus), adStatus.ToString(), "Unknown ad state"));
      }
    }

    private void logIllegalStateSwitch(AdNetwork network, IAdStatus<A> adStatus) {
      if (log.isError()) log.error($"Illegal state switch for {network} from [{adNetworkStates.get(network)}] to [{adStatus}]");
      report(network, AdFetchReportState.IllegalStateSwitch);
    }

    /// <summary>
    /// Every matching entry changes, since the loop does not stop at the first match.
    /// </summary>
    private void changeWaterfallStateConditionally(
      AdNetwork network, AdWaterfallState requiredPreviousState, AdWaterfallState changeTo
    ) {
      for (var i = 0; i < waterfall.Count; i++) {
        var entry = waterfall[i];
        if (entry.network == network && entry.state == requiredPreviousState)
          waterfall[i] = entry.withState(changeTo);
      }
    }

    /// <summary>
    /// Tries the normal waterfall order first, then any ready network out of order, and only then
    /// the fallback; a fallback ad is tagged as Fallback and its consumed callback does nothing, so
    /// it never changes controller state.
    /// </summary>
    public Option<Ad> retrieveAd() {
      // retrieveNormal marks the chosen entry Consumed. retrieveOutOfOrder runs only when no
      // unconsumed entry is ready and leaves entries untouched. The chosen pair then goes to the
      // private retrieveAd, which sets the network to Retrieved.
      var adOpt = (retrieveNormal() || retrieveOutOfOrder())
        .map(retrieveAd);
      // The fallback is called only when neither path found an ad.
      return adOpt || fallbackFunc();
    }

    private Option<Tpl<AdNetwork, A>> retrieveNormal() =>
      readyIdxAndValue.map(tpl => tpl.ua((idx, a) => {
        if (log.isDebug()) log.debug($"{nameof(retrieveNormal)}({nameof(idx)}={idx}): {a}");
        var entry = waterfall[idx];
        waterfall[idx] = entry.withState(AdWaterfallState.Consumed);
        return t(entry.network, a);
      }));

    private Option<Tpl<AdNetwork, A>> retrieveOutOfOrder() {
      // Pairs every network holding a value with the index of its first waterfall entry. Networks
      // missing from the waterfall are dropped, and entries already marked consumed still count
      // here.
      var readyAds = adNetworkStates.collect(kv => kv.Value.value.flatMap(a => 
        waterfall.indexWhere(e => e.network == kv.Key).map(priority => t(a, kv.Key, new AdNetworkPriority(priority)))
      ));
      // Picks the smallest index. For example, with ready networks at indexes 3 and 1, the one at
      // index 1 is returned.
      var networkPrio = readyAds.minBy(Comparable.integer, a => a._3.priority);
      if(log.isDebug()) log.debug($"{nameof(retrieveOutOfOrder)}: {networkPrio}");
      return networkPrio.map(tpl => t(tpl._2, tpl._1));
    }

    private void recalculateHasAd() {
      _hasAd.value = adNetworkStates.Values.Any(s => s.value.isDefined);
    }

    private void reset() {
      for (var i = 0; i < waterfall.Count; i++) {
        var entry = waterfall[i];
        // Entries whose network is fetching or consuming keep their state, so work in progress is
        // not restarted.
        var noTaskOngoing = !adNetworkStates.get(entry.network).exists(a => a.isFetching() || a.isConsuming());
        if (noTaskOngoing) {
          waterfall[i] = entry.withState(AdWaterfallState.Initial);
          // A ready ad survives the reset so it is not fetched again; any other state is dropped,
          // which makes the network clean.
          var removeState = !adNetworkStates.get(entry.network).exists(a => a.isReady());
          if (removeState) adNetworkStates.Remove(entry.network);
        }
      }

      lastReset = timeContext.passedSinceStartup;
      // Dropped states may have held values, so the flag is recomputed.
      recalculateHasAd();
    }

    private void checkStartFetching() {
      // Does nothing while any network state reports isStarted or isConsuming.
      if (!hasUndelayedAdsFetching && !waitingForConsume) {
        if (shouldReset) {
          var passedSinceReset = timeContext.passedSinceStartup - lastReset;
          // With resetMinPeriod at 30 seconds and 10 seconds since the last reset, no reset
          // happens now; a check is scheduled 20 seconds later.
          if (passedSinceReset >= config.resetMinPeriod) {
            reset();
          }
          else if (!resetScheduled) {
            resetScheduled = true;
            // The delayed callback clears the flag and reruns the whole check, which resets only
            // if the conditions still hold.
            timeContext.after(config.resetMinPeriod - passedSinceReset, () => {
              resetScheduled = false;
              checkStartFetching();
            }, "reset");
          }
        }

        // Runs whether or not a reset happened.
        tryStartFetching();
      }
    }

    private void tryStartFetching() {
      if (log.isDebug()) log.debug($"{nameof(tryStartFetching)} invoked");
      // Takes only the first qualifying entry: one fetch runs at a time, and an entry whose network
      // holds a ready ad stops the waterfall until that ad is handed out.
      foreach (var notStartedIdx in this.notStartedIdx) {
        var entry = waterfall[notStartedIdx];
        if (log.isDebug()) log.debug($"{nameof(tryStartFetching)}({nameof(notStartedIdx)}={notStartedIdx}): {entry}");
        // The entry is marked Ongoing before the fetch starts, so notStartedIdx will not pick it
        // again.
        waterfall[notStartedIdx] = entry.withState(AdWaterfallState.Ongoing);
        // If the network already holds a ready ad, no fetch is made; the entry just becomes
        // Ongoing.
        if (adNetworkHasAd(entry.network)) recalculateHasAd();
        else {
          setAdNetworkState(entry.network, AdNetworkState<A>.Started.instance);
          if (log.isDebug()) log.debug($"{nameof(tryStartFetching)} starting fetching {nameof(entry)}={waterfall[notStartedIdx]}," +
                                       $" state={adNetworkStates[entry.network]}");
          fetch(notStartedIdx, entry.network, entry.init, () => entry.state.ToString());
        }
      }
    }

    private void fetch(int idx, AdNetwork network, AdWaterfallInit<A> init, Fn<string> stateStr) {
      // A duplicate fetch is only logged, and the new promise then replaces the old one in the
      // map.
      if (requestedFetches.ContainsKey(network)) {
        log.error($"Trying to fetch [{network}] when previous fetch of same network was not completed");
      }
      // The promise is registered and startFetch called before any status can arrive, so
      // onAdStatusChange can find it even if startFetch reports at once.
      var fetchF = Future<Option<A>>.async(out var promise);
      requestedFetches[network] = promise;
      init.startFetch();
      report(network, AdFetchReportState.Start);
      fetchF.onComplete(result => {
        if (log.isDebug()) log.debug($"{nameof(tryStartFetching)} {nameof(fetchF)} callback for ({nameof(notStartedIdx)}={idx}), " +
                                     $"{network}, {stateStr()}), {nameof(result)}={result}");
        onAdFetchCompleted(network, result);
        checkStartFetching();
      });
      // A timeout sets StartedDelayed, which hasUndelayedAdsFetching does not count, so other
      // fetches may begin. The original future can still complete later through onComplete.
      fetchF.timeout(config.adFetchTimeout, timeContext).onFailure(duration => {
        if (log.isDebug()) log.debug($"{nameof(tryStartFetching)} {nameof(fetchF)} callback timeout {duration} for " +
                                     $"({nameof(notStartedIdx)}={idx}), {network}, {stateStr()})");
        setAdNetworkDelayedState(network);
        checkStartFetching();
      });
    }

    private void onAdFetchCompleted(AdNetwork network, Option<A> result) {
      if (log.isDebug()) log.debug($"{nameof(onAdFetchCompleted)} for {network}: {nameof(result)}[{result}]");
      // A value goes to the ready path and returns; None falls through to NoAd.
      foreach (var v in result) {
        onAdFetchCompleted(network, v);
        return;
      }
      setAdNetworkState(network, AdNetworkState<A>.NoAd.instance);
    }

    private void onAdFetchCompleted(AdNetwork network, A result) {
      if (log.isDebug()) log.debug($"{nameof(onAdFetchCompleted)} for {network}: {nameof(result)}[{result}]");
      // An existing ready ad is kept, and the newer value is dropped without a Done report.
      if (getReady(network).isNone) {
        report(network, AdFetchReportState.Done);
        setAdNetworkState(network, AdNetworkState.ready(result));
      }
    }

    private void setAdNetworkDelayedState(AdNetwork network) {
      report(network, AdFetchReportState.Delayed);
      setAdNetworkState(network, AdNetworkState<A>.StartedDelayed.instance);
    }

    private void setAdNetworkState(AdNetwork network, IAdNetworkState<A> state) {
      if (log.isDebug()) log.debug($"{nameof(setAdNetworkState)}, setting {network} state from {adNetworkStates.get(network)} " +
                                   $"to {state}");
      var oldState = adNetworkStates.get(network);
      var legalChange = true;
      // The rules: Delayed only from a started state, Consuming only from Ready, and Ready not
      // from Ready. Breaking them is logged, but the change is still applied.
      if (state.isDelayed()) {
        if (!oldState.exists(s => s.isStarted())) legalChange = false;
      }
      else if (state.isConsuming()) {
        if (!oldState.exists(s => s.isReady())) legalChange = false;
      }
      else if (state.isReady()) {
        if (oldState.exists(s => s.isReady())) legalChange = false;
      }

      if (!legalChange) illegalStateChange(network, oldState, state);
      adNetworkStates[network] = state;
      recalculateHasAd();
    }

    private void illegalStateChange(AdNetwork network, Option<IAdNetworkState<A>> from, IAdNetworkState<A> to) {
      log.error($"illegal state change: {network} from [{from}] to [{to}]");
    }

    // Indexes

    private Option<int> notStartedIdx =>
      waterfall.indexWhere(entry => !entry.consumed && (adNetworkClean(entry.network) || adNetworkHasAd(entry.network)));

    /// <summary>
    /// The first entry not marked consumed whose network holds a ready ad.
    /// </summary>
    private Option<int> readyIdx => waterfall.indexWhere(entry => 
      !entry.consumed && adNetworkStates.get(entry.network).exists(a => a.isReady())
    );

    private Option<Tpl<int, A>> readyIdxAndValue => 
      readyIdx.map(idx => t(idx, adNetworkStates[waterfall[idx].network].value.get));

    /// <summary>
    /// None when the network has no state or its state carries no value.
    /// </summary>
    private Option<A> getReady(AdNetwork network) {
      return adNetworkStates.get(network).flatMap(s => s.value);
    }

    // Queries

    private bool shouldReset =>
      // Should reset when there is ads missing, but nothing that is fetching right now, because otherwise
      // there might be an infinite loop because right now it is always triggered at the end of attempt to fetch something
      waterfall.All(e => {
        var networkState = adNetworkStates.get(e.network);
        return (e.state == AdWaterfallState.Consumed && !networkState.exists(a => a.isConsuming())) ||
          networkState.exists(a => a.isDelayed() || a.noAd());
      });

    private bool hasUndelayedAdsFetching => adNetworkStates.Any(kv => kv.Value.isStarted());

    private bool waitingForConsume => adNetworkStates.Any(kv => kv.Value.isConsuming());

    /// <summary>
    /// True when the network has no dictionary key, as it is before its first fetch or after a
    /// reset, an expiry or a consume removes its state.
    /// </summary>
    private bool adNetworkClean(AdNetwork network) =>
      !adNetworkStates.ContainsKey(network);

    private bool adNetworkHasAd(AdNetwork network) {
      return adNetworkStates.get(network).exists(s => s.isReady());
    }
    
    private bool adNetworkNoAd(AdNetwork network) {
      return adNetworkStates.get(network).exists(s => s.noAd());
    }

    // DEBUG

    public DebugState<A> debugState() =>
      new DebugState<A>(hasAd.value, waterfall.Select(entry =>
        t(
          entry.network,
          entry.state == AdWaterfallState.Ongoing
            ? AdWaterfallState.Ongoing.asLeft<AdWaterfallState, IAdNetworkState<A>>()
            : adNetworkStates.a(entry.network).asRight<AdWaterfallState, IAdNetworkState<A>>(),
          getReady(entry.network).isSome.asHasAd()
        ))
        .ToImmutableList());

    /// <summary>
    /// Sets Retrieved, rechecks fetching, and returns an Ad whose callback uses its own captured
    /// flag to refuse a second consume.
    /// </summary>
    private Ad retrieveAd(Tpl<AdNetwork, A> tpl) => tpl.ua((network, value) => {
      if(log.isDebug()) log.debug($"{nameof(retrieveAd)}({network}): {value}");
      setAdNetworkState(network, AdNetworkState<A>.Retrieved.instance);
      checkStartFetching();
      var consumed = false;
      return new Ad(network, value, () => {
        if (consumed) log.error($"Trying to consume {network} when it already was consumed");
        else {
          if (log.isDebug()) log.debug($"Consumed {network}");
          consumed = true;
          // The state is removed only when it reports consuming; otherwise it stays as it is.
          if (adNetworkStates.get(network).map(st => st.isConsuming()).getOrElse(false)) {
            adNetworkStates.Remove(network);
          }
        }

        // Runs even when the consume was a duplicate.
        checkStartFetching();
      });
    });

    /// <summary>
    /// Immutable ad holder. Equality compares network and value only; the callback is not compared.
    /// </summary>
    public class Ad : AdWaterfallController.Ad<A>, IEquatable<Ad>, AdWaterfallController.Ad {
      public AdNetwork network { get; }
      public A value { get; }
      private readonly Action onConsumed;

      public Ad(AdNetwork network, A value, Action onConsumed) {
        this.network = network;
        this.value = value;
        this.onConsumed = onConsumed;
      }

      public override string ToString() => $"{nameof(Ad)}({network}, {value})";

      public void consumed() => onConsumed();

      public bool Equals(Ad other) {
        if (ReferenceEquals(null, other)) return false;
        if (ReferenceEquals(this, other)) return true;
        return network == other.network && EqualityComparer<A>.Default.Equals(value, other.value);
      }

      public override bool Equals(object obj) {
        if (ReferenceEquals(null, obj)) return false;
        if (ReferenceEquals(this, obj)) return true;
        // The exact type check keeps a subclass instance from being equal to an Ad.
        if (obj.GetType() != GetType()) return false;
        return Equals((Ad) obj);
      }

      public override int GetHashCode() {
        unchecked {
          // The network is cast to int and multiplied by 397, then XORed with the value's hash;
          // unchecked lets the product wrap.
          return ((int) network * 397) ^ EqualityComparer<A>.Default.GetHashCode(value);
        }
      }

      /// <summary>
      /// object.Equals handles nulls before calling the override, so comparing with null does not
      /// throw.
      /// </summary>
      public static bool operator ==(Ad left, Ad right) => Equals(left, right);
      public static bool operator !=(Ad left, Ad right) => !Equals(left, right);
    }
  }
}
