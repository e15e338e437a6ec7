/*
 * When fired, hands each entry enumerated from PlayScreen.instance a rotation offset along with
 * the duration and DOTween ease to apply it over; the defaults are one second and linear easing.
 */
using Assets.Code.Screens.PlayScreen;
using Assets.Code.Screens.PlayScreen.Init;
using Code.events;
using DG.Tweening;
using UnityEngine;

namespace Assets.MiniScripts.CodeEvents
{
    [AddComponentMenu("")]
    class CameraRotationOffsetOverTime : CodeEvent
    {
        [SerializeField] private Vector3 rotation;
        [SerializeField] private float duration = 1;
        [SerializeField] private Ease easeType = Ease.Linear;

        public override void onEvent()
        {
            foreach (var levelInit in PlayScreen.instance)
                levelInit.setRotationOffset(rotation, duration, easeType);
        }
    }
}
