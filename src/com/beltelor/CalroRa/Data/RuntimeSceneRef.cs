using System;
using UnityEngine;

namespace com.beltelor.CalroRa.Data {
  /// <summary>
  /// A scene picked in the inspector, kept by name for loading at run time.
  /// </summary>
  [Serializable]
  public class RuntimeSceneRef {
    [SerializeField] string _sceneName = "";
    public string sceneName => _sceneName;

    public RuntimeSceneRef() { }
    public RuntimeSceneRef(string sceneName) { _sceneName = sceneName; }
  }
}
