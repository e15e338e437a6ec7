using com.beltelor.CalroRa.Components;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.Bindings {
  /// <summary>
  /// A modal dialog's parts: its text, a text field for input dialogs, two buttons.
  /// </summary>
  public class DialogBinding : MonoBehaviour {
    [NotNull] public Text text;
    [NotNull] public InputField input;
    /// <summary>
    /// The first button, then the second.
    /// </summary>
    [NotNull] public DialogButtonBinding[] buttons;
  }

  public class DialogButtonBinding : UIClickForwarder {
    [NotNull] public Text label;
    [NotNull] public Image background;
  }
}
