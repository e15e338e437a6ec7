// Stand-in for PacketZoom's Android plugin (a network accelerator the game can route its requests
// through). Nothing is routed here; it keeps whether it was started and with which app id.
namespace com.beltelor.LORVARELGame.utilities.packetzoom {
  public static class PZAndroid {
    public static bool debugLogs { get; private set; }
    public static string appId { get; private set; }

    public static void EnableDebugLogs() => debugLogs = true;
    public static void Init(string appId, string apiKey) => PZAndroid.appId = appId;
  }
}
