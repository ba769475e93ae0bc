// Part of the stand-in for the Unity engine: Rigidbody2D and the results of 2D casts, plus the few 3D
// physics types that the scripts name (no 3D physics runs).
namespace UnityEngine
{
    public enum CollisionDetectionMode2D
    {
        None,
        Discrete,
        Continuous
    }

    public enum RigidbodyInterpolation2D
    {
        None,
        Interpolate,
        Extrapolate
    }

    // Physics2D.Step moves it by its velocity (with gravity, and out of solid colliders, unless kinematic).
    public class Rigidbody2D : Component
    {
        private Vector2 linearVelocity;
        private float spin;
        [System.NonSerialized] internal bool sleeping;

        // A velocity that is not zero wakes the body, as in Unity.
        public Vector2 velocity
        {
            get { return linearVelocity; }
            set
            {
                linearVelocity = value;
                sleeping &= value.x == 0f && value.y == 0f;
            }
        }

        public float angularVelocity
        {
            get { return spin; }
            set
            {
                spin = value;
                sleeping &= value == 0f;
            }
        }

        public float gravityScale { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public CollisionDetectionMode2D collisionDetectionMode { get; set; } = CollisionDetectionMode2D.Discrete;
        public RigidbodyInterpolation2D interpolation { get; set; }

        public Vector2 position
        {
            get { return transform.position; }
            // Setting it moves the transform at once in this stub; in Unity the transform follows
            // the body only after the next physics step.
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        // A sleeping body keeps still until something wakes it; falling asleep stops it, as in Box2D.
        public void Sleep()
        {
            linearVelocity = Vector2.zero;
            spin = 0f;
            sleeping = true;
        }

        public void WakeUp()
        {
            sleeping = false;
        }
    }

    public struct RaycastHit2D
    {
        internal RaycastHit2D(Collider2D collider, Vector2 point, Vector2 normal, float distance, float fraction) : this()
        {
            this.collider = collider;
            this.point = point;
            this.normal = normal;
            this.distance = distance;
            this.fraction = fraction;
        }

        public Collider2D collider { get; private set; }

        public Rigidbody2D rigidbody
        {
            get { return collider != null ? collider.attachedRigidbody : null; }
        }

        // As in Unity: the transform of the body when the collider has one, else the collider's.
        public Transform transform
        {
            get
            {
                Rigidbody2D body = rigidbody;
                return body != null ? body.transform : collider != null ? collider.transform : null;
            }
        }

        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public float distance { get; set; }
        public float fraction { get; set; }

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.collider != null;
        }
    }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }

        public void Sleep()
        {
            velocity = Vector3.zero;
            angularVelocity = Vector3.zero;
        }
    }

    public class BoxCollider : Component
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    // The argument of the 2D collision messages, which this stand-in does not send (it sends trigger messages only).
    public class Collision2D
    {
        public GameObject gameObject { get; internal set; }
    }
}
