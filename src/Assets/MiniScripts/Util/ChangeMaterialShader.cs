/*
 * When ChangeShader is called, swaps the shader on the renderer's material for the serialized one.
 * Start caches the renderer, so the call must come after Start.
 */
using com.beltelor.CalroRa.Components.Interfaces;
using UnityEngine;

namespace Assets.MiniScripts.Util {
  [RequireComponent(typeof(Renderer))]
  class ChangeMaterialShader : MonoBehaviour, IMB_Start {
    [SerializeField]
    private Shader shader;
    private Renderer rend;

    public void Start() {
      rend = gameObject.GetComponent<Renderer>();
    }

    public void ChangeShader() {
      rend.material.shader = shader;
    }
  }
}
