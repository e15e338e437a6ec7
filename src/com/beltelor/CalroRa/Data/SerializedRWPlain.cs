using System;
using com.beltelor.CalroRa.Functional;

namespace com.beltelor.CalroRa.Data {
  public static partial class SerializedRW {
    public static readonly ISerializedRW<ushort> uShort =
      new Lambda<ushort>((w, u) => w.Write(u), r => F.some(r.ReadUInt16()));

    public static readonly ISerializedRW<byte> byte_ =
      new Lambda<byte>((w, b) => w.Write(b), r => F.some(r.ReadByte()));

    /// <summary>
    /// Kept with its kind (local, UTC or unspecified).
    /// </summary>
    public static readonly ISerializedRW<DateTime> dateTime =
      new Lambda<DateTime>((w, d) => w.Write(d.ToBinary()), r => F.some(DateTime.FromBinary(r.ReadInt64())));

    /// <summary>
    /// Stored as A; reading gives None when deserializeMapper throws.
    /// </summary>
    public static ISerializedRW<B> mapTry<A, B>(
      this ISerializedRW<A> rw, Fn<A, B> deserializeMapper, Fn<B, A> serializeMapper
    ) => map(rw, a => {
      try { return F.some(deserializeMapper(a)); }
      catch (Exception) { return Option<B>.None; }
    }, serializeMapper);
  }
}
