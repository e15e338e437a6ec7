/*
 * Wires the About screen's prefab controls to behaviour. The nested Init takes the serialized
 * AboutScreen and subscribes to its three click forwarders: two open external pages with
 * Application.OpenURL, and one pushes a back event into the shared screen event stream. It also
 * decides from the player's age whether the data collection toggle is shown, and passes that
 * toggle to its own Init together with the dialog factory.
 */
using Assets.Code.Screens.Bindings;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using Code.Init;
using com.beltelor.CalroRa.Components;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Reactive;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Screens
{
  public class AboutScreen : ScreenBehaviour
  {
    [SerializeField, NotNull] UIClickForwarder close;
    [SerializeField, NotNull] UIClickForwarder termsOfService;
    [SerializeField, NotNull] UIClickForwarder privacyPolicy;

    [SerializeField, NotNull] DataCollectionToggle dataCollection;

    /// <summary>
    /// Private, so code outside the class cannot create the component with new.
    /// </summary>
    AboutScreen() { }

    public class Init : DefaultScreen
    {
      readonly AboutScreen backing;

      public Init(
        AboutScreen backing, IObserver<ScreenEvent> eventStream, Age playerAge,
        DialogFactory dialogFactory
      ) : base(ScreensEnum.About)
      {
        this.backing = backing;

        backing.privacyPolicy.onClick.subscribe(_ =>
          Application.OpenURL(ConsentGate.PRIVACY_POLICY_LINK)
        );
        backing.termsOfService.onClick.subscribe(_ =>
          Application.OpenURL(ConsentGate.TERMS_OF_USE_LINK)
        );
        
        backing.close.onClick.subscribe(_ =>
          eventStream.push(ScreenEventBackClicked.default_)
        );

        // When data collection is not allowed for this age, the toggle is hidden rather than
        // removed, and its Init below still runs either way.
        backing.dataCollection.gameObject.SetActive(Settings.dataCollectionAllowed(playerAge));
        new DataCollectionToggle.Init(backing.dataCollection, dialogFactory).forSideEffects();
      }

      public override GameObject gameObject => backing.gameObject;
    }
  }
}
