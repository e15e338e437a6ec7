using System;
using System.Collections.Generic;
using com.beltelor.CalroRa.Reactive;

namespace com.beltelor.CalroRa.dispose {
  /// <summary>
  /// Keeps subscriptions and ends them all on Dispose.
  /// </summary>
  public class DisposableTracker : IDisposable {
    readonly List<ISubscription> subscriptions = new List<ISubscription>();

    public void track(ISubscription subscription) => subscriptions.Add(subscription);
    public void track(IDisposable disposable) => subscriptions.Add(new Subscription(disposable.Dispose));

    public void Dispose() {
      foreach (var s in subscriptions) s.unsubscribe();
      subscriptions.Clear();
    }
  }
}
