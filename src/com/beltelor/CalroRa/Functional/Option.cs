using System;
using System.Collections.Generic;

namespace com.beltelor.CalroRa.Functional {
  /// <summary>
  /// A value that may be missing. Enumerates its value, if any, so foreach runs 0 or 1 times.
  /// </summary>
  public struct Option<A> : IEquatable<Option<A>> {
    /// <summary>
    /// Same as a default Option&lt;A&gt;: a zeroed option is None.
    /// </summary>
    public static readonly Option<A> None = new Option<A>();

    readonly A value;
    public readonly bool isSome;

    public Option(A value) {
      this.value = value;
      isSome = true;
    }

    public bool isNone => !isSome;
    public bool isDefined => isSome;

    public A get {
      get {
        if (isSome) return value;
        throw new InvalidOperationException("#get on None!");
      }
    }

    /// <summary>
    /// Gives default(A) on None instead of throwing.
    /// </summary>
    public A __unsafeGetValue => value;

    public A getOrElse(A orElse) => isSome ? value : orElse;
    public A getOrElse(Fn<A> orElse) => isSome ? value : orElse();
    public Option<B> map<B>(Fn<A, B> mapper) => isSome ? new Option<B>(mapper(value)) : Option<B>.None;
    public Option<B> flatMap<B>(Fn<A, Option<B>> mapper) => isSome ? mapper(value) : Option<B>.None;
    public Option<A> filter(Fn<A, bool> predicate) => isSome && predicate(value) ? this : None;
    public bool exists(Fn<A, bool> predicate) => isSome && predicate(value);
    public B fold<B>(B ifEmpty, Fn<A, B> ifNonEmpty) => isSome ? ifNonEmpty(value) : ifEmpty;
    public B fold<B>(Fn<B> ifEmpty, Fn<A, B> ifNonEmpty) => isSome ? ifNonEmpty(value) : ifEmpty();
    public void voidFold(Action ifEmpty, Act<A> ifNonEmpty) {
      if (isSome) ifNonEmpty(value); else ifEmpty();
    }

    public IEnumerator<A> GetEnumerator() {
      if (isSome) yield return value;
    }

    /// <summary>
    /// All Nones are equal; two Somes compare with the default equality of A.
    /// </summary>
    public bool Equals(Option<A> other) =>
      isSome == other.isSome && (isNone || EqualityComparer<A>.Default.Equals(value, other.value));
    public override bool Equals(object obj) => obj is Option<A> o && Equals(o);
    /// <summary>
    /// Some(0) of an int and None share hash 0; Equals tells them apart.
    /// </summary>
    public override int GetHashCode() => isSome ? EqualityComparer<A>.Default.GetHashCode(value) : 0;
    /// <summary>
    /// With ||: the first option that is Some; the second is not evaluated then.
    /// </summary>
    public static Option<A> operator |(Option<A> a, Option<A> b) => a.isSome ? a : b;
    /// <summary>
    /// Needed for || to use |: a Some on the left ends the expression.
    /// </summary>
    public static bool operator true(Option<A> o) => o.isSome;
    public static bool operator false(Option<A> o) => o.isNone;

    public override string ToString() => isSome ? $"Some({value})" : "None";

    /// <summary>
    /// Both values, when both are there.
    /// </summary>
    public Option<Tpl<A, B>> zip<B>(Option<B> other) =>
      isSome && other.isSome ? new Option<Tpl<A, B>>(F.t(value, other.value)) : Option<Tpl<A, B>>.None;
  }

  public static partial class OptionExts {
    public static Option<A> some<A>(this A a) => new Option<A>(a);
  }
}
