/*
 * Flies a rocket enemy toward the player once the player enters its detection area, bobbing on a
 * sine wave as it goes. FixedUpdate sets the height and the horizontal move from speedMove, then
 * advances the state machine. StateIdle waits, turns toward the player and attaches trailing
 * smoke. StateMove flies until an obstacle, the player in the obstacle zone or the end of liveTime
 * stops it. StDie calls DestroyMe, which fades out the smoke, shows the normal die prefab and
 * deactivates the object.
 */
using System.Collections;
using System.Collections.Generic;
using Calretro.Game.Fx;
using Calretro.Game.Hit;
using Calretro.Game.State;
using UnityEngine;

namespace Calretro.Game.Units.Enemys
{

	/// <summary>
	/// Przeciwnik-rakieta: po wykryciu gracza leci w jego stronę falując, ginie po czasie lub przy przeszkodzie.
	/// </summary>
	public class EnemyRocketman : EnemyTargets
	{
		[Tooltip("it is unit per second")]
		public float speed = 1;
		/// <summary>
		/// range is the bob amplitude in units; speed is degrees of wave phase per second.
		/// </summary>
		public Wave wave = new Wave(1, 1);
		public Smoke smoke;
		/// <summary>
		/// Seconds of flight allowed in StateMove.
		/// </summary>
		public float liveTime = 2;

		protected States state;
		protected float speedMove;

		private Vector3 scaleLeft;
		private Vector3 scaleRight;

		private float waveDegree;
		private float startPositionY;
		private float currentLiveTime;
		private GameObject currentSmoke;

		protected Transform _sprite;

		[System.Serializable]
		public struct Wave
		{
			public float range;
			public float speed;

			public Wave(float r, float s)
			{
				range = r;
				speed = s;
			}
		}

		[System.Serializable]
		public struct Smoke
		{
			public GameObject prefab;
			public Vector2 position;

			public Smoke(GameObject s, Vector2 p)
			{
				prefab = s;
				position = p;
			}
		}

		public override Vector3 Direction
		{
			get
			{
				return base.Direction;
			}
			set
			{
				base.Direction = value;
				SpriteScale = value;
			}
		}

		protected Vector3 SpriteScale
		{
			set
			{
				// Flips the sprite child by the sign of x alone.
				Sprite.localScale = value.x < 0 ? EnemyTargets.SPRITE_SCALE_LEFT : EnemyTargets.SPRITE_SCALE_RIGHT;
			}
		}

		protected Transform Sprite
		{
			get
			{
				// Finds the child named "sprite" once and caches it.
				return _sprite ? _sprite : _sprite = transform.FindChild("sprite");
			}
		}

		public GameObject groundOrUnitsInObstacleZone
		{
			get
			{
				Vector2 position = obstaclePosition;
				// Looks at the single collider OverlapArea returns inside the zone centred on
				// obstaclePosition; a trigger result counts as no obstacle.
				Collider2D collider = Physics2D.OverlapArea(position + obstacleZone.size * -0.5f, position + obstacleZone.size * 0.5f, LayersManager.LAYER_MASK_GROUND | LayersManager.LAYER_MASK_UNITS | LayersManager.LAYER_MASK_GROUND_NO_EDGE);
				return collider && !collider.isTrigger ? collider.gameObject : null;
			}
		}

		public virtual void OnValidate()
		{
			// Compares the sprite's negated x scale with the facing; when the signs already match
			// nothing changes, otherwise the sprite follows the direction setting.
			float scaleX = Sprite.localScale.x * -1;
			float dirX = Direction.x; // compare only X, the Y axis not use
			if ((scaleX < 0 && dirX < 0) || (scaleX > 0 && dirX > 0))
			{
				return;
			}

			SpriteScale = direction == SideDirect.left ? Vector3.left : Vector3.right;
		}

		public override void OnDrawGizmos()
		{
			base.OnDrawGizmos();
			Gizmos.color = Color.red;
			Gizmos.DrawSphere(transform.position + (Vector3)smoke.position, 0.1f);
		}

		public override void Start()
		{
			base.Start();
			startPositionY = tme.position.y;

			state = new States(StateIdle);
		}

		public void FixedUpdate()
		{
			// Phase wraps at 360 degrees; e.g. wave.speed 90 gives one full bob every 4 seconds.
			waveDegree = (waveDegree += Time.deltaTime * wave.speed) % 360f;
			Vector2 position = tme.position;
			// Height is set absolutely from startPositionY, so the bob never drifts; it runs while
			// idle too.
			position.y = startPositionY + wave.range * Mathf.Sin(Mathf.Deg2Rad * waveDegree);
			tme.position = position;
			// Local-space move along x; zero while speedMove is 0.
			tme.Translate(speedMove * Time.deltaTime * Direction.x, 0, 0);

			if(state)
			{
				state.Update();
			}

		}

		public override void DestroyMe()
		{
			PoolManager.Instance.StartCoroutine(DestroySmoke());
			// A new message carries the facing as its speed for the die prefab.
			PoolManager.Instance.StartCoroutine(ShowDie(new HitDie(diePrefabNormal, transform.position, Quaternion.identity, timeDie, new HitMessage().SetSpeed(Direction))));

			if (GetComponent<Collider2D>())
			{
				GetComponent<Collider2D>().enabled = false;
			}
			// Deactivates the object directly; both coroutines above run on PoolManager, so they
			// continue after this.
			gameObject.SetActive(false);
		}

		private void AddSmoke()
		{
			// Spawns the smoke at its offset and makes it follow this transform; a reused particle
			// system is cleared before it emits again.
			currentSmoke = PoolManager.Instance.Pull(smoke.prefab, (Vector2)tme.position + smoke.position, Quaternion.identity);
			FxFollow fxFollow = currentSmoke.GetComponent<FxFollow>();
			fxFollow.someObject = transform;
			fxFollow.offsetPosition = smoke.position;
			if (fxFollow.GetComponent<ParticleSystem>())
			{
				fxFollow.GetComponent<ParticleSystem>().Clear();
				fxFollow.GetComponent<ParticleSystem>().enableEmission = true;
			}
		}

		private IEnumerator DestroySmoke()
		{
			if (currentSmoke && currentSmoke.GetComponent<ParticleSystem>())
			{
				currentSmoke.GetComponent<ParticleSystem>().enableEmission = false;
			}
			// Lets the particles already emitted finish before the smoke goes back to the pool.
			yield return new WaitForSeconds(3);
			if (currentSmoke)
			{
				PoolManager.Instance.Push(currentSmoke);
			}
		}

		// ------------------------------------------------------
		// state

		protected virtual IEnumerator<bool> StateIdle()
		{
			// The flight timer is reset each time the idle state starts.
			currentLiveTime = liveTime;

			while(true)
			{
				if(guyOnDetectionArea)
				{
					state.SetState(StateMove);
					break;
				}
				speedMove = 0;
				yield return true;
			}

			// Reached only after the player was seen: turns toward the player and starts the
			// smoke.
			DirectToGuy();
			AddSmoke();
		}

		protected virtual IEnumerator<bool> StateMove()
		{
			while(true)
			{
				if(groundOrUnitsInObstacleZone || isGuyInObstacleZone)
				{
					state.SetState(StDie);
					break;
				}

				// Counts down by frame time and dies once the timer goes below zero.
				if( (currentLiveTime -= Time.deltaTime) < 0)
				{
					state.SetState(StDie);
					break;
				}

				speedMove = speed;
				yield return true;
			}
		}

		protected virtual IEnumerator<bool> StDie()
		{
			// Destroys once on entry, then holds speedMove at 0.
			DestroyMe();

			while(true)
			{
				speedMove = 0;
				yield return true;
			}
		}
	} // public class EnemyRocketman : EnemyTargets {
} // namespace Calretro.Game.Units.Enemys {
