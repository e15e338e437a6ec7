/*
 * Bundles two reactive flags, for disabling UI input and game sound, and merges a list of bundles
 * by combining each flag across all elements through RxVal.anyOf.
 */
using System.Collections.Generic;
using System.Linq;
using com.beltelor.CalroRa.Reactive;

namespace com.beltelor.LORVARELGame.AdNetworks {
  public struct AdNetworkSignals {
    /// <summary>
    /// Shared bundle with both flags built from false, for use when no network supplies signals.
    /// </summary>
    public static readonly AdNetworkSignals empty =
      new AdNetworkSignals(RxRef.a(false), RxRef.a(false));

    public readonly IRxVal<bool> disableUiInput;
    public readonly IRxVal<bool> disableGameSound;

    public AdNetworkSignals(IRxVal<bool> disableUiInput, IRxVal<bool> disableGameSound) {
      this.disableUiInput = disableUiInput;
      this.disableGameSound = disableGameSound;
    }

    public override string ToString() => $"{nameof(AdNetworkSignals)}[" +
      $"{nameof(disableUiInput)}: {disableUiInput}, " +
      $"{nameof(disableGameSound)}: {disableGameSound}" +
    "]";
  }

  public static class AdNetworkSignalsExts {
    /// <summary>
    /// The two flags are combined independently, so neither result reads the other flag.
    /// </summary>
    public static AdNetworkSignals fold(this IList<AdNetworkSignals> signals) {
      var disableGameSound =
        RxVal.anyOf(signals.Select(s => s.disableGameSound), true);
      var disableUiInput =
        RxVal.anyOf(signals.Select(s => s.disableUiInput), true);
      return new AdNetworkSignals(disableUiInput, disableGameSound);
    }
  }
}
