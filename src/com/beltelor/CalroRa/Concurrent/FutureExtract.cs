using com.beltelor.CalroRa.Functional;

namespace com.beltelor.CalroRa.Concurrent {
  public static class FutureOptionExts {
    /// <summary>
    /// None at once when there is no future, else the future's value when it comes.
    /// </summary>
    public static Future<Option<A>> extract<A>(this Option<Future<A>> opt) =>
      opt.isSome ? opt.get.map(a => F.some(a)) : Future.successful(Option<A>.None);
  }
}
