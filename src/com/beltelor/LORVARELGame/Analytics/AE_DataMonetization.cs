/*
 * Builds a "data-monetization" analytics event from an advertising ID and, unless the user opted
 * out, the system user agent and hashed e-mail addresses. createForAndroid decides whether an
 * event exists at all and whether its Data part is filled. crunchy then flattens the event into
 * key/value pairs.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.Cryptography;
using com.beltelor.CalroRa.Android.Bindings.com.google.android.gms.ads.identifier;
using com.beltelor.CalroRa.Data.typeclasses;
using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.Functional;

namespace com.beltelor.LORVARELGame.Analytics {
  public class AE_DataMonetization : IAnalyticsEvent, ICrunchyEvent {
    public static Option<AE_DataMonetization> createForAndroid(
      AdvertisingIdClientInfo adInfo, bool optedOut, ImmutableArray<string> emails,
      Option<string> userAgent
    ) {
      // No event is made when the platform limits ad tracking or the e-mail list is empty. Opting
      // out still yields an event, but with no Data, so only the ID and its kind are sent.
      if (adInfo.limitAdTrackingEnabled || emails.IsEmpty) return Option<AE_DataMonetization>.None;
      return new AE_DataMonetization(
        adInfo.id, IdKind.ADID, optedOut
          ? Option<Data>.None
          : new Data(userAgent, emails.map(HashedEmail.fromEmail)).some()
      ).some();
    }
    
    public enum IdKind : byte { IDFA, ADID }
    /// <summary>
    /// Unknown values throw ArgumentOutOfRangeException here, unlike the Kind_ mappers of the other
    /// events, which go through F.matchErr.
    /// </summary>
    public static class IdKind_ {
      public static readonly Str<IdKind> str = new Str.LambdaStr<IdKind>(k => {
        switch (k) {
          case IdKind.IDFA: return "idfa";
          case IdKind.ADID: return "adid";
          default: throw new ArgumentOutOfRangeException(nameof(k), k, null);
        }
      });
    }

    public struct HashedEmail : IStr {
      public readonly CryptoHash md5, sha1, sha256;

      public HashedEmail(CryptoHash md5, CryptoHash sha1, CryptoHash sha256) {
        this.md5 = md5;
        this.sha1 = sha1;
        this.sha256 = sha256;
      }

      /// <summary>
      /// Joins the three hashes with '|' in MD5, SHA-1, SHA-256 order.
      /// </summary>
      public string asString() => $"{md5.s()}|{sha1.s()}|{sha256.s()}";

      public static HashedEmail fromEmail(string email) {
        var bytes = System.Text.Encoding.UTF8.GetBytes(email.Trim().ToLowerInvariant());
        return new HashedEmail(
          CryptoHash.calculate(bytes, CryptoHash.Kind.MD5),
          CryptoHash.calculate(bytes, CryptoHash.Kind.SHA1),
          CryptoHash.calculate(bytes, CryptoHash.Kind.SHA256)
        );
      }
    }

    public struct Data {
      public readonly Option<string> systemUserAgent;
      public readonly ImmutableArray<HashedEmail> hashedEmails;

      public Data(Option<string> systemUserAgent, ImmutableArray<HashedEmail> hashedEmails) {
        this.systemUserAgent = systemUserAgent;
        this.hashedEmails = hashedEmails;
      }
    }

    public readonly string id;
    public readonly IdKind idKind;
    public readonly Option<Data> data;

    public AE_DataMonetization(string id, IdKind idKind, Option<Data> data) {
      this.id = id;
      this.idKind = idKind;
      this.data = data;
    }

    /// <summary>
    /// opted_out is derived from data being None, not from a stored flag, so an event constructed
    /// directly with no Data also reports true. The builder keeps a list of pairs, which lets
    /// "hashed_emails" repeat: two addresses give two entries with the same key.
    /// </summary>
    public CrunchyData crunchy { get {
      return new CrunchyData(
        "data-monetization", CrunchyData.emptyParams,
        CrunchyData.newBuilder()
        .addAnd(F.kv("id", id))
        .addAnd(F.kv("id_kind", idKind.s(IdKind_.str)))
        .addAnd(F.kv("opted_out", data.isNone.s()))
        .addOptAnd(data.flatMap(_ => _.systemUserAgent.map(agent => F.kv("system_ua", agent))))
        .addRangeAnd(
          data.asEnum().SelectMany(_ => 
            _.hashedEmails.map(he => F.kv("hashed_emails", he.s()))
          )
        ).ToImmutable()
      );
    } }
  }
}
