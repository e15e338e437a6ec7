using System;
using System.Collections;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Functional;
using UnityEngine;

namespace com.beltelor.CalroRa.Configuration {
  /// <summary>
  /// Fetches config text over HTTP. A fetch is the request and its outcome; the outcome completes
  /// on the frame loop.
  /// </summary>
  public static class ConfigFetcher {
    /// <summary>
    /// The URL fetched, and the one to name in reports.
    /// </summary>
    public struct Urls {
      public readonly Uri fetchUrl, reportUrl;

      public Urls(Uri fetchUrl, Uri reportUrl) {
        this.fetchUrl = fetchUrl;
        this.reportUrl = reportUrl;
      }

      public override string ToString() =>
        $"{nameof(Urls)}(fetch: {fetchUrl.OriginalString}, report: {reportUrl.OriginalString})";
    }

    /// <summary>
    /// Starts the request; the outcome is the finished WWW, or a ConfigWWWError.
    /// </summary>
    public static Tpl<WWW, Future<Either<ConfigFetchError, WWW>>> fetch(Urls urls) {
      var www = new WWW(urls.fetchUrl.OriginalString);
      var future = Future<Either<ConfigFetchError, WWW>>.async(out var promise);
      ASync.StartCoroutine(waitFor(www, promise));
      return F.t(www, future);
    }

    static IEnumerator waitFor(WWW www, Promise<Either<ConfigFetchError, WWW>> promise) {
      yield return www;
      promise.tryComplete(
        string.IsNullOrEmpty(www.error)
          ? Either<ConfigFetchError, WWW>.Right(www)
          : Either<ConfigFetchError, WWW>.Left(new ConfigWWWError(www.error))
      );
    }

    /// <summary>
    /// The outcome becomes a ConfigTimeoutError, and the request is aborted, if it is not there
    /// within the timeout (real time, counted by the frame loop).
    /// </summary>
    public static Tpl<WWW, Future<Either<ConfigFetchError, WWW>>> withTimeout(
      this Tpl<WWW, Future<Either<ConfigFetchError, WWW>>> fetch, Duration timeout
    ) {
      var future = Future<Either<ConfigFetchError, WWW>>.async(out var promise);
      fetch._2.onComplete(e => promise.tryComplete(e));
      ASync.WithDelay(timeout.seconds, () => {
        if (promise.tryComplete(Either<ConfigFetchError, WWW>.Left(new ConfigTimeoutError(timeout))))
          fetch._1.Dispose();
      }, timeScale: TimeScale.Realtime);
      return F.t(fetch._1, future);
    }

    /// <summary>
    /// A successful outcome fails unless the response has the header with that value.
    /// </summary>
    public static Tpl<WWW, Future<Either<ConfigFetchError, WWW>>> checkingServerHeader(
      this Tpl<WWW, Future<Either<ConfigFetchError, WWW>>> fetch, string header, string expected
    ) => F.t(fetch._1, fetch._2.map(e => e.flatMapRight(www =>
      www.responseHeaders.TryGetValue(header, out var actual) && actual == expected
        ? Either<ConfigFetchError, WWW>.Right(www)
        : Either<ConfigFetchError, WWW>.Left(new ConfigServerHeaderError(header, expected, F.opt(actual)))
    )));

    /// <summary>
    /// The response's text.
    /// </summary>
    public static Future<Either<ConfigFetchError, string>> content(Future<Either<ConfigFetchError, WWW>> fetch) =>
      fetch.map(e => e.mapRight(www => www.text));
  }

  public abstract class ConfigFetchError { }

  /// <summary>
  /// The request failed: no connection, an HTTP error status, aborted.
  /// </summary>
  public sealed class ConfigWWWError : ConfigFetchError {
    public readonly string error;

    public ConfigWWWError(string error) { this.error = error; }

    public override string ToString() => $"{nameof(ConfigWWWError)}({error})";
  }

  public sealed class ConfigTimeoutError : ConfigFetchError {
    public readonly Duration timeout;

    public ConfigTimeoutError(Duration timeout) { this.timeout = timeout; }

    public override string ToString() => $"{nameof(ConfigTimeoutError)}({timeout})";
  }

  /// <summary>
  /// The response came from a server without the expected header value.
  /// </summary>
  public sealed class ConfigServerHeaderError : ConfigFetchError {
    public readonly string header, expected;
    public readonly Option<string> actual;

    public ConfigServerHeaderError(string header, string expected, Option<string> actual) {
      this.header = header;
      this.expected = expected;
      this.actual = actual;
    }

    public override string ToString() =>
      $"{nameof(ConfigServerHeaderError)}({header}: expected '{expected}', got {actual})";
  }
}
