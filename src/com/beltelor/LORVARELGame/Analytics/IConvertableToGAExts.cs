/*
 * Dispatches a GA-convertible value to a GA client by testing it against five narrower interfaces
 * in turn: single events, event lists, app views, single timings and timing lists.
 */
using com.beltelor.GoogleAnalytics;
using com.beltelor.CalroRa.Functional;

namespace com.beltelor.LORVARELGame.Analytics {
  public static class IConvertableToGAExts {
    public static void submit(this IConvertableToGA convertable, IGAClient client) {
      foreach (var evt in F.opt(convertable as IConvertableToGAEvent))
        client.Event(evt.toGA());
      // The checks are independent of each other, so a value that implements several interfaces
      // sends every matching conversion, in this order.
      foreach (var evts in F.opt(convertable as IConvertableToGAEvents))
      foreach (var evt in evts.toGA())
        client.Event(evt);
      foreach (var appView in F.opt(convertable as IConvertableToGAAppView))
        client.AppView(appView.toGA());
      foreach (var timing in F.opt(convertable as IConvertableToGATiming))
        client.Timing(timing.toGA());
      foreach (var timings in F.opt(convertable as IConvertableToGATimings))
      foreach (var timing in timings.toGA())
        client.Timing(timing);
    }
  }
}
