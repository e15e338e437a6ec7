/*
 * When fired, instantiates a random number of copies of one prefab at the set transform or at this
 * object's pivot, then can parent them here, give them a uniform scale and copy this object's
 * rotation.
 */
using AdvancedInspector;
using Code.events;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.MiniScripts.CodeEvents
{
    [AddComponentMenu("")]
    public class Spawn : CodeEvent
    {
        [SerializeField] private int counToSpawnFrom = 1, counToSpawnTo = 1;

        [NotNull, SerializeField]
        private GameObject toSpawn;
        [SerializeField]
        private bool scaleSpawnedObject;
        [AdvancedInspector.Inspect("scaleObject"), SerializeField]
        private float scaleTo = 1;
        [SerializeField]
        private bool inheritRotation;
        [SerializeField]
        private bool inObject;
        [Help(HelpType.Info, "If position is not set it will spawn on object pivot."), SerializeField]
        private Transform position;

        public override void onEvent()
        {
            // The upper bound is left out, as for any integer Random.Range: 1 and 3 give one or
            // two copies, and the defaults 1 and 1 give exactly one.
            int toSpawnCount = Random.Range(counToSpawnFrom, counToSpawnTo);
            for (int i = 0; i < toSpawnCount; i++)
            {
                var spawnPosition = position ? position.position : this.gameObject.transform.position;
                var spawnedObject = Instantiate(toSpawn, spawnPosition, Quaternion.identity);

                if (inObject)
                    spawnedObject.transform.parent = this.gameObject.transform;
                if (scaleSpawnedObject)
                    spawnedObject.transform.localScale = new Vector3(scaleTo, scaleTo, scaleTo);
                // Sets the world rotation, so the copy matches this object whether it was parented
                // or not.
                if (inheritRotation)
                    spawnedObject.transform.rotation = this.transform.rotation;
            }
        }

        bool scaleObject() => scaleSpawnedObject;
    }
}
