/*
 * When fired, spawns one prefab at the set transform or at this object's pivot and gives every
 * SpriteRenderer in the copy, its own root included, the sprite this object shows at that moment.
 * The renderer is fetched on Start, so a firing before Start, or on an object without a renderer,
 * skips copying the sprite.
 */
using AdvancedInspector;
using Code.events;
using com.beltelor.CalroRa.Components.Interfaces;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.MiniScripts.CodeEvents
{
    [AddComponentMenu("")]
    class SpawnInheriteSprite : CodeEvent, IMB_Start
    {
        [NotNull, SerializeField]
        private GameObject toSpawn;
        [SerializeField]
        bool inObject;
        [Help(HelpType.Info, "If position is not set it will spawn on object pivot."), SerializeField]
        private Transform position;

        SpriteRenderer _sr;

        public void Start()
        {
            _sr = gameObject.GetComponent<SpriteRenderer>();
        }

        public override void onEvent()
        {
            var spawnedObject = Instantiate(toSpawn, position == null ? gameObject.transform.position : position.position, Quaternion.identity);
            if (inObject)
                spawnedObject.transform.parent = this.gameObject.transform;

            if (_sr == null)
                return;
            var childrenSRs = spawnedObject.GetComponentsInChildren<SpriteRenderer>();
            foreach (var sr in childrenSRs)
            {
                sr.sprite = _sr.sprite;
            }
        }
    }
}
