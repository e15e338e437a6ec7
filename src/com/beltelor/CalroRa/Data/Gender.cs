using System;
using com.beltelor.CalroRa.Data.typeclasses;
using com.beltelor.CalroRa.Functional;

namespace com.beltelor.CalroRa.Data {
  public enum Gender : byte { Boy, Girl }

  public static class Gender_ {
    public static readonly Str<Gender> str = new Str.LambdaStr<Gender>(g => {
      switch (g) {
        case Gender.Boy: return "boy";
        case Gender.Girl: return "girl";
        default: return F.matchErr<string>(nameof(Gender), g.ToString());
      }
    });

    /// <summary>
    /// Stored as the enum's number; a number that is no gender reads as None.
    /// </summary>
    public static readonly ISerializedRW<Gender> serializedRW = SerializedRW.map(
      SerializedRW.uShort, u => Enum.IsDefined(typeof(Gender), (byte) u) ? F.some((Gender) u) : Option<Gender>.None,
      g => (ushort) g
    );
  }
}
