// Part of the stand-in for the Unity engine: the 2D colliders. Their shapes are axis-aligned boxes,
// circles and segments in world space (offset and size follow the lossy scale; rotation is ignored).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        private static int lastId;
        [System.NonSerialized] private int id;

        public Vector2 offset { get; set; }
        public bool isTrigger { get; set; }

        public Rigidbody2D attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody2D>(); }
        }

        // A number for this collider, for the life of the process (keys of the trigger pairs).
        internal int PhysicsId
        {
            get { return id != 0 ? id : (id = ++lastId); }
        }

        // Adds the world-space shapes of this collider.
        internal virtual void GetShapes(List<Shape2D> into)
        {
        }

        internal Vector2 WorldPoint(Vector2 local)
        {
            Vector3 scale = transform.lossyScale;
            Vector3 position = transform.position;
            return new Vector2(position.x + (offset.x + local.x) * scale.x, position.y + (offset.y + local.y) * scale.y);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);

        internal override void GetShapes(List<Shape2D> into)
        {
            Vector3 scale = transform.lossyScale;
            Vector2 extents = new Vector2(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y)) * 0.5f;
            into.Add(Shape2D.Box(WorldPoint(Vector2.zero), extents, 0f));
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override void GetShapes(List<Shape2D> into)
        {
            Vector3 scale = transform.lossyScale;
            float factor = Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
            into.Add(Shape2D.Box(WorldPoint(Vector2.zero), Vector2.zero, Mathf.Abs(radius) * factor));
        }
    }

    public class EdgeCollider2D : Collider2D
    {
        private Vector2[] pointList = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };

        // A polyline: each point is joined to the next one. Read and written as copies, as in Unity.
        public Vector2[] points
        {
            get { return (Vector2[])pointList.Clone(); }
            set { pointList = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        }

        internal override void GetShapes(List<Shape2D> into)
        {
            for (int i = 0; i + 1 < pointList.Length; i++)
            {
                into.Add(Shape2D.Segment(WorldPoint(pointList[i]), WorldPoint(pointList[i + 1])));
            }
        }
    }
}
