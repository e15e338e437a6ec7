namespace com.beltelor.CalroRa.Concurrent {
  public sealed partial class Future<A> {
    /// <summary>
    /// One that has already completed with a.
    /// </summary>
    public static Future<A> successful(A a) {
      var future = async(out var promise);
      promise.complete(a);
      return future;
    }
  }

  public static partial class Future {
    public static Future<A> successful<A>(A a) => Future<A>.successful(a);
  }
}
