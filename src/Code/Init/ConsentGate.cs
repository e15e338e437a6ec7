/*
 * Shows the consent screen: Init activates it, fills in the product name, opens the privacy policy
 * or terms of use through Application.OpenURL when those buttons are clicked, and hands the
 * continue button's clicks to the caller as continueClicked without acting on them itself.
 */
using com.beltelor.CalroRa.Components;
using com.beltelor.CalroRa.Reactive;
using UnityEngine;
using UnityEngine.UI;
using JetBrains.Annotations;

namespace Code.Init {
  public class ConsentGate : MonoBehaviour {
		public class Init {
			public readonly com.beltelor.CalroRa.Reactive.IObservable<com.beltelor.CalroRa.Functional.Unit> continueClicked;

			public Init(ConsentGate binding) {
				binding.gameObject.SetActive(true);
				binding.gameName.text = GeneratedBuildInfo.productName;
				continueClicked = binding._continue.onClick;

				binding.privacyPolicy.onClick.subscribe(_ => {
					Application.OpenURL(PRIVACY_POLICY_LINK);
				});

				binding.termsOfService.onClick.subscribe(_ => {
					Application.OpenURL(TERMS_OF_USE_LINK);
				});
			}


		}

		[NotNull, SerializeField] private UIClickForwarder privacyPolicy;
		[NotNull, SerializeField] private UIClickForwarder termsOfService;
    [NotNull, SerializeField] private UIClickForwarder _continue;
    [NotNull, SerializeField] private Text gameName;

    public static readonly string PRIVACY_POLICY_LINK = "http://studio.example/KidsPrivacyPolicy.html";
		public static readonly string TERMS_OF_USE_LINK = "http://studio.example/KidsTermOfUse.html";
	}
}
