using System.Collections;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Logger;

namespace com.beltelor.LORVARELGame.Analytics {
  /// <summary>
  /// Posts each event to the collector as a signed request; the result completes with whether
  /// the collector took it (a failure is logged).
  /// </summary>
  public class LORVARELAnalyticsCrunchyReporter
    : LORVARELAnalyticsPipelineStage<ICrunchyEvent, LazyVal<Future<bool>>> {
    readonly CrunchyParams crunchyParams;
    readonly ILog log;

    public LORVARELAnalyticsCrunchyReporter(CrunchyParams crunchyParams, ILog log) {
      this.crunchyParams = crunchyParams;
      this.log = log;
    }

    public LazyVal<Future<bool>> report(ICrunchyEvent data) {
      var request = CrunchyRequest.build(crunchyParams, data.crunchy);
      if (log.isVerbose()) log.verbose($"Sending {request}");
      var result = Future<bool>.async(out var promise);
      ASync.StartCoroutine(send(request, promise));
      return F.lazy(result);
    }

    IEnumerator send(CrunchyRequest request, Promise<bool> promise) {
      var www = request.send();
      yield return www;
      if (www.error != null && log.isError()) log.error($"Collector refused {request}: {www.error}");
      promise.complete(www.error == null);
    }
  }
}
