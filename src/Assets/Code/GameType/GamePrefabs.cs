/*
 * Holds the menu camera position and the back button, dialog and pause prefabs a game type uses.
 */
using Assets.Code.Screens;
using Assets.Code.Screens.Bindings;
using UnityEngine;

namespace Assets.Code.GameType {
  public class GamePrefabs : MonoBehaviour {
    public Vector3 menuCameraPosition = new Vector3(0, 0, -20);

    public RectTransform backButton;
    public DialogBinding dialogPrefab;
    public PausePanelBinding pausePrefab;
  }
}
