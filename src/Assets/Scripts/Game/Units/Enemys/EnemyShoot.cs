/*
 * Drives a shooting enemy through a three-state loop run by Game.State.States. It stays idle until
 * the detection inherited from EnemyTargets reports a guy. It then turns toward him while a shot
 * timer counts down, and finally spends one frame firing a pooled bullet along the arm before
 * going back. Update advances the state only when not paused, and the Direction setter keeps the
 * arm and sprite scales in step with the facing. The arm, arm/point, arm/showme and sprite child
 * objects must exist before Awake runs.
 */
using UnityEngine;
using System.Collections;
using Calretro.Game.Units.Bullets;
using Calretro.Game.Unit;

namespace Calretro.Game.Units.Enemys
{
	public class EnemyShoot : EnemyTargets
	{
		/// <summary>Bullet GameObject</summary>
		public GameObject bullet;
		/// <summary>Time which after will be shot repeated</summary>
		[Tooltip("Time which after will be shot repeated")]
		public float shootRepeat					= 2;
		/// <summary>Range on shoot time repeated</summary>
		[Tooltip("")]
		[Range(0, 10)]
		public float shootRepeatRange				= 0.5f;
		/// <summary>time to display the shot</summary>
		[Tooltip("time to display the shot")]
		public float shootViewTime					= 0.5f;

		/// <summary>
		/// Created in Awake with StateIdle as the first state; each state coroutine switches it by
		/// calling SetState and then breaking out of its own loop.
		/// </summary>
		protected Game.State.States state;
		protected GameObject showmeShoot;
		protected SpriteRenderer armSprite;
		protected Transform shootPoint;
		/// <summary>
		/// Seconds until the next shot. StateIdle sets it to zero, so the first frame of
		/// StateSeeGuy goes negative and fires at once; each shot refills it from ResetShootTime.
		/// </summary>
		protected float currentShotTime;
		protected EnemySoundFX soundFx;


		
		public override Vector3 Direction 
		{
			get	{return base.Direction;}
			// Setting Direction also reflips the arm and sprite, so an assignment from TurnToGuy
			// is enough to face the guy.
			set { base.Direction = value; ArmSpriteScale = value; }
		}

		/// <summary>change scale depends on if The unit face to right side or left side</summary>
		public Vector3 ArmSpriteScale 
		{
			set
			{
				// Zero or negative x takes this branch; sprites drawn by a MeshRenderer get the
				// doubled SPRITE_SCALE values instead of the arm's scale constants.
				if(value.x <= 0)
				{
					Arm.localScale = SCALE_RIGHT;
					
					if(Sprite.GetComponent<Renderer>() is MeshRenderer)
						Sprite.localScale = SPRITE_SCALE_LEFT;
					else Sprite.localScale = SCALE_RIGHT;
				}
				else
				{	Arm.localScale = SCALE_LEFT;
					
					if(Sprite.GetComponent<Renderer>() is MeshRenderer)
						Sprite.localScale = SPRITE_SCALE_RIGHT;
					else Sprite.localScale = SCALE_LEFT;
				}
			}
		}

		protected Transform _sprite;

		/// <summary>sprite is child object</summary>
		protected Transform Sprite
		{
			get 
			{
				// Unity's bool test also treats a destroyed child as missing, so the lookup
				// repeats in that case and is cached otherwise.
				if(!_sprite)
						_sprite = transform.FindChild("sprite");
				return _sprite;
			}
		}

		protected Transform _arm;

		/// <summary>arm is child object
		/// arm rotation is depend on guy target</summary>
		protected Transform Arm 
		{
			get
			{
				if(!_arm)
					_arm = transform.FindChild("arm");
				return _arm;
			}
		}

		/// <summary>Direction depends on Arm rotation</summary>
		protected Vector2 ShootPointDirection
		{
			get
			{
				return Arm.rotation * Direction;
			}
		}

		/// <summary>direction vertical up</summary>
		protected Vector2 VerticalAxisUp
		{
			get
			{
				return tme.rotation * Vector3.up;
			}
		}


		/// <summary>direction vertical down</summary>
		protected Vector2 VerticalAxisDown
		{
			get
			{
				return tme.rotation * Vector3.down;
			}
		}

		/// <summary>Calculated time for shoot period</summary>
		protected float ResetShootTime
		{
			get
			{
				// Adds a random share of up to shootRepeatRange times shootRepeat: with 2 and 0.5
				// the delay falls between 2 and 3 seconds.
				return (shootRepeat + (UnityEngine.Random.value * (shootRepeatRange * shootRepeat)));
			}
		}



		public virtual void OnValidate()
		{
			// Negating the sprite's x scale lets its sign be compared with Direction.x. Matching
			// signs leave everything alone; otherwise the scales are reapplied from the side enum,
			// and a zero on either side never counts as a match.
			float valueScale = Sprite.localScale.x * -1;
			float valueDirection = Direction.x;
			
			if((valueScale < 0 && valueDirection < 0) || (valueScale > 0 && valueDirection > 0))
				return;

			ArmSpriteScale = direction == SideDirect.left ? SPRITE_SCALE_RIGHT : SPRITE_SCALE_LEFT;
		}

		public override void OnDrawGizmos ()
		{
			base.OnDrawGizmos ();
			
			Transform armTransform = transform.FindChild("arm");
			Transform shootpoint = armTransform.FindChild("point");
			Vector3 direction = Direction;
			Vector3 shootPos = shootpoint.position;
			Vector3 up = transform.rotation * Vector3.up;
			Vector3 shootDirection = armTransform.rotation * direction;
			
			Gizmos.color = Color.green;
			Gizmos.DrawLine(armTransform.position, armTransform.position + up * 2);
			Gizmos.color = Color.red;
			Gizmos.DrawRay(shootPos, shootDirection);
		}

		public override void Awake ()
		{
			base.Awake();
			soundFx			= GetComponent<EnemySoundFX>();
			
			armSprite 		= Arm.GetComponent<SpriteRenderer>();
			shootPoint 		= Arm.FindChild("point");
			showmeShoot 	= Arm.FindChild("showme").gameObject;
			
			showmeShoot.SetActive(false);

			state = new Game.State.States (StateIdle);		
		}

		public void Update()
		{
			if(pause)
				return;
			state.Update();
		}

		/// <summary>Shoots a bullet from the position in the direction</summary>
		protected virtual void Shoot(Vector3 position, Vector3 direction)
		{
			// The bullet gets the direction both for travel and for its visual rotation.
			GameObject instance = PoolManager.Instance.Pull(bullet, position , Quaternion.identity);				
			BulletBase bulletBase = instance.GetComponent<BulletBase>();
			bulletBase.RotateToDirectionMove = direction;
			bulletBase.Direction = direction;
			StartCoroutine(ShowmeObject());
		}

		protected virtual IEnumerator ShowmeObject()
		{
			showmeShoot.SetActive(true);
			armSprite.enabled = false;
			yield return new WaitForSeconds(shootViewTime);
			showmeShoot.SetActive(false);
			armSprite.enabled = true;
		}

		protected void TurnToGuy()
		{
			Transform guy = guyOnDetectionArea;
			
			if(guy)
			{
				// With twoSides off, a guy behind the current facing (negative dot product) is
				// ignored, so the enemy never turns around.
				if(!twoSides)
				{
					Vector2 v = guy.position - tme.position;

					if(Vector2.Dot(v, Direction) < 0)
						return;
				}

				Direction = guy.position - tme.position;	
			}
		}

		protected virtual System.Collections.Generic.IEnumerator<bool> StateIdle()
		{
			currentShotTime = 0;
			while (true)
			{
				if(guyOnDetectionArea)
				{ 
					state.SetState(StateSeeGuy);
					break;
				}	
				yield return true;
			}
		}

		protected virtual System.Collections.Generic.IEnumerator<bool> StateSeeGuy()
		{
			while (true)
			{
				if(!guyOnDetectionArea)
				{
					state.SetState(StateIdle);
					break;
				}	
				
				if((currentShotTime -=  Time.deltaTime) < 0)
				{
					state.SetState(StateShoot);
					break;
				}
				TurnToGuy();
				yield return true;
			}
		}

		protected virtual System.Collections.Generic.IEnumerator<bool> StateShoot()
		{
			TurnToGuy();
			currentShotTime = ResetShootTime;
			Shoot(shootPoint.position, ShootPointDirection);

			if(soundFx != null) soundFx.PlayFx(EnemySoundFX.SoundType.attack);
			
			// Waits one frame before picking the next state, so each visit fires a single shot.
			yield return true;
			
			if(guyOnDetectionArea)
				state.SetState(StateSeeGuy);	
			else state.SetState(StateIdle);	
		}
	}
}
