/*
 * Defines the value types that describe an ad waterfall. Each entry pairs a network's fetch setup
 * with its current state, and a state change produces a new entry rather than mutating the old
 * one. A debug snapshot records whether an ad is available, plus each network's state and its own
 * availability, with value equality so snapshots can be compared. Small helpers turn a bool into
 * HasAd, build an analytics reporter for ad fetch events, name fetch report states and wrap an
 * integer network priority.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Reactive;

namespace com.beltelor.LORVARELGame.AdNetworks.waterfall_controller
{
  /// <summary>
  /// Changing state never mutates an entry; withState builds a new one with the same init, so older
  /// copies keep their state.
  /// </summary>
  public struct AdWaterfallEntry<A> {
    public readonly AdWaterfallInit<A> init;
    public readonly AdWaterfallState state;

    public AdWaterfallEntry(AdWaterfallInit<A> init, AdWaterfallState state) {
      this.init = init;
      this.state = state;
    }

    public AdNetwork network {
      get { return init.network; }
    }

    /// <summary>
    /// True only for Consumed; every other waterfall state reads as not consumed.
    /// </summary>
    public bool consumed {
      get { return state == AdWaterfallState.Consumed; }
    }

    public AdWaterfallEntry<A> withState(AdWaterfallState state) {
      return new AdWaterfallEntry<A>(init, state);
    }

    public override string ToString() {
      return $"AdWaterfallEntry[{init.network}, {state}]";
    }
  }

  public static class AdWaterfallInit {
    /// <summary>
    /// A generic factory, so the type argument is inferred from adStatusChanged instead of being
    /// written out as the struct constructor needs.
    /// </summary>
    public static AdWaterfallInit<A> a<A>(
      AdNetwork network, Action startFetch, com.beltelor.CalroRa.Reactive.IObservable<IAdStatus<A>> adStatusChanged
    ) {
      return new AdWaterfallInit<A>(network, startFetch, adStatusChanged);
    }
  }

  public struct AdWaterfallInit<A> {
    public readonly AdNetwork network;
    public readonly Action startFetch;
    public readonly com.beltelor.CalroRa.Reactive.IObservable<IAdStatus<A>> adStatusChanged;

    public AdWaterfallInit(
      AdNetwork network, Action startFetch, com.beltelor.CalroRa.Reactive.IObservable<IAdStatus<A>> adStatusChanged
    ) {
      this.network = network;
      this.startFetch = startFetch;
      this.adStatusChanged = adStatusChanged;
    }
  }

  public static class HasAd_ {
    public static HasAd asHasAd(this bool b) {
      return b ? HasAd.HasAd : HasAd.NoAd;
    }
  }

  /// <summary>
  /// A debugging snapshot: whether an ad is available, plus for each network either its waterfall
  /// state or its network state, and its own HasAd.
  /// </summary>
  public struct DebugState<A> : IEquatable<DebugState<A>> {
    public readonly bool hasAd;
    public readonly ImmutableList<
      Tpl<AdNetwork, Either<AdWaterfallState, IAdNetworkState<A>>, HasAd>
    > waterfall;

    public bool Equals(DebugState<A> other) {
      // Lists built separately but holding equal elements in the same order compare equal, since
      // SequenceEqual checks the elements, not the list references.
      return hasAd == other.hasAd && waterfall.SequenceEqual(other.waterfall);
    }

    public override bool Equals(object obj) {
      if (obj == null) return false;
      return obj is DebugState<A> && Equals((DebugState<A>) obj);
    }

    /// <summary>
    /// For a two-element list the element part is h1*31 + h2, so reordering changes the hash just
    /// as it changes Equals.
    /// </summary>
    public override int GetHashCode() {
      unchecked {
        // bool true hashes to 1 and false to 0, so hasAd adds 397 or 0 before the xor. The list
        // hashes by its elements, as Equals compares them.
        return (hasAd.GetHashCode()*397) ^
               (waterfall != null ? waterfall.Aggregate(0, (h, e) => h * 31 + e.GetHashCode()) : 0);
      }
    }

    public static bool operator ==(DebugState<A> left, DebugState<A> right) {
      return left.Equals(right);
    }

    public static bool operator !=(DebugState<A> left, DebugState<A> right) {
      return !left.Equals(right);
    }

    public DebugState(bool hasAd, ImmutableList<
      Tpl<AdNetwork, Either<AdWaterfallState, IAdNetworkState<A>>, HasAd>
    > waterfall) {
      this.hasAd = hasAd;
      this.waterfall = waterfall;
    }

    public override string ToString() {
      return $"DebugState[\n{nameof(hasAd)}: {hasAd},\n{waterfall.mkStringEnum("\n")}\n]";
    }
  }

  public static class AdFetchReport_ {
    /// <summary>
    /// Each call of the returned reporter sends one fetch event, built from its two arguments and
    /// the ad type captured here.
    /// </summary>
    public static AdFetchReport create(
      Analytics.LORVARELAnalytics analytics,
      AdType type
    ) {
      return new AdFetchReport((n, state) =>
        analytics.report(new Analytics.AE_LORVARELAds_AdFetch(n, type, state))
      );
    }
  }

  public static class AdFetchReportState_ {
    /// <summary>
    /// Maps each listed fetch report state to its name; any other value goes to F.matchErr.
    /// </summary>
    public static readonly CalroRa.Data.typeclasses.Str<AdFetchReportState> str =
      new CalroRa.Data.typeclasses.Str.LambdaStr<AdFetchReportState>(a => {
        switch (a) {
          case AdFetchReportState.Start: return "Start";
          case AdFetchReportState.Delayed: return "Delayed";
          case AdFetchReportState.Done: return "Done";
          case AdFetchReportState.Fail: return "Fail";
          case AdFetchReportState.NoFill: return "NoFill";
          case AdFetchReportState.AdExpired: return "AdExpired";
          case AdFetchReportState.IllegalStateSwitch: return "IllegalStateSwitch";
          default: return F.matchErr<string>(nameof(AdFetchReportState), a.ToString());
        }
      });
  }

  public struct AdNetworkPriority : IEquatable<AdNetworkPriority> {
    /// <summary>
    /// Equality and hashing use only this number, so priorities with the same value are
    /// interchangeable, for example as dictionary keys.
    /// </summary>
    public readonly int priority;

    public AdNetworkPriority(
      int priority
    ) {
      this.priority = priority;
    }

    public bool Equals(AdNetworkPriority other) {
      return priority == other.priority;
    }

    public override bool Equals(object obj) {
      if (obj == null) return false;
      return obj is AdNetworkPriority && Equals((AdNetworkPriority) obj);
    }

    public override int GetHashCode() {
      return priority;
    }

    public static bool operator ==(AdNetworkPriority left, AdNetworkPriority right) {
      return left.Equals(right);
    }

    public static bool operator !=(AdNetworkPriority left, AdNetworkPriority right) {
      return !left.Equals(right);
    }

    public override string ToString() => $"{nameof(AdNetworkPriority)}({priority})";
  }
}
