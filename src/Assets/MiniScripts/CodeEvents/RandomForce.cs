/*
 * When fired, pushes a Rigidbody2D with a random force whose x and y are each picked between the
 * matching parts of from and to. It tries the assigned body first and then one on this object, and
 * if neither exists it logs an error that names the object's hierarchy.
 */
using AdvancedInspector;
using Code.events;
using UnityEngine;

namespace Assets.MiniScripts.CodeEvents
{
    [AddComponentMenu("")]
    class RandomForce : CodeEvent
    {
        [SerializeField] private Vector2 from;
        [SerializeField] private Vector2 to;
        [Help(HelpType.Info, "If not set, will use this game object Rigidbody2D to apply force."), SerializeField]
        Rigidbody2D forceToApply;

        public override void onEvent()
        {
            if (TryApplyForce(forceToApply)) return;
            var rb = gameObject.GetComponent<Rigidbody2D>();
            if (TryApplyForce(rb)) return;
            Debug.LogError("No RigidBody2D found on object: \n" + GetRecursiveNameOfGameObject(gameObject) + ".");
        }

        bool TryApplyForce(Rigidbody2D rb)
        {
            if (!rb) return false;
            rb.AddForce(RandomForceToBody(from, to));
            return true;
        }

        Vector2 RandomForceToBody(Vector2 from, Vector2 to) => 
            new Vector2(Random.Range(from.x, to.x), Random.Range(from.y, to.y));

        /// <summary>
        /// Walks up through the parents and gives a chain such as Wheel &lt;- Bike &lt;- Level.
        /// </summary>
        string GetRecursiveNameOfGameObject(GameObject go) => 
            go.name + (go.transform.parent ? " <- " + GetRecursiveNameOfGameObject(go.transform.parent.gameObject) : "");
    }
}
