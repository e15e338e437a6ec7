using com.beltelor.CalroRa.Components;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Reactive;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Screens {
  /// <summary>
  /// Asks the player to rate the game once they have come back a few times: rate opens the
  /// store page, never stops asking, later asks again next time.
  /// </summary>
  public class RateUs : MonoBehaviour {
    [SerializeField, NotNull] UIClickForwarder rate, later, never;
    [SerializeField] int askAfterLaunches = 3;

    readonly PrefVal<int> launches = PrefVal.player.integer("rate-us-launches", 0);
    readonly PrefVal<bool> done = PrefVal.player.boolean("rate-us-done", false);

    /// <summary>
    /// Counts this launch; the dialog starts hidden.
    /// </summary>
    public void init() {
      launches.value++;
      gameObject.SetActive(false);
      rate.onClick.subscribe(_ => {
        Application.OpenURL($"market://details?id={Application.identifier}");
        close(true);
      });
      later.onClick.subscribe(_ => close(false));
      never.onClick.subscribe(_ => close(true));
    }

    /// <summary>
    /// Shows the dialog if it is time to ask, or always with force.
    /// </summary>
    public void show(bool force) {
      if (force || !done.value && launches.value >= askAfterLaunches) gameObject.SetActive(true);
    }

    void close(bool forGood) {
      if (forGood) done.value = true;
      gameObject.SetActive(false);
    }
  }
}
