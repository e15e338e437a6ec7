using System.Collections;
using com.beltelor.CalroRa.Functional;

namespace com.beltelor.CalroRa.Concurrent {
  public static partial class ASync {
    /// <summary>
    /// Calls f once a frame, from the next frame on, until it returns false.
    /// </summary>
    public static Coroutine EveryFrame(Fn<bool> f) => StartCoroutine(everyFrame(f));

    static IEnumerator everyFrame(Fn<bool> f) {
      do yield return null; while (f());
    }
  }
}
