/*
 * Simulates an ejected shell casing. Throw places it and picks a direction within plus or minus
 * intervalAngle degrees of the given one, plus a randomised speed and spin, then activates it.
 * Update returns it to the pool once liveTime seconds have passed.
 */
using UnityEngine;

namespace Calretro.Game.Units.Bullets.Helper
{
	public class BulletShell : MonoBehaviour {
		public float startSpeed = 5f;
		public float startAngularSpeed = 1f;
		public float intervalSpeed = 5f;
		public float intervalAngularSpeed = 5f;
		public float intervalAngle = 5f;
		public float liveTime = 15f;
		private float currentLiveTime;

		public void Update(){
			currentLiveTime -= Time.deltaTime;
			// The countdown is only set by Throw, so a shell enabled without Throw expires on its
			// first frame.
			if(currentLiveTime <= 0f){
				PoolManager.Instance.Push(gameObject);
			}		
		}

		public void Throw(Vector2 position, Vector2 direction){
			currentLiveTime = liveTime;
			transform.position = position;

			Vector2 minIntVector = Quaternion.AngleAxis(-intervalAngle, Vector3.back) * direction;
			Vector2 maxIntVector = Quaternion.AngleAxis(intervalAngle, Vector3.back) * direction;

			// Picks a random point between the two rotated vectors; with intervalAngle 5 the
			// spread covers 10 degrees around the given direction.
			direction = Vector2.Lerp(minIntVector, maxIntVector, Random.Range(0f, 1f));

			gameObject.SetActive(true);
			GetComponent<Rigidbody2D>().velocity = direction * (startSpeed + Random.Range(-intervalSpeed, intervalSpeed));
			// Spin is scaled by 1000 and signed against the horizontal direction; with the
			// defaults, 1 plus a value from -5 to 5 gives -4000 to 6000 degrees per second before
			// the sign.
			GetComponent<Rigidbody2D>().angularVelocity = (startAngularSpeed + Random.Range(-intervalAngularSpeed, intervalAngularSpeed) ) * 1000f * (direction.x < 0 ? 1 : -1);
		}
	}
}
