using System;
using com.beltelor.CalroRa.Data;

namespace com.beltelor.CalroRa.Reactive {
  public static class RxValExts {
    /// <summary>
    /// Both values as a pair, as RxValOps.zip gives them.
    /// </summary>
    public static IRxVal<Tpl<A, B>> zip<A, B>(this IRxVal<A> a, IRxVal<B> b) => Concurrent.RxValOps.zip(a, b);

    /// <summary>
    /// A reactive view of the preference: starts at its value and writes every change back.
    /// </summary>
    public static IRxRef<A> toRxRef<A>(this PrefVal<A> pref) {
      var rx = RxRef.a(pref.value);
      rx.subscribe(v => pref.value = v);
      return rx;
    }
  }
}
