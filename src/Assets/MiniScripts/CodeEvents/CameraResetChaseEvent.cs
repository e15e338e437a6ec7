/*
 * When fired, asks each entry enumerated from PlayScreen.instance to end its chase over the
 * serialized duration, which defaults to 0.
 */
using Code.events;
using Assets.Code.Screens.PlayScreen;
using Assets.Code.Screens.PlayScreen.Init;
using UnityEngine;

namespace Assets.MiniScripts.CodeEvents
{
    [AddComponentMenu("")]
    public class CameraResetChaseEvent : CodeEvent
    {
        [SerializeField] private float duration;

        public override void onEvent()
        {
            foreach (var levelInit in PlayScreen.instance)
                levelInit.resetChase(duration);
        }
    }
}
