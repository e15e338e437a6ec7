using System;
using com.beltelor.CalroRa.Concurrent;

namespace com.beltelor.CalroRa.Functional {
  public static partial class F {
    /// <summary>
    /// The first function, then the second on its result.
    /// </summary>
    public static Fn<B> andThen<A, B>(Fn<A> first, Fn<A, B> then) => () => then(first());

    /// <summary>
    /// Throws the exception; for expressions that must give an A.
    /// </summary>
    public static A throws<A>(Exception e) => throw e;
  }

  public static partial class OptionExts {
    /// <summary>
    /// None for null.
    /// </summary>
    public static Option<A> opt<A>(this A a) where A : class => F.opt(a);

    /// <summary>
    /// Some(a) when true, None when false.
    /// </summary>
    public static Option<A> opt<A>(this bool b, A a) => b ? F.some(a) : Option<A>.None;

    public static B fold<A, B>(this Option<A> opt, B ifEmpty, Func<A, B> ifNonEmpty) => opt.fold(ifEmpty, a => ifNonEmpty(a));
  }

  public static class EitherExts {
    public static void voidFold<A, B>(this Either<A, B> e, Act<A> onLeft, Act<B> onRight) {
      if (e.isLeft) onLeft(e.leftValue.get); else onRight(e.rightValue.get);
    }

    public static Either<A, B> asLeft<A, B>(this A a) => Either<A, B>.Left(a);
    public static Either<A, B> asRight<A, B>(this B b) => Either<A, B>.Right(b);
  }

  public static partial class LazyValExts {
    public static LazyVal<B> map<A, B>(this LazyVal<A> lazy, Func<A, B> mapper) => lazy.map(a => mapper(a));

    /// <summary>
    /// Completes once something reads the value; it does not read it itself.
    /// </summary>
    public static Future<A> asFuture<A>(this LazyVal<A> lazy) {
      if (lazy.initialized) return Future.successful(lazy.get);
      var future = Future<A>.async(out var promise);
      lazy.onComputed += a => promise.complete(a);
      return future;
    }
  }
}
