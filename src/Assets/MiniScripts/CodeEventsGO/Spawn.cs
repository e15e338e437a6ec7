/*
 * Spawns copies of one prefab when fired with a game object. targetPosition places each copy at a
 * random point in that object's 2D collider bounds when inCollidingObject is set and a collider is
 * found, and otherwise at the set transform or this object's pivot. Each copy can then be parented
 * here, scaled evenly and turned to match this object.
 */
using AdvancedInspector;
using Code.events;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.MiniScripts.CodeEventsGO
{
    [AddComponentMenu("")]
    class Spawn : CodeEventGameObject
    {
        [SerializeField] private int counToSpawnFrom = 1, counToSpawnTo = 1;

        [NotNull]
        [SerializeField]
        private GameObject toSpawn;
        [SerializeField]
        private bool scaleSpawnedObject;
        [AdvancedInspector.Inspect("scaleObject"), SerializeField]
        private float scaleTo = 1;
        [SerializeField]
        private bool inheritRotation, inObject, inCollidingObject;
        [Inspect("inObjectCollider"), Help(HelpType.Info, "If position is not set it will spawn on object pivot."), SerializeField]
        private Transform position;

        public override void onEvent(GameObject obj)
        {
            // An integer Random.Range leaves out the top bound, so 2 and 4 give two or three
            // copies.
            int toSpawnCount = Random.Range(counToSpawnFrom, counToSpawnTo);
            for (int i = 0; i < toSpawnCount; i++)
            {
                // The position is picked per copy, so with collider spawning each copy lands at
                // its own random point.
                var spawnedObject = Instantiate(toSpawn, targetPosition(obj), Quaternion.identity);

                if (inObject)
                    spawnedObject.transform.parent = this.gameObject.transform;
                if (scaleSpawnedObject)
                    spawnedObject.transform.localScale = new Vector3(scaleTo, scaleTo, scaleTo);
                if (inheritRotation)
                    spawnedObject.transform.rotation = this.transform.rotation;
            }
        }

        private Vector3 targetPosition(GameObject obj)
        {
            if (inCollidingObject)
            {
                var objCollider = obj.GetComponent<Collider2D>();
                if (objCollider)
                    return randomColliderBounds(objCollider);
            }

            return position ? position.position : this.gameObject.transform.position;
        }

        private static Vector3 randomColliderBounds(Collider2D col)
        {
            var bounds = col.bounds;
            return  new Vector3(
                Random.Range(bounds.min.x, bounds.max.x),
                Random.Range(bounds.min.y, bounds.max.y),
                Random.Range(bounds.min.z, bounds.max.z)
            );
        }

        bool scaleObject() => scaleSpawnedObject;
        /// <summary>
        /// Hides position in the inspector while spawning inside the collider.
        /// </summary>
        bool inObjectCollider() => !inCollidingObject;
    }
}
