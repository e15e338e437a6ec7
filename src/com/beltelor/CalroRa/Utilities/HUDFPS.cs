using UnityEngine;
using UnityEngine.UI;

namespace com.beltelor.CalroRa.Utilities {
  /// <summary>
  /// An on-screen frames-per-second meter, averaged over each half second of real time.
  /// </summary>
  public class HUDFPS : MonoBehaviour {
    const float INTERVAL = 0.5f;

    Text text;
    float elapsed;
    int frames;

    public static HUDFPS create() {
      var go = new GameObject(nameof(HUDFPS));
      DontDestroyOnLoad(go);
      go.AddComponent<Canvas>();
      var hud = go.AddComponent<HUDFPS>();
      hud.text = go.AddComponent<Text>();
      return hud;
    }

    void Update() {
      elapsed += Time.unscaledDeltaTime;
      frames++;
      if (elapsed < INTERVAL) return;
      text.text = $"{frames / elapsed:F1} FPS";
      elapsed = 0;
      frames = 0;
    }
  }
}
