/*
 * Animates a mesh as a rolling surface. Each frame, every inner vertex gets a height from Perlin
 * noise sampled at its x and z shifted by time, while the outer ring of the grid keeps its
 * original height.
 */
using UnityEngine;

[AddComponentMenu("Scripts/FX/FXWave")]
[RequireComponent (typeof(MeshFilter))]
public class FXWave : MonoBehaviour {
	
	public float scale = 2.0f;
	public float speed = 0.7f;
	public Vector2 wawesScale = new Vector2(0.25f, 1.5f);
	public Vector2 border = Vector2.zero;
	
	private Vector3[] mBaseVertices;
	private MeshFilter mMeshFilter;
	private Mesh mMesh;
	
	void Start() {
		
		mMeshFilter = GetComponent<MeshFilter>();
		mMesh = mMeshFilter.mesh;
		mBaseVertices = mMesh.vertices;
		
	}
	
	void Update() {
		
		Vector3 vertex;
		float timeSpeed1 = Time.time * speed + 0.1365143f;
		float timeSpeed2 = Time.time * speed + 1.21688f;
		
		int count = mBaseVertices.Length;
		int x, y;
		for (int i = 0; i < count; i++) {
			
			vertex = mBaseVertices[i];
			
			// border holds the grid's vertex counts per row and column. With border.x = 10, vertex
			// 23 is row 2, column 3; the first and last rows and columns are skipped.
			y = (int)(i / border.x);
			x = i - (int)(y * border.x);
			
			if ( y == 0 || y == border.y - 1f || x == 0 || x == border.x - 1f ) {
				continue;
			}
		
			// The height depends only on x, z and time, so writing it back into the base array
			// does not accumulate across frames.
			vertex.y = Mathf.PerlinNoise(timeSpeed1 + vertex.x * wawesScale.x, timeSpeed2 + vertex.z * wawesScale.y) * scale;
		
			mBaseVertices[i] = vertex;
		}
		
		mMesh.vertices = mBaseVertices;
		mMesh.RecalculateNormals();
		mMesh.RecalculateBounds();
		
	}
	
}
