/*
 * When fired, finds every active ReferenceEvent in the scene and invokes the code event of each
 * one whose ID matches, so a single ID can trigger several listeners.
 */
using Assets.Code.Screens.PlayScreen;
using Assets.MiniScripts.Util;
using Code.events;
using UnityEngine;

namespace Assets.MiniScripts.CodeEvents
{
    [AddComponentMenu("")]
    class DoReferenceEvent : CodeEvent
    {
        [SerializeField] int ID;

        public override void onEvent()
        {
            var events = FindObjectsOfType<ReferenceEvent>();
            foreach (var item in events)
                if (item.ID == ID)
                    item.codeEvent.invoke();
        }
    }
}
