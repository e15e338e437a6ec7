using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using com.beltelor.Cryptography;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Data.typeclasses;
using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Logger;
using JetBrains.Annotations;

namespace com.beltelor.LORVARELGame.Analytics {
  public struct CrunchyVersion : IEquatable<CrunchyVersion>, IStr {
    /// <summary>
    /// Version 5 unless a caller supplies another.
    /// </summary>
    public static readonly CrunchyVersion default_ = new CrunchyVersion(5);

    public readonly uint version;
    public CrunchyVersion(uint version) { this.version = version; }

    public bool Equals(CrunchyVersion other) { return version == other.version; }
    public override bool Equals(object obj) {
      if (ReferenceEquals(null, obj)) return false;
      return obj is CrunchyVersion && Equals((CrunchyVersion) obj);
    }
    /// <summary>
    /// Versions above int.MaxValue map to negative hash codes through this cast.
    /// </summary>
    public override int GetHashCode() { return (int) version; }
    public static bool operator ==(CrunchyVersion left, CrunchyVersion right) { return left.Equals(right); }
    public static bool operator !=(CrunchyVersion left, CrunchyVersion right) { return !left.Equals(right); }
    public override string ToString() => $"{nameof(CrunchyVersion)}({version})";
    /// <summary>
    /// Gives only the digits, for example "5", whereas ToString gives "CrunchyVersion(5)".
    /// </summary>
    public string asString() => version.ToString();
  }
  public struct CrunchyParams {
    public readonly CrunchyVersion version;
    public readonly Url collectorUrl;
    public readonly string appName;
    public readonly string userId;
    public readonly Option<string> deviceCountryCode;
    public readonly Option<string> gameVariantName;
    /// <summary>
    /// This is a future, so the experiment name can arrive after the parameters are built. build
    /// reads it without waiting.
    /// </summary>
    public readonly Future<Option<string>> experimentName;
    public CrunchyParams(
      CrunchyVersion version, Url collectorUrl, string appName, string userId,
      Option<string> deviceCountryCode, Option<string> gameVariantName, 
      Future<Option<string>> experimentName
    ) {
      this.version = version;
      this.collectorUrl = collectorUrl;
      this.appName = appName;
      this.userId = userId;
      this.deviceCountryCode = deviceCountryCode;
      this.gameVariantName = gameVariantName;
      this.experimentName = experimentName;
    }
  }

  public static class CrunchyHelpers {
    /// <summary>
    /// Renders a missing ad network as "no-fill" and a present one by its AdNetwork_ name.
    /// </summary>
    public static readonly Str<Option<AdNetworks.AdNetwork>> networkOptStr = 
      new Str.LambdaStr<Option<AdNetworks.AdNetwork>>(o => o.fold("no-fill", a => AdNetworks.AdNetwork_.name(a)));
  }

  public struct CrunchyRequest {
    public readonly Url url;
    public readonly CryptoHash authKey;
    public readonly ImmutableArray<KeyValuePair<string, string>> postData;
    public CrunchyRequest(Url url, CryptoHash authKey, ImmutableArray<KeyValuePair<string, string>> postData) {
      this.url = url;
      this.authKey = authKey;
      this.postData = postData;
    }

    public override string ToString() {
      return 
        $"{nameof(CrunchyRequest)}[" +
          $"{url}, " +
          $"{nameof(authKey)}: {authKey}, " +
          $"{nameof(postData)}: {postData.mkStringEnum(", ", "[", "]")}" +
        "]";
    }

    public UnityEngine.WWW send() {
      var form = new UnityEngine.WWWForm();
      // This makes www do a POST.
      form.AddField("PO", "ST");
      foreach(var p in postData)
        form.AddField(p.Key, p.Value);
      // Starts from the form's own headers so the content type set by WWWForm is kept, then adds
      // the auth header.
      var headers = form.headers;
      headers["X-Crunchy-Auth"] = authKey.s();
      return new UnityEngine.WWW(url.s(), form.data, headers);
    }

    public static CrunchyRequest build(CrunchyParams p, CrunchyData data) {
      // Event-specific parameters come first, then the fixed ones in this order. The auth hash
      // below covers the final string, so reordering or adding keys changes the key.
      var qp = CalroRa.Net.QueryString.build(data.queryParams);
      qp.append("crunchy_ver", p.version.s());
      qp.append("app", p.appName);
      qp.append("user-id", p.userId);
      foreach (var gameVariantName in p.gameVariantName)
        qp.append("game-variant", gameVariantName);
      foreach (var deviceCountryCode in p.deviceCountryCode)
        qp.append("device-country", deviceCountryCode);
      // Only a name already held by the future's value is appended. The future is not awaited, so
      // an experiment assigned later appears only in later requests.
      foreach (var experimentName in p.experimentName.value.flatten())
        qp.append("ab-test-name", experimentName);
      var queryString = qp.queryString;

      // For example, type "dconsole" yields collectorUrl/evt/dconsole?<query string>.
      var url = p.collectorUrl / $"evt/{data.type.s()}?{queryString.s()}";

      // The hashed string is the base64 of the version, the query and the app name joined by
      // semicolons, for example "5;<query>;salt=<app>" for version 5.
      var authKey = CryptoHash.calculate(
        $@"{p.version.s()};{queryString.s()};salt={p.appName.s()}".toBase64()
      );
      return new CrunchyRequest(url, authKey, data.postParams);
    }
  }
}
