// Stand-in for Unity's keyboard and pointer input: the host (a test, the Player) says which keys
// are held and where it taps.
using System.Collections.Generic;

namespace UnityEngine {
  public enum KeyCode { None = 0, Escape = 27, Space = 32, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276 }

  public static class Input {
    /// <summary>
    /// The keys held down now.
    /// </summary>
    public static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
    public static bool GetKey(KeyCode key) => held.Contains(key);

    /// <summary>
    /// The pointer, in screen pixels from the bottom left.
    /// </summary>
    public static Vector3 mousePosition { get; private set; }
    static int tapFrame = -1;
    /// <summary>
    /// True for the left button in the frame of a tap.
    /// </summary>
    public static bool GetMouseButtonDown(int button) => button == 0 && Time.frameCount == tapFrame;
    /// <summary>
    /// Host side: a tap at the point, seen in the next frame.
    /// </summary>
    public static void tap(float x, float y) {
      mousePosition = new Vector3(x, y, 0);
      tapFrame = Time.frameCount + 1;
    }
  }
}
