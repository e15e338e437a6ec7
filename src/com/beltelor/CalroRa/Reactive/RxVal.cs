using System;
using com.beltelor.CalroRa.Data;

namespace com.beltelor.CalroRa.Reactive {
  public static class RxValOps {
    /// <summary>Both values as a pair, pushed again whenever either changes.</summary>
    public static IRxVal<Tpl<A, B>> zip<A, B>(this IRxVal<A> a, IRxVal<B> b) {
      var zipped = RxRef.a(new Tpl<A, B>(a.value, b.value));
      a.subscribe(av => zipped.value = new Tpl<A, B>(av, b.value));
      b.subscribe(bv => zipped.value = new Tpl<A, B>(a.value, bv));
      return zipped;
    }

    /// <summary>A reactive view of the preference: starts at its value and writes every change back.</summary>
    public static IRxRef<A> toRxRef<A>(this PrefVal<A> pref) {
      var rx = RxRef.a(pref.value);
      rx.subscribe(v => pref.value = v);
      return rx;
    }
  }
}
