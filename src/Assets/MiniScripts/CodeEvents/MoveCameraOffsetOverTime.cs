/*
 * When fired, gives each entry enumerated from PlayScreen.instance a new custom camera offset and
 * the time to reach it, packed in CameraOffsetData.
 */
using Assets.Code.Screens.PlayScreen;
using Assets.Code.Screens.PlayScreen.Init;
using Code.events;
using UnityEngine;

namespace Assets.MiniScripts.CodeEvents
{
    [AddComponentMenu("")]
    class MoveCameraOffsetOverTime : CodeEvent
    {
        [SerializeField] private Vector3 offset;
        [SerializeField] private float duration = 1;

        public override void onEvent()
        {
            foreach (var levelInit in PlayScreen.instance)
                levelInit.customCameraOffset = new CameraOffsetData(offset, duration);
        }
    }

    /// <summary>
    /// Pairs a target offset with a duration; as a struct it is copied by value to each receiver.
    /// </summary>
    public struct CameraOffsetData
    {
        public Vector3 offset;
        public float duration;
        public CameraOffsetData(Vector3 offset, float duration)
        {
            this.offset = offset;
            this.duration = duration;
        }
    }
}
