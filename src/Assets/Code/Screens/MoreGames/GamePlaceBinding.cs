using com.beltelor.CalroRa.Components;
using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Reactive;
using com.beltelor.LORVARELGame.Configuration;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.MoreGames {
  /// <summary>
  /// A place for one promoted game: its logo, a badge while it is new; a click opens its store page.
  /// </summary>
  public class GamePlaceBinding : MonoBehaviour {
    [SerializeField, NotNull] UIClickForwarder button;
    [SerializeField, NotNull] Image logo;
    [SerializeField, NotNull] GameObject newBadge;

    public class Init {
      public readonly GamePlaceBinding backing;
      public readonly XPromoGridButtonStatefulSettings settings;
      public XPromoGameLogo gameLogo => settings.gameLogo;
      /// <summary>
      /// Clicks, after the store page is opened.
      /// </summary>
      public IObservable<Unit> clicked => backing.button.onClick;

      public Init(GamePlaceBinding backing, XPromoGridButtonStatefulSettings settings) {
        this.backing = backing;
        this.settings = settings;
        backing.newBadge.SetActive(settings.isNew.value);
        gameLogo.textureFtr.onComplete(texture => backing.logo.replaceSpriteTexture(texture));
        backing.button.onClick.subscribe(_ => Application.OpenURL(settings.gridButtonSettings.storeUrl));
      }
    }
  }
}
