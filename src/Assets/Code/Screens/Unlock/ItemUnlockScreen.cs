using Assets.Code.Screens.enums;
using com.beltelor.CalroRa.Components;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Reactive;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Screens.Unlock {
  /// <summary>
  /// A screen offering one item for sale: buy and close.
  /// </summary>
  public class ItemUnlockScreen : ScreenBehaviour {
    [SerializeField, NotNull] UIClickForwarder buy;
    [SerializeField, NotNull] UIClickForwarder close;

    public class Init : DefaultScreen {
      readonly ItemUnlockScreen backing;

      public Init(ItemUnlockScreen backing, ScreensEnum screen) : base(screen) {
        this.backing = backing;
      }

      /// <summary>
      /// The player asks to buy; the store is the controller's.
      /// </summary>
      public IObservable<Unit> buyClicked => backing.buy.onClick;
      public IObservable<Unit> closeClicked => backing.close.onClick;

      public override GameObject gameObject => backing.gameObject;
    }
  }
}
