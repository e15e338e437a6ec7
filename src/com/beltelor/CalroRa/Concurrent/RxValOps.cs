using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Reactive;

namespace com.beltelor.CalroRa.Concurrent {
  /// <summary>
  /// An IRxVal made from a getter of its value and its subscribe function.
  /// </summary>
  class RxValFn<A> : IRxVal<A> {
    readonly Fn<A> get;
    readonly Fn<IObserver<A>, ISubscription> onSubscribe;
    public RxValFn(Fn<A> get, Fn<IObserver<A>, ISubscription> onSubscribe) { this.get = get; this.onSubscribe = onSubscribe; }
    public A value => get();
    public ISubscription subscribe(IObserver<A> observer) => onSubscribe(observer);
  }

  /// <summary>
  /// Values made from other values; each follows its sources while it is subscribed.
  /// </summary>
  public static class RxValOps {
    /// <summary>
    /// Both values together; a change of either pushes the pair.
    /// </summary>
    public static IRxVal<System.Tpl<A, B>> zip<A, B>(IRxVal<A> a, IRxVal<B> b) =>
      new RxValFn<System.Tpl<A, B>>(() => F.t(a.value, b.value), o => {
        var started = false;
        var sa = a.subscribe(_ => { if (started) o.push(F.t(a.value, b.value)); });
        started = true;
        var sb = b.subscribe(_ => o.push(F.t(a.value, b.value)));
        return new Subscription(() => { sa.unsubscribe(); sb.unsubscribe(); });
      });

    /// <summary>
    /// Follows the value that f gives for the current content; None while there is none.
    /// </summary>
    public static IRxVal<Option<B>> optFlatMap<A, B>(this IRxVal<Option<A>> src, Fn<A, IRxVal<Option<B>>> f) =>
      new RxValFn<Option<B>>(() => src.value.fold(Option<B>.None, a => f(a).value), o => {
        ISubscription inner = null;
        var outer = src.subscribe(opt => {
          inner?.unsubscribe();
          inner = null;
          if (opt.isSome) inner = f(opt.get).subscribe(o.push);
          else o.push(Option<B>.None);
        });
        return new Subscription(() => { outer.unsubscribe(); inner?.unsubscribe(); });
      });

    /// <summary>
    /// The value inside, or a constant None when there is none.
    /// </summary>
    public static IRxVal<Option<A>> extract<A>(this Option<IRxVal<A>> opt) =>
      opt.fold(() => RxRef.a(Option<A>.None), rx => rx.map(F.some));

    extension<A>(IRxRef<A> rx) {
      /// <summary>
      /// The same value, read-only.
      /// </summary>
      public IRxVal<A> asVal => rx;
    }
  }
}
