/*
 * Lets the arm sweep toward the guy within plus or minus shootAngle degrees of the body rotation,
 * and allows a shot only when the arm has an aim. ReverseArmToGuy turns the arm a step each frame,
 * and the overridden StateSeeGuy combines its result with the inherited shot timer.
 */
using UnityEngine;
using System.Collections;
using Calretro.Game.Units.Bullets;

namespace Calretro.Game.Units.Enemys
{
	public class EnemyShootRotate : EnemyShoot
	{
		/// <summary>Shot angle the arm can rotate </summary>
		[Range(0, 90)]
		public float shootAngle = 40f;
		/// <summary> arm speed when rotates </summary>
		public float speedAngle = 15;
		
		public override void OnDrawGizmos ()
		{
			base.OnDrawGizmos ();
			
			Transform armTransform = transform.FindChild("arm");
			Vector3 direction = Direction;
			
			Quaternion rotateArmMinAngle = Quaternion.AngleAxis(-shootAngle, Vector3.forward);			
			rotateArmMinAngle = rotateArmMinAngle * transform.rotation;

			Quaternion rotateArmMaxAngle = Quaternion.AngleAxis(shootAngle, Vector3.forward);			
			rotateArmMaxAngle = rotateArmMaxAngle * transform.rotation;

			Gizmos.color = Color.magenta;
			Gizmos.DrawRay(armTransform.position, rotateArmMinAngle * direction);
			Gizmos.DrawRay(armTransform.position, rotateArmMaxAngle * direction);
		}

		/// <summary>return true if arm can assign to the guy, and the arm will reverse to guy if possible</summary>
		protected virtual bool ReverseArmToGuy()
		{
			Transform guy = guyOnDetectionArea;
			
			if(guy == null)
				return false;

			Vector2 guyPos = guy.position;
			Vector2 toGuy = guyPos - (Vector2)Arm.position;

			// A guy behind the facing side returns false without moving the arm, which blocks
			// shooting.
			if(Vector3.Dot(Direction, toGuy) > 0)
			{
				float angle = Vector2.Angle(tme.rotation * Direction, toGuy);
				Quaternion finalAngle = Quaternion.FromToRotation(Direction, toGuy);

				// Inside the cone the arm eases toward the exact aim, but snaps straight to it if
				// it currently points more than 90 degrees away.
				if(angle < shootAngle)
				{
					Vector2 finalDirection = finalAngle * Direction;				
					Vector2 currentDirection = Arm.rotation * Direction;
					if(Vector2.Dot(currentDirection, finalDirection) > 0)
					{
						// The Lerp factor is deltaTime times speedAngle: at 0.02 s and a speed of
						// 15, the arm covers 30 percent of the remaining turn each frame.
						Arm.rotation = Quaternion.Lerp(Arm.rotation, finalAngle, 
					                               	Time.deltaTime * speedAngle); 
					}
					else Arm.rotation = finalAngle;

				}
				else 
				{
					Quaternion minAngle = Quaternion.AngleAxis(-shootAngle, Vector3.forward);			
					minAngle = minAngle * tme.rotation;		

					Quaternion maxAngle = Quaternion.AngleAxis(shootAngle, Vector3.forward);			
					maxAngle = maxAngle * tme.rotation;
					
					Vector3 minAim = minAngle * Direction;
					Vector3 maxAim = maxAngle * Direction;

					// Outside the cone the arm eases toward whichever limit lies closer to the
					// guy. The method still returns true, so the enemy can fire at its limit
					// angle.
					if(Vector3.Angle(toGuy, minAim) < Vector3.Angle(toGuy, maxAim))
					{							
						Arm.rotation = Quaternion.Lerp(Arm.rotation, minAngle, 
						                               Time.deltaTime * speedAngle); 
					}
					else
					{
						Arm.rotation = Quaternion.Lerp(Arm.rotation, maxAngle, 
					                               Time.deltaTime * speedAngle); 
					}
				}

				return true;
			}
			return false;
		}

		protected override System.Collections.Generic.IEnumerator<bool> StateSeeGuy()
		{
			while (true)
			{
				if(!guyOnDetectionArea)
				{
					state.SetState(StateIdle);
					break;
				}

				currentShotTime -= Time.deltaTime;
				// ReverseArmToGuy comes first in the condition, so the arm turns every frame even
				// while the timer is still positive.
				if(ReverseArmToGuy() && currentShotTime < 0)
				{
					state.SetState(StateShoot);
					break;
				}
				
				TurnToGuy();			
				yield return true;

			}
		}
	}
}
