using System;
using System.Security.Cryptography;
using System.Text;
using com.beltelor.CalroRa.Data.typeclasses;

namespace com.beltelor.Cryptography {
  /// <summary>
  /// A digest of some bytes, shown as lower-case hex.
  /// </summary>
  public struct CryptoHash : IStr {
    public enum Kind : byte { MD5, SHA1, SHA256 }

    public readonly Kind kind;
    readonly byte[] bytes;

    CryptoHash(Kind kind, byte[] bytes) {
      this.kind = kind;
      this.bytes = bytes;
    }

    public static CryptoHash calculate(byte[] data, Kind kind) {
      switch (kind) {
        case Kind.MD5: return new CryptoHash(kind, MD5.HashData(data));
        case Kind.SHA1: return new CryptoHash(kind, SHA1.HashData(data));
        default: return new CryptoHash(kind, SHA256.HashData(data));
      }
    }

    /// <summary>
    /// The digest of the string's UTF-8 bytes.
    /// </summary>
    public static CryptoHash calculate(string data, Kind kind = Kind.SHA256) =>
      calculate(Encoding.UTF8.GetBytes(data), kind);

    public string asString() => Convert.ToHexString(bytes).ToLowerInvariant();

    public override string ToString() => $"{nameof(CryptoHash)}({kind}: {asString()})";
  }
}
