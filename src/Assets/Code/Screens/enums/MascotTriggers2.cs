/*
 * Maps the five lowercase trigger names to MascotTriggers values, matching exactly and
 * case-sensitively; any other string, null included, gives None.
 */
using com.beltelor.CalroRa.Functional;

namespace Assets.Code.Screens.enums {
  public class MascotTriggers2 {
    public static Option<MascotTriggers> getEnumFromString(string name) {

      if (name == "eyes") return F.some(MascotTriggers.eyes);
      if (name == "jump") return F.some(MascotTriggers.jump);
      if (name == "sad") return F.some(MascotTriggers.sad);
      if (name == "scale") return F.some(MascotTriggers.scale);
      if (name == "talk") return F.some(MascotTriggers.talk);
      return F.none<MascotTriggers>();
    }
  }
}
