/*
 * Copies a SpriteRenderer's color into the vertex color of the Ferr2D terrain on the same object
 * and rebuilds the terrain. Awake caches the terrain and its original color so that RestoreColor
 * can put it back. OnEnable applies the sprite color once, and the update setting chooses whether
 * it is re-applied every frame, every physics step or never.
 */
using com.beltelor.CalroRa.Components.Interfaces;
using UnityEngine;

namespace Assets.MiniScripts.Util {
  [RequireComponent(typeof(Ferr2DT_PathTerrain))]
  class FerTerrainColorFromSprite : MonoBehaviour, IMB_Update, IMB_OnEnable, IMB_Awake, IMB_FixedUpdate {
    public enum UpdateType {
      None,
      FixedUpdate,
      Update
    }

    [SerializeField]
    private UpdateType update = UpdateType.None;

    [SerializeField]
    private SpriteRenderer colorFromSprite;

    private Ferr2DT_PathTerrain fer;
    private Color startColor;

    public void Awake() {
      fer = gameObject.GetComponent<Ferr2DT_PathTerrain>();
      startColor = fer.vertexColor;
    }

    public void OnEnable() {
      ChangeColor(colorFromSprite.color);
    }

    public void RestoreColor() {
      ChangeColor(startColor);
    }

    private void ChangeColor(Color col) {
      fer.vertexColor = col;
      // The terrain is rebuilt after each change so the new vertex color takes effect. In Update
      // or FixedUpdate mode, this rebuild runs on every tick.
      fer.Build(true);
    }

    private string GetRecursiveNameOfGameObject(GameObject go) {
      // Walks up the parents, giving for example "Child <- Parent <- Root".
      return go.name + (go.transform.parent ? " <- " + GetRecursiveNameOfGameObject(go.transform.parent.gameObject) : "");
    }

    // Update is called once per frame
    public void Update() {
      if (update == UpdateType.Update)
        ChangeColor(colorFromSprite.color);
    }

    public void FixedUpdate() {
      if (update == UpdateType.FixedUpdate)
        ChangeColor(colorFromSprite.color);
    }
  }
}
