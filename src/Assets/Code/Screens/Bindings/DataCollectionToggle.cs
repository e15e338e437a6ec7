using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Factories;
using com.beltelor.CalroRa.Components;
using com.beltelor.CalroRa.Reactive;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Screens.Bindings {
  /// <summary>
  /// The player's yes or no to data collection, kept in Settings.userAllowsDataCollection.
  /// </summary>
  public class DataCollectionToggle : MonoBehaviour {
    [SerializeField, NotNull] UIClickForwarder toggle;
    [SerializeField, NotNull] GameObject checkmark;

    public class Init {
      /// <summary>
      /// Each click flips the setting; the data monetization reads it at start-up, so a dialog says
      /// the change comes with the next start.
      /// </summary>
      public Init(DataCollectionToggle backing, DialogFactory dialogFactory) {
        var setting = Settings.userAllowsDataCollection;
        setting.subscribe(allowed => backing.checkmark.SetActive(allowed));
        backing.toggle.onClick.subscribe(_ => {
          setting.value = !setting.value;
          dialogFactory.createShortInfo(
            "Your choice applies the next time the game starts.", "OK", ModalDialog.ButtonColor.GREEN
          );
        });
      }
    }
  }
}
