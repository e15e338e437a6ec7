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
  }
}
