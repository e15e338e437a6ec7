/*
 * When fired with a game object, writes that object's name to the Unity console at the chosen
 * level: log, warning or error.
 */
using Code.events;
using UnityEngine;

namespace Assets.MiniScripts.CodeEventsGO
{
    class LogCollidingObjectName : CodeEventGameObject
    {
        public enum LogType { Messege, Warning, Error }

        [SerializeField]
        LogType logType;

        public override void onEvent(GameObject go)
        {
            switch (logType)
            {
                case LogType.Messege:
                    Debug.Log(go.name); break;
                case LogType.Warning:
                    Debug.LogWarning(go.name); break;
                case LogType.Error:
                    Debug.LogError(go.name); break;
            }
        }
    }
}
