// Part of the stand-in for the Unity engine: the 2D colliders. Their shapes are axis-aligned boxes,
// circles and segments in world space (offset and size follow the lossy scale; rotation is ignored).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        private static int lastId;

        private Vector2 offsetValue;
        private bool trigger;
        [System.NonSerialized] private int id;

        public Vector2 offset
        {
            get { return offsetValue; }
            set { offsetValue = value; }
        }

        public bool isTrigger
        {
            get { return trigger; }
            set { trigger = value; }
        }

        public Rigidbody2D attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody2D>(); }
        }

        // A number of this collider for the lifetime of the process (keys of trigger pairs).
        internal int PhysicsId
        {
            get
            {
                if (id == 0)
                {
                    id = ++lastId;
                }
                return id;
            }
        }

        // Adds the world-space shapes of this collider.
        internal virtual void GetShapes(List<Shape2D> into)
        {
        }

        internal Vector2 WorldPoint(Vector2 local)
        {
            Vector3 scale = transform.lossyScale;
            Vector3 position = transform.position;
            return new Vector2(position.x + (offsetValue.x + local.x) * scale.x, position.y + (offsetValue.y + local.y) * scale.y);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        private Vector2 sizeValue = new Vector2(1f, 1f);

        public Vector2 size
        {
            get { return sizeValue; }
            set { sizeValue = value; }
        }

        internal override void GetShapes(List<Shape2D> into)
        {
            Vector3 scale = transform.lossyScale;
            Vector2 extents = new Vector2(Mathf.Abs(sizeValue.x * scale.x), Mathf.Abs(sizeValue.y * scale.y)) * 0.5f;
            into.Add(Shape2D.Box(WorldPoint(Vector2.zero), extents, 0f));
        }
    }

    public class CircleCollider2D : Collider2D
    {
        private float radiusValue = 0.5f;

        public float radius
        {
            get { return radiusValue; }
            set { radiusValue = value; }
        }

        internal override void GetShapes(List<Shape2D> into)
        {
            Vector3 scale = transform.lossyScale;
            float factor = Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
            into.Add(Shape2D.Box(WorldPoint(Vector2.zero), Vector2.zero, Mathf.Abs(radiusValue) * factor));
        }
    }

    public class EdgeCollider2D : Collider2D
    {
        private Vector2[] pointsValue = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };

        // A polyline: each point is joined to the next one.
        public Vector2[] points
        {
            get { return (Vector2[])pointsValue.Clone(); }
            set { pointsValue = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        }

        internal override void GetShapes(List<Shape2D> into)
        {
            for (int i = 0; i + 1 < pointsValue.Length; i++)
            {
                into.Add(Shape2D.Segment(WorldPoint(pointsValue[i]), WorldPoint(pointsValue[i + 1])));
            }
        }
    }
}
