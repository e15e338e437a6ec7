using System;
using com.beltelor.CalroRa.Components;
using com.beltelor.CalroRa.Reactive;
using com.beltelor.LORVARELGame.Analytics;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Screens {
  /// <summary>
  /// A button that opens a panel of links to the studio's social pages.
  /// </summary>
  public class SocialBinding : MonoBehaviour {
    [Serializable] public struct Link {
      public UIClickForwarder button;
      public string url;
    }

    [SerializeField, NotNull] UIClickForwarder toggle;
    [SerializeField, NotNull] GameObject panel;
    [SerializeField, NotNull] Link[] links;

    public class Init {
      readonly SocialBinding backing;
      public bool socialOpened => backing.panel.activeSelf;

      /// <summary>
      /// Puts a copy of the prefab on parent, its panel closed.
      /// </summary>
      public Init(SocialBinding prefab, Transform parent, LORVARELAnalytics analytics) {
        backing = UnityEngine.Object.Instantiate(prefab);
        backing.transform.SetParent(parent, false);
        backing.panel.SetActive(false);
        backing.toggle.onClick.subscribe(_ => changeState());
        foreach (var link in backing.links) {
          var url = link.url;
          link.button.onClick.subscribe(_ => StartScreen.openUrl(url, analytics));
        }
      }

      /// <summary>
      /// Opens the panel if closed, closes it if open.
      /// </summary>
      public void changeState() => backing.panel.SetActive(!socialOpened);
    }
  }
}
