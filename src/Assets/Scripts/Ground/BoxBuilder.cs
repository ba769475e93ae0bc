/*
 * Turns each direct child's BoxCollider2D into a flat textured rectangle and, if buildBox3D is
 * set, a matching 3D BoxCollider. In the editor, OnDrawGizmos draws the same rectangles in
 * colorAny. At Start each child gets a MeshFilter and a MeshRenderer using mat, then a four-vertex
 * quad in its own local space. BuildBox3D adds the box child, placed and sized by zPosition,
 * zDepth and layerIndex.
 */
using UnityEngine;

namespace Calretro.Game.Ground
{
    /// <summary>
    /// Construit les boites en suivant les positions et tailles des BoxCollider2D ajoutés en tant qu'objet enfant
    /// </summary>
    public class BoxBuilder : MonoBehaviour
    {
        public Material mat;

        public Color colorAny = new Color(0.1f, 1, 0, 0.2f);

        public bool buildBox3D = false;
        public int layerIndex = 0;
        public float zPosition = 1;
        public float zDepth = 2;

        public void OnDrawGizmos()
        {
            BoxCollider2D box = null;
            foreach(Transform t in transform)
            {
                box = t.GetComponent<BoxCollider2D>();
                if (box != null)
                {
                    // Negative sizes are made positive and written back to the collider. The z
                    // value comes from a Vector2 and stays 0, so the drawn cube is flat.
                    Vector3 size = box.size;
                    size.x = Mathf.Abs(size.x);
                    size.y = Mathf.Abs(size.y);
                    size.z = Mathf.Abs(size.z);
                    box.size = size;

                    Gizmos.color = colorAny;
                    // This matrix applies the child's position, rotation and scale to the offset
                    // and size drawn below.
                    Gizmos.matrix = t.localToWorldMatrix;

                    Gizmos.DrawCube(box.offset, box.size);
                }
            }
        }

        // Use this for initialization
        public void Start()
        {
            Mesh mesh;
            MeshFilter meshFilter;
            int iCountBuilt = 0;

            foreach (Transform t in transform)
            {
                //mesh
                meshFilter = t.gameObject.GetComponent<MeshFilter>();
                // These components are added before the BoxCollider2D check, so a child without
                // that collider still keeps an empty MeshFilter and a MeshRenderer.
                if (meshFilter == null)
                {
                    meshFilter = t.gameObject.AddComponent(typeof(MeshFilter)) as MeshFilter;
                }

                MeshRenderer meshRenderer = t.gameObject.GetComponent<MeshRenderer>();
                if (meshRenderer == null)
                {
                    meshRenderer = t.gameObject.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
                }
                meshRenderer.material = mat;

                mesh = new Mesh();
                mesh.Clear();

                BoxCollider2D box = t.GetComponent<BoxCollider2D>();
                if (box == null)
                {
                    Debug.LogError(string.Format("{0}.Start - Child object (name: {1}) don't have BoxCollider2D", typeof(BoxBuilder).FullName, t.name));
                    continue;
                }

                Vector3 size = box.size;
                size.x = Mathf.Abs(size.x);
                size.y = Mathf.Abs(size.y);
                size.z = Mathf.Abs(size.z);
                box.size = size;

                Vector3 pos = box.offset;
                Vector3 localSize = box.size;

                if (buildBox3D)
                    BuildBox3D(t, pos, localSize);
                

                // Offset and size are 2D, so every vertex lies at local z 0. The order is
                // right-bottom, right-top, left-bottom, left-top, so size (4, 2) at offset (1, 0)
                // gives (3, -1), (3, 1), (-1, -1), (-1, 1).
                mesh.vertices = new Vector3[]
                    {
                        //vertices
                        new Vector3((localSize.x) * 0.5f + pos.x,(localSize.y) * -0.5f + pos.y, 0.5f * localSize.z + pos.z),
				        new Vector3((localSize.x) * 0.5f + pos.x,(localSize.y) *  0.5f + pos.y, 0.5f * localSize.z + pos.z),
				        new Vector3((localSize.x) * -0.5f + pos.x,(localSize.y) * -0.5f + pos.y, 0.5f * localSize.z + pos.z),
				        new Vector3((localSize.x) * -0.5f + pos.x,(localSize.y) *  0.5f + pos.y, 0.5f * localSize.z + pos.z),
				 
                    };
                // Both triangles share the diagonal from vertex 1 to vertex 2, and both turn
                // clockwise seen from negative z.
                mesh.triangles = new int[]         // face - deux trangles
	            {
		            2, 1, 0, 
		            3, 1, 2, 
	            };

                // The UVs follow the vertex order, so u runs with local x but v runs opposite to
                // local y: the bottom corners get v = 1 and the top corners get v = 0.
                mesh.uv = new Vector2[]
	            {
		            new Vector2 (1, 1),
		            new Vector2 (1, 0),
                    new Vector2 (0, 1),
		            new Vector2 (0, 0),
                    
	            };

                mesh.RecalculateBounds();
                mesh.RecalculateNormals();

                mesh.Optimize();

                meshFilter.mesh = mesh;

                iCountBuilt++;
            }
        }

        void BuildBox3D(Transform t, Vector3 center, Vector3 size)
        {
            Vector3 wPos = t.position;
            // The offset is added in world axes, with no rotation or scale from the child. A child
            // at (10, 5, 0) with offset (1, 0) and zPosition 1 gives (11, 5, 1). A zDepth of 2
            // then spans z from 0 to 2.
            Vector3 boxWorldPos = wPos + center + new Vector3(0, 0, zPosition);
            Vector3 boxSize = new Vector3(size.x, size.y, zDepth);

            GameObject go = new GameObject("BoxBuilder[Box 3d] - " + t.name);

            go.transform.position = boxWorldPos;
            go.transform.rotation = t.rotation;
            go.layer = layerIndex;
            // Parenting after placement keeps the world position and rotation just set, and the
            // box then moves with the child.
            go.transform.parent = t;

            BoxCollider box = go.AddComponent<BoxCollider>();
            box.center = Vector3.zero;
            box.size = boxSize;
        }

    }
}
