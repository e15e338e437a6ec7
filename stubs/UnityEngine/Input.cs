// Stand-in for Unity's keyboard input: the host (a test, the Player) says which keys are held.
using System.Collections.Generic;

namespace UnityEngine {
  public enum KeyCode { None = 0, Escape = 27, Space = 32, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276 }

  public static class Input {
    /// <summary>The keys held down now.</summary>
    public static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
    public static bool GetKey(KeyCode key) => held.Contains(key);
  }
}
