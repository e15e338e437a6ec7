/*
 * When fired, asks each entry enumerated from PlayScreen.instance to chase the set transform with
 * the serialized duration and zoom; zoom defaults to -40 and duration to 0.
 */
using JetBrains.Annotations;
using Code.events;
using Assets.Code.Screens.PlayScreen;
using Assets.Code.Screens.PlayScreen.Init;
using UnityEngine;

namespace Assets.MiniScripts.CodeEvents
{
    [AddComponentMenu("")]
    public class CameraChaseEvent : CodeEvent
    {
        [NotNull, SerializeField]
        private Transform transformToChase;
        [SerializeField]
        private float zoom = -40f, duration;

        public override void onEvent()
        {
            foreach (var levelInit in PlayScreen.instance) 
                levelInit.setChase(transformToChase, duration, zoom);
        }
    }
}
