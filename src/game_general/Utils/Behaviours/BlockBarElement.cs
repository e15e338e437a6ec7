/*
 * One block of a bar. Setting value fills its image and sets its color. Reaching exactly full or
 * exactly empty calls the activate or deactivate hook for subclasses.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game_general.Utils.Behaviours {
  public class BlockBarElement : MonoBehaviour {
    public Image bar;
    [Header("Optional")]
	  public Image background;
    [System.NonSerialized]
    public Color inactiveColor;
    [System.NonSerialized]
    public Color activeColor;
    /// <summary>
    /// Starts at -1, so the first value of 0 or 1 always calls its hook.
    /// </summary>
    float _value = -1;
	  
    public float value {
      set {
        // Without a background, an empty block is drawn fully filled in the inactive color instead
        // of disappearing.
        if (value == 0 && background == null) {
          bar.fillAmount = 1;
          bar.color = inactiveColor;
        }
        else {
          bar.fillAmount = value;
          bar.color = activeColor;
        }

        // Only exactly 0 and 1 count; a partial value leaves the last hook in effect.
        if (value == 1 && _value != 1) activate();
        else if (value == 0 && _value != 0) deactivate();
        _value = value;
      }
    }

    public Color backgroundColor {
      // Without a background, reading gives white and writing is ignored.
      get { return background == null ? Color.white : background.color; }
      set {
        if (background != null) {
          background.color = value;
        }
      }
    }

    protected virtual void activate() {}
    protected virtual void deactivate() {}
  }
}
