using UnityEngine;

using Calretro.Game;

namespace Calretro.Game.Camera
{
	public class ActivShake : MonoBehaviour
	{
		public bool lockX;
		public bool lockY;
		public float time				= 1.0f;			// time in seconds
		public float amplitude			= 0.5f;			// the maximmum trip the camera will make
		public int frequency				= 12;			// the number of wave cams in one second
		public float suppressAmplitude	= 0.965f;
		public float suppressMove		= 0.989f;

		private bool isStart = true;

		public void OnEnable()
		{
			if(isStart)
			{
				isStart = false;
				return;
			}
			var cam = GameObject.FindWithTag("Cam In");
			if(cam != null)
			{
				cam.GetComponent<Shaking>().Shake(time, amplitude, frequency, lockX, lockY, suppressAmplitude, suppressMove);
			}
		}
	}

	public class Shaking : MonoBehaviour {

		private float		amplitude;					// the maximmum trip the camera will make
		private bool		lockX;						// lock axis in x
		private bool		lockY;						// lock axis in y
		private float		time;						// time in seconds
		private float		timeToMove;					// the time of last change
		private float		speedMove;					// a speed for countMove
		private float		currentTime		= 1.0f;		// current time in seconds
		private Vector2		nextPosition	= Vector2.up;	// to bounds the calc new positions
		private Vector2		oldPosition		= Vector2.zero;	// to interporlate a transform
		private float		suppressAmplitude	= 0.965f;
		private float		suppressMove		= 0.989f;

		public void Start()
		{
			this.currentTime = 1;
			this.time = 0;
		}

		public void FixedUpdate()
		{
			if(this.currentTime >= this.time)
			{
				transform.localPosition = Vector2.zero;
				return;
			}
			this.timeToMove += Time.deltaTime * speedMove;
			if(this.timeToMove > 1f)
			{
				this.timeToMove = 0;
				this.nextPosition = this.RandomPosition(this.lockX, this.lockY, this.amplitude);
				this.oldPosition = transform.localPosition;
			}
			transform.localPosition = Vector2.Lerp(this.oldPosition, this.nextPosition, this.timeToMove);
			this.currentTime += Time.deltaTime;

			this.amplitude *= suppressAmplitude;
			this.speedMove *= suppressMove;
		}

		public void Shake(float time, float amplitude, float countSpeed = 7, bool lockX = false, bool lockY = false, float suppressAmp = 0.965f, float suppressSpeed = 0.989f)
		{
			// only overlap for if has a less time recamining
			if(this.currentTime < this.time)
			{
				// only overlap if has a most amplitude
				if(amplitude > this.amplitude)
				{
					this.amplitude = amplitude;
				}

				if(countSpeed > this.speedMove)
				{
					this.speedMove = countSpeed;
				}
			}
			else
			{
				this.amplitude	= amplitude;
				this.speedMove	= countSpeed;
			}

			this.lockX			= lockX;
			this.lockY			= lockY;
			this.currentTime	= 0;					// reset the timer
			this.timeToMove		= 0;					// first time always equal a, then reset to 0 for start a move
			this.time			= time;
			this.nextPosition	= this.lockX ? Vector2.up : (this.lockY ? Vector2.right : Vector2.up);
			this.nextPosition	= this.RandomPosition(this.lockX, this.lockY, amplitude);
			this.oldPosition	= transform.localPosition;
			this.suppressAmplitude	= suppressAmp;
			this.suppressMove		= suppressSpeed;
		}

		private Vector2 RandomPosition(bool lockX, bool lockY, float distance)
		{
			if(lockX || lockY)
			{
				return nextPosition.normalized * -1 * distance;
			}

			var n = nextPosition.normalized * -1;
			return Quaternion.Euler(0, 0, Utils.RandomRange(-50.0f, 50.0f)) * n * distance;
		}
	}
}
