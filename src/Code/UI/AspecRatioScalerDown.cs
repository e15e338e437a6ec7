/*
 * After the base scaler has run, shrinks the target further whenever its vertical scale is below
 * 1.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Code.UI {
    public class AspecRatioScalerDown : AspectRatioScalerNew {
        [SerializeField] private float scaleGradiantStrength = 0.9f;

        protected override void OnRectTransformDimensionsChange() {
            base.OnRectTransformDimensionsChange();
            // Example: with strength 0.9, a scale of 0.8 becomes 0.72 on every axis; a scale of 1
            // or more is left unchanged.
            target.localScale = target.localScale * (target.localScale.y < 1 ? scaleGradiantStrength : 1);
        }
    }
}
