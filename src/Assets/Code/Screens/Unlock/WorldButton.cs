using Assets.Code.Models;
using com.beltelor.CalroRa.Components;
using com.beltelor.CalroRa.Data.typeclasses;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.Unlock {
  /// <summary>
  /// A world on the world select screen: its number, and a lock while it is closed.
  /// </summary>
  public class WorldButton : UIClickForwarder {
    [SerializeField, NotNull] Text label;
    [SerializeField, NotNull] GameObject locked;

    public void setIndex(int number) => label.text = number.s();
    public void setWorld(WorldModel world) => locked.SetActive(!world.unlocked.value);
  }
}
