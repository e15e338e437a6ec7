using System;
using System.Collections.Generic;
using Assets.Code.Screens.Bindings;
using com.beltelor.CalroRa.dispose;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Reactive;
using UnityEngine;

namespace Assets.Code.Screens.Dialog {
  /// <summary>
  /// A dialog over the game with a text and one or two buttons. A button closes the dialog, then
  /// runs its action.
  /// </summary>
  public static class ModalDialog {
    public enum ButtonColor { ORANGE, GREEN }

    public static Color color(this ButtonColor c) =>
      c == ButtonColor.GREEN ? new Color(0.3f, 0.8f, 0.2f) : new Color(1f, 0.55f, 0f);

    /// <summary>
    /// What a button does after closing its dialog.
    /// </summary>
    public abstract class ButtonAction {
      internal abstract void run();
    }

    /// <summary>
    /// Nothing more than closing.
    /// </summary>
    public class BA_Close : ButtonAction {
      public static readonly BA_Close instance = new BA_Close();
      internal override void run() { }
    }

    public class BA_Code : ButtonAction {
      readonly Action code;
      public BA_Code(Action code) { this.code = code; }
      internal override void run() => code();
    }

    public class ButtonData {
      public readonly string text;
      public readonly ButtonColor color;
      public readonly ButtonAction action;

      public ButtonData(string text, ButtonColor color, ButtonAction action = null) {
        this.text = text;
        this.color = color;
        this.action = action ?? BA_Close.instance;
      }
    }

    public static DialogBinding run(string text, These<ButtonData, ButtonData> buttons, DialogPool pool) =>
      show(pool, text, Option<string>.None, list(buttons, b => (b.text, b.color, _ => b.action)));

    internal static List<(string, ButtonColor, Fn<string, ButtonAction>)> list<B>(
      These<B, B> buttons, Fn<B, (string, ButtonColor, Fn<string, ButtonAction>)> f
    ) {
      var all = new List<(string, ButtonColor, Fn<string, ButtonAction>)>();
      foreach (var b in buttons.thisValue) all.Add(f(b));
      foreach (var b in buttons.thatValue) all.Add(f(b));
      return all;
    }

    /// <summary>
    /// A dialog from the pool; with a placeholder, it takes text input that the buttons get.
    /// </summary>
    internal static DialogBinding show(
      DialogPool pool, string text, Option<string> placeholder,
      List<(string text, ButtonColor color, Fn<string, ButtonAction> action)> buttons
    ) {
      var dialog = pool.borrow();
      var tracker = new DisposableTracker();
      dialog.text.text = text;
      dialog.input.gameObject.SetActive(placeholder.isSome);
      dialog.input.text = "";
      foreach (var p in placeholder) if (dialog.input.placeholder is UnityEngine.UI.Text t) t.text = p;
      for (var i = 0; i < dialog.buttons.Length; i++) {
        var button = dialog.buttons[i];
        button.gameObject.SetActive(i < buttons.Count);
        if (i >= buttons.Count) continue;
        var data = buttons[i];
        button.label.text = data.text;
        button.background.color = data.color.color();
        tracker.track(button.onClick.subscribe(_ => {
          var input = dialog.input.text;
          tracker.Dispose();
          pool.release(dialog);
          data.action(input).run();
        }));
      }
      return dialog;
    }
  }

  /// <summary>
  /// A dialog asking for text; each button gets what was typed.
  /// </summary>
  public static class ModalInputDialog {
    public class ButtonData {
      public readonly string text;
      public readonly ModalDialog.ButtonColor color;
      public readonly Fn<string, ModalDialog.ButtonAction> action;

      public ButtonData(string text, ModalDialog.ButtonColor color, Fn<string, ModalDialog.ButtonAction> action = null) {
        this.text = text;
        this.color = color;
        this.action = action ?? (_ => ModalDialog.BA_Close.instance);
      }
    }

    public static DialogBinding runInput(
      string text, string placeholder, These<ButtonData, ButtonData> buttons, DialogPool pool
    ) => ModalDialog.show(pool, text, placeholder.some(), ModalDialog.list(buttons, b => (b.text, b.color, b.action)));
  }

  /// <summary>
  /// Dialogs made once from the prefab and reused, on the foreground canvas.
  /// </summary>
  public class DialogPool {
    readonly Transform parent;
    readonly DialogBinding prefab;
    readonly Stack<DialogBinding> free = new Stack<DialogBinding>();

    public DialogPool(Transform parent, DialogBinding prefab) {
      this.parent = parent;
      this.prefab = prefab;
    }

    public DialogBinding borrow() {
      var dialog = free.Count > 0 ? free.Pop() : UnityEngine.Object.Instantiate(prefab, parent, false);
      dialog.gameObject.SetActive(true);
      return dialog;
    }

    public void release(DialogBinding dialog) {
      dialog.gameObject.SetActive(false);
      free.Push(dialog);
    }
  }
}
