/*
 * A parallax layer. Each frame it moves by the main camera's x and y change since the previous
 * frame, scaled per axis by oxSpeed and oySpeed. Its position and name can be read and restored
 * through Datas.
 */
using UnityEngine;

namespace Calretro.Game.Camera
{
	public class BgMove : MonoBehaviour
	{
		private Transform tme;
		private Transform player;
		private Vector3 gLastPosition;

		public float oxSpeed = 1;
		public float oySpeed = 1;

		public Datas datas
		{
			get { return new Datas(transform.position, name); }
			set 
			{ 
				// Taking the camera's current position as the new baseline keeps any camera
				// movement made so far from being added on top of the restored position in the
				// next Update.
				gLastPosition = GameObject.FindWithTag("MainCamera").transform.position;
				transform.position = value.position; 
			}
		}

		public void Start()
		{
			tme = transform;
			player = GameObject.FindWithTag("MainCamera").transform;
			gLastPosition = player.position;
		}

		public void Update()
		{
			// Example: the camera moves 2 on x and oxSpeed is 0.5, so the layer moves 1 on x. A
			// change in z is dropped by the Vector2 cast.
			var delta = (Vector2)(player.position - gLastPosition);
			delta.x *= oxSpeed;
			delta.y *= oySpeed;
			tme.Translate(delta);
			gLastPosition = player.position;
		}

		public class Datas
		{
			public Vector3 position;
			public string name;

			public Datas(Vector3 p, string n) { position = p; name = n; }
		}
	}
}
