using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace com.beltelor.CalroRa.Concurrent {
  public static partial class Future {
    /// <summary>
    /// Completes with the first of the futures to complete.
    /// </summary>
    public static Future<A> firstOf<A>(IEnumerable<Future<A>> futures) {
      var result = Future<A>.async(out var promise);
      foreach (var f in futures) f.onComplete(a => promise.tryComplete(a));
      return result;
    }
  }

  public static class WaitForFuture {
    /// <summary>
    /// A coroutine yield that waits until the future completes.
    /// </summary>
    public static CustomYieldInstruction coroutineWait<A>(Future<A> future) =>
      new WaitWhile(() => future.value.isNone);
  }
}
