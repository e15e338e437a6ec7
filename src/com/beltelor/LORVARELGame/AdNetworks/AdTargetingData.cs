/*
 * Holds an optional gender and an optional age for ad targeting, either of which may be absent.
 */
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Functional;

namespace com.beltelor.LORVARELGame.AdNetworks {
  public struct AdTargetingData {
    public readonly Option<Gender> gender;
    public readonly Option<Age> age;

    public AdTargetingData(Option<Gender> gender, Option<Age> age) {
      this.gender = gender;
      this.age = age;
    }
  }
}
