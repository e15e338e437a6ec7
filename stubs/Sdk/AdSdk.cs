// Shared core of the ad SDK stand-ins in stubs/Sdk/<vendor> and the ad bridges in stubs/Java:
// there is no ad server. A load answers a frame later, loaded unless a test named the vendor or
// the ad unit in noFill; a show answers shown at once and closed after showSeconds of frame time.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sdk {
  public static class AdSdk {
    /// <summary>
    /// Vendors and ad unit ids that have no ad to give; a test fills it.
    /// </summary>
    public static readonly HashSet<string> noFill = new HashSet<string>();
    /// <summary>
    /// How long a shown ad stays on screen.
    /// </summary>
    public static float showSeconds = 1;

    public static bool fills(string vendor, string unit) => !noFill.Contains(vendor) && !noFill.Contains(unit ?? "");

    /// <summary>
    /// Runs the action at the end of a frame, once that much frame time has passed.
    /// </summary>
    public static void after(float seconds, Action action) {
      var at = Time.unscaledTime + seconds;
      Action tick = null;
      tick = () => {
        if (Time.unscaledTime < at) return;
        Engine.onFrameEnd -= tick;
        action();
      };
      Engine.onFrameEnd += tick;
    }
  }

  /// <summary>
  /// One ad of one vendor: loaded, then shown once.
  /// </summary>
  public class AdUnit {
    public readonly string vendor, id;
    public bool loaded { get; private set; }

    public AdUnit(string vendor, string id = "") {
      this.vendor = vendor;
      this.id = id;
    }

    /// <summary>
    /// The answer comes a frame later: true when loaded.
    /// </summary>
    public void load(Action<bool> answer) => AdSdk.after(0, () => {
      loaded = AdSdk.fills(vendor, id);
      answer(loaded);
    });

    /// <summary>
    /// False when there is nothing loaded to show.
    /// </summary>
    public bool show(Action shown, Action closed) {
      if (!loaded) return false;
      loaded = false;
      shown();
      AdSdk.after(AdSdk.showSeconds, closed);
      return true;
    }
  }
}
