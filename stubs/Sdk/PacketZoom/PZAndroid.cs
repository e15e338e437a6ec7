// Stand-in for PacketZoom's Android plugin (a network accelerator the game can route its requests
// through). Nothing is routed here.
namespace com.beltelor.LORVARELGame.utilities.packetzoom {
  public static class PZAndroid {
    public static void EnableDebugLogs() { }
    public static void Init(string appId, string apiKey) { }
  }
}
