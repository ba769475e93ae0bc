// Part of the stand-in for the Unity engine: Rigidbody2D and the results of 2D casts, plus the few 3D
// physics types that the scripts name (nothing simulates them).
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

    // Moved by Physics2D.Step: by its velocity (with gravity and pushed out of solid colliders unless kinematic).
    public class Rigidbody2D : Component
    {
        private Vector2 velocityValue;
        private float angularVelocityValue;
        private float gravityScaleValue = 1f;
        private bool kinematic;
        private CollisionDetectionMode2D detectionMode = CollisionDetectionMode2D.Discrete;
        private RigidbodyInterpolation2D interpolationMode = RigidbodyInterpolation2D.None;
        [System.NonSerialized] internal bool sleeping;

        // Setting a velocity that is not zero wakes the body, as in Unity.
        public Vector2 velocity
        {
            get { return velocityValue; }
            set
            {
                velocityValue = value;
                if (value.x != 0f || value.y != 0f)
                {
                    sleeping = false;
                }
            }
        }

        public float angularVelocity
        {
            get { return angularVelocityValue; }
            set
            {
                angularVelocityValue = value;
                if (value != 0f)
                {
                    sleeping = false;
                }
            }
        }

        public float gravityScale
        {
            get { return gravityScaleValue; }
            set { gravityScaleValue = value; }
        }

        public bool isKinematic
        {
            get { return kinematic; }
            set { kinematic = value; }
        }

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        public CollisionDetectionMode2D collisionDetectionMode
        {
            get { return detectionMode; }
            set { detectionMode = value; }
        }

        public RigidbodyInterpolation2D interpolation
        {
            get { return interpolationMode; }
            set { interpolationMode = value; }
        }

        // A sleeping body keeps still until it is woken; falling asleep stops it, as Box2D does.
        public void Sleep()
        {
            velocityValue = Vector2.zero;
            angularVelocityValue = 0f;
            sleeping = true;
        }

        public void WakeUp()
        {
            sleeping = false;
        }
    }

    public struct RaycastHit2D
    {
        private Collider2D hitCollider;

        internal RaycastHit2D(Collider2D collider, Vector2 point, Vector2 normal, float distance, float fraction) : this()
        {
            hitCollider = collider;
            this.point = point;
            this.normal = normal;
            this.distance = distance;
            this.fraction = fraction;
        }

        public Collider2D collider
        {
            get { return hitCollider; }
        }

        public Rigidbody2D rigidbody
        {
            get { return hitCollider != null ? hitCollider.attachedRigidbody : null; }
        }

        // As in Unity: the body's transform when the collider has one, else the collider's.
        public Transform transform
        {
            get
            {
                Rigidbody2D body = rigidbody;
                if (body != null)
                {
                    return body.transform;
                }
                return hitCollider != null ? hitCollider.transform : null;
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

    // 3D body: it keeps its values; no 3D physics runs.
    public class Rigidbody : Component
    {
        private Vector3 velocityValue;
        private Vector3 angularVelocityValue;

        public Vector3 velocity
        {
            get { return velocityValue; }
            set { velocityValue = value; }
        }

        public Vector3 angularVelocity
        {
            get { return angularVelocityValue; }
            set { angularVelocityValue = value; }
        }

        public void Sleep()
        {
            velocityValue = Vector3.zero;
            angularVelocityValue = Vector3.zero;
        }
    }

    public class BoxCollider : Component
    {
        private Vector3 centerValue = Vector3.zero;
        private Vector3 sizeValue = Vector3.one;

        public Vector3 center
        {
            get { return centerValue; }
            set { centerValue = value; }
        }

        public Vector3 size
        {
            get { return sizeValue; }
            set { sizeValue = value; }
        }
    }

    // Argument of the 3D collision messages, which never fire in this 2D stand-in.
    public class Collision
    {
        public GameObject gameObject { get; internal set; }
    }
}
