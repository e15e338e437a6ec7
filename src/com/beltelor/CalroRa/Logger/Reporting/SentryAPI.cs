using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Data;
using UnityEngine;
using static com.beltelor.CalroRa.Logger.ErrorReporter;

namespace com.beltelor.CalroRa.Logger.Reporting {
  /// <summary>
  /// Error reports in the form a Sentry server takes (its store API, version 7).
  /// </summary>
  public static class SentryAPI {
    public struct ApiKeys {
      public readonly string publicKey, secretKey;
      public ApiKeys(string publicKey, string secretKey) {
        this.publicKey = publicKey;
        this.secretKey = secretKey;
      }
    }

    /// <summary>
    /// Where a project's reports go: "scheme://public:secret@host[:port]/[path/]projectId".
    /// </summary>
    public struct DSN {
      public readonly Url reportingUrl;
      public readonly ApiKeys keys;
      public readonly string projectId;

      public DSN(Url reportingUrl, ApiKeys keys, string projectId) {
        this.reportingUrl = reportingUrl;
        this.keys = keys;
        this.projectId = projectId;
      }

      public override string ToString() => $"{nameof(DSN)}({reportingUrl}, public key {keys.publicKey})";

      /// <summary>
      /// The DSN, or why the text is not one.
      /// </summary>
      public static Either<string, DSN> fromDSN(string dsn) {
        if (!Uri.TryCreate(dsn, UriKind.Absolute, out var uri) || !(uri.Scheme == "http" || uri.Scheme == "https"))
          return Either<string, DSN>.Left($"'{dsn}' is not an http(s) url");
        var userInfo = uri.UserInfo.Split(':');
        if (userInfo.Length != 2 || userInfo[0] == "" || userInfo[1] == "")
          return Either<string, DSN>.Left($"'{dsn}' does not hold 'public:secret' keys");
        var path = uri.AbsolutePath.TrimEnd('/');
        var slash = path.LastIndexOf('/');
        var projectId = path.Substring(slash + 1);
        if (projectId == "") return Either<string, DSN>.Left($"'{dsn}' does not name a project");
        return Either<string, DSN>.Right(new DSN(
          new Url($"{uri.Scheme}://{uri.Authority}{path.Substring(0, slash)}/api/{projectId}/store/"),
          new ApiKeys(userInfo[0], userInfo[1]), projectId
        ));
      }
    }

    /// <summary>
    /// The game's own tags and extra values, added to every report.
    /// </summary>
    public struct ExtraData {
      public delegate void AddTag(string key, string value);
      public delegate void AddExtra(string key, string value);

      public readonly Act<AddTag> addTags;
      public readonly Act<AddExtra> addExtras;

      public ExtraData(Act<AddTag> addTags, Act<AddExtra> addExtras) {
        this.addTags = addTags;
        this.addExtras = addExtras;
      }
    }

    /// <summary>
    /// Who had the error.
    /// </summary>
    public struct UserInterface {
      public struct Id { public readonly string id; public Id(string id) { this.id = id; } }
      public struct IpAddress { public readonly string address; public IpAddress(string address) { this.address = address; } }

      public readonly These<Id, IpAddress> idOrIp;
      public readonly Option<string> userEmail, userIpAddress;
      public readonly IReadOnlyDictionary<string, string> extra;

      public UserInterface(
        These<Id, IpAddress> idOrIp, Option<string> userEmail, Option<string> userIpAddress,
        IReadOnlyDictionary<string, string> extra
      ) {
        this.idOrIp = idOrIp;
        this.userEmail = userEmail;
        this.userIpAddress = userIpAddress;
        this.extra = extra;
      }

      public Dictionary<string, string> asJson() {
        var json = new Dictionary<string, string>(extra);
        foreach (var id in idOrIp.thisValue) json["id"] = id.id;
        foreach (var ip in userIpAddress) json["ip_address"] = ip;
        foreach (var email in userEmail) json["email"] = email;
        return json;
      }
    }

    /// <summary>
    /// What every report of one game holds beside the error itself.
    /// </summary>
    public struct SendOnErrorData {
      public readonly string loggerName;
      public readonly AppInfo appInfo;
      public readonly ExtraData extraData;
      public readonly Option<UserInterface> userOpt;

      public SendOnErrorData(string loggerName, AppInfo appInfo, ExtraData extraData, Option<UserInterface> userOpt) {
        this.loggerName = loggerName;
        this.appInfo = appInfo;
        this.extraData = extraData;
        this.userOpt = userOpt;
      }

      /// <summary>
      /// Logs each error's report instead of sending it.
      /// </summary>
      public OnError createLogOnError(DSN dsn) {
        var self = this;
        return data => Log.info($"Sentry report for {dsn}: {self.message(data)}");
      }

      /// <summary>
      /// Posts each error's report to the url. With onlySendUniqueErrors, an error whose message
      /// and backtrace were already sent this run is not sent again.
      /// </summary>
      public OnError createSendOnError(Url reportingUrl, ApiKeys keys, bool onlySendUniqueErrors) {
        var self = this;
        var sent = new HashSet<string>();
        return data => {
          if (onlySendUniqueErrors && !sent.Add(data.message + "\n" + string.Join("\n", data.backtrace))) return;
          var now = DateTime.UtcNow;
          var headers = new Dictionary<string, string> {
            { "Content-Type", "application/json" },
            { "X-Sentry-Auth",
              $"Sentry sentry_version=7, sentry_client=calrora/1.0, sentry_timestamp={new DateTimeOffset(now).ToUnixTimeSeconds()}, " +
              $"sentry_key={keys.publicKey}, sentry_secret={keys.secretKey}" }
          };
          new WWW(reportingUrl.url, Encoding.UTF8.GetBytes(self.message(data, now)), headers);
        };
      }

      public string message(ErrorData data) => message(data, DateTime.UtcNow);

      string message(ErrorData data, DateTime now) {
        var tags = new Dictionary<string, string> {
          { "BundleIdentifier", appInfo.bundleIdentifier }, { "BundleVersion", appInfo.bundleVersion },
          { "ProductName", appInfo.productName }, { "ErrorType", data.errorType.ToString() }
        };
        var extra = new Dictionary<string, string>();
        extraData.addTags((k, v) => tags[k] = v);
        extraData.addExtras((k, v) => extra[k] = v);
        var report = new Dictionary<string, object> {
          { "event_id", Guid.NewGuid().ToString("N") },
          { "timestamp", now.ToString("yyyy-MM-ddTHH:mm:ss") },
          { "logger", loggerName },
          { "platform", "csharp" },
          { "level", data.errorType == LogType.Warning ? "warning" : "error" },
          { "message", data.message },
          { "release", appInfo.bundleVersion },
          { "tags", tags },
          { "extra", extra },
          { "stacktrace", new Dictionary<string, object> {
            // Sentry wants the innermost frame last.
            { "frames", data.backtrace.Reverse().Select(b => new Dictionary<string, object> {
              { "function", b.method },
              { "filename", b.fileInfo.fold("", fi => fi.file) },
              { "lineno", b.fileInfo.fold(0, fi => fi.lineNo) }
            }).ToArray() }
          } }
        };
        foreach (var user in userOpt) report["user"] = user.asJson();
        return JsonSerializer.Serialize(report);
      }
    }
  }
}
