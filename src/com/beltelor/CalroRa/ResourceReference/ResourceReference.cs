using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Filesystem;
using com.beltelor.CalroRa.Functional;
using UnityEngine;

namespace com.beltelor.CalroRa.ResourceReference {
  public static class ResourceReference {
    /// <summary>
    /// The request, and its asset once loaded (Left when there is none at the path).
    /// </summary>
    public static System.Tpl<ResourceRequest, Future<Either<string, A>>> loadAsync<A>(PathStr path) where A : Object {
      var request = Resources.LoadAsync<A>(path.unityPath);
      var future = Future<Either<string, A>>.async(out var promise);
      ASync.StartCoroutine(wait());
      System.Collections.IEnumerator wait() {
        yield return request;
        promise.complete(request.asset is A a
          ? Either<string, A>.Right(a) : Either<string, A>.Left($"No {typeof(A).Name} at resource path '{path.unityPath}'"));
      }
      return F.t(request, future);
    }
  }
}
