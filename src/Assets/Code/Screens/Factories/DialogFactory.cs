using Assets.Code.Screens.Bindings;
using Assets.Code.Screens.Dialog;
using com.beltelor.CalroRa.Functional;
using UnityEngine;

namespace Assets.Code.Screens.Factories {
  /// <summary>
  /// Makes the game's dialogs on the foreground canvas.
  /// </summary>
  public class DialogFactory {
    public readonly DialogPool pool;

    public DialogFactory(Component canvasForeground, DialogBinding dialogPrefab) {
      pool = new DialogPool(canvasForeground.transform, dialogPrefab);
    }

    /// <summary>
    /// A text and one button that closes it.
    /// </summary>
    public DialogBinding createShortInfo(string text, string buttonText, ModalDialog.ButtonColor color) =>
      ModalDialog.run(text, new ModalDialog.ButtonData(buttonText, color).thiz().t<ModalDialog.ButtonData>(), pool);
  }
}
