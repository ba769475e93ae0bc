using UnityEngine;

namespace Calretro.Game.Units.Enemys
{
	public abstract class EnemyTargets : EnemyDieDirect
	{
		[System.Serializable]	
		public struct ObstacleZone
		{
			public Vector2 size;
			public Vector2 center;
			public ObstacleZone(Vector2 s, Vector2 c)
			{
				size = s;
				center = c;
			}
		}
		
		public static readonly Vector3 SPRITE_SCALE_LEFT 	= new Vector3(2, 2, 1);
		public static readonly Vector3 SPRITE_SCALE_RIGHT 	= new Vector3(-2, 2, 1);
		/// <summary>find the guy what is on detect area</summary>
		protected Transform guyOnDetectionArea { get; set; }
		/// <summary>Time which wait after will see the guy in detection area before will nack attack</summary>
		public static readonly float TIME_FOR_WAIT_LITTLE = 1.5f;
		/// <summary>Time on while will calculate the detection</summary>
		protected static readonly float TIME_ON_DETECTION = 0.1f;
	
		/// <summary>it is range did we see anything</summary>
		[Tooltip("it is range did we see anything")]
		public float range = 8f;
		/// <summary>it is width for rect area</summary>
		[Tooltip("it is width for rect area")]
		public float width = 1f;
		/// <summary>Detection area offste position</summary>
		public Vector2 areaCenter = Vector2.zero;
		/// <summary>area is rect if true, area is cirlce if false</summary>
		public bool rectArea = true;
		/// <summary>Dir to Guy Divide on tree side if it is true</summary>
		public bool twoSides = true;
		/// <summary>did detir see the Guy not thru ground</summary>
		public bool eyesExcludeGround = true;
		/// <summary>obstacle zone information</summary>
		public ObstacleZone obstacleZone = new ObstacleZone(Vector2.one, new Vector2(-1, 0));
		/// <summary>obstacle zone area calcuates by position pointer</summary>
		protected virtual Vector2 obstaclePosition 
		{
			get 
			{
				// Mirrors center.x to the facing side: center (-1, 0) gives x of 1 when facing
				// right and -1 when facing left.
				bool b = (obstacleZone.center.x < 0 && direction == SideDirect.left) || (obstacleZone.center.x > 0 && direction == SideDirect.right);
				Vector2 localObstaclePosition = new Vector2(obstacleZone.center.x * (b ? 1: -1) , obstacleZone.center.y);
				return localObstaclePosition + (Vector2)transform.position;
			}
		}

		/// <summary>check is it guy is in obstace zone</summary>
		public virtual bool isGuyInObstacleZone 
		{
			get 
			{
				Vector2 oPos = obstaclePosition;
				// size is the full size, so half of it is used on each side of the center.
				return (Physics2D.OverlapArea(oPos + obstacleZone.size * -0.5f, oPos + obstacleZone.size * 0.5f, LayersManager.LAYER_MASK_PLAYER)) != null;
			}
		}
		/// <summary>return true if see the guy in thru space</summary>
		public bool IsGuyInFront
		{
			get
			{
				Transform guy = guyOnDetectionArea;
				if(guy == null)
					return false;

				float x = tme.position.x;
				// Uses the unmirrored center.x and the full size.x on both sides; at x 0 with
				// center -1 and size 1 the span is -2 to 0.
				float leftRange = x + (obstacleZone.center.x - obstacleZone.size.x * 1f);
				float rightRange = x + (obstacleZone.center.x + obstacleZone.size.x * 1f);

				float guyX = guy.transform.position.x;

				return guyX >= leftRange && guyX <= rightRange;
			}
		}
		/// <summary>is the guy on detection area</summary>			
		public bool isGuyOnDetectionArea
		{
			get 
			{ 
				return guyOnDetectionArea != null;
			}
		}
		/// <summary>boolean shows is enemy just saw a Guy, by invoking it will setup a time </summary>
		public bool isTimeToWaitLittle 
		{
			get	
			{
				// Stays true for TIME_FOR_WAIT_LITTLE seconds after the last detection.
				return Time.time <= _timeToWaitLittle;
			}
			protected set
			{
				// Assigning false does nothing; the window only ends by time.
				if(value)
					_timeToWaitLittle = Time.time + TIME_FOR_WAIT_LITTLE;
			}
		}
		private float _timeToWaitLittle;
		protected float currentTimeOnDetection;

		public virtual void OnDrawGizmos()
		{	
			Gizmos.color = Color.blue;
			if(rectArea)
				Gizmos.DrawWireCube(transform.position + (Vector3)areaCenter, new Vector3(range * 2, width * 2));
			else Gizmos.DrawWireSphere(transform.position + (Vector3)areaCenter, range);
			
			Gizmos.color = Color.magenta;
			Gizmos.DrawWireCube(obstaclePosition, obstacleZone.size);
		}

		public virtual void LateUpdate()
		{
			// Detection runs at most every TIME_ON_DETECTION seconds, so guyOnDetectionArea can be
			// that much out of date.
			if(currentTimeOnDetection < Time.time)
			{
				currentTimeOnDetection = Time.time + TIME_ON_DETECTION;
				CheckDetectionArea();
			}
		}

		public virtual void DirectToGuy()
		{
			Transform guy = guyOnDetectionArea;
			
			if(guy)
			{		
				Vector3 directionToGuy =  guy.position - tme.position;
				SideDirect sideToGuy = (directionToGuy.x < 0 ? SideDirect.left : SideDirect.right);
				// Direction is only assigned when the side changes, which avoids rescaling the arm
				// and sprite every call.
				if(sideToGuy != direction)
				Direction = directionToGuy;	
			}
		}

		protected virtual void CheckDetectionArea()
		{		
			Vector2 positionArea = (Vector2)tme.position + areaCenter;
			Collider2D[] results = GetGuysOnDetectionArea(positionArea);
			guyOnDetectionArea = GetGuyOnDetection(positionArea, results);
			// Each detection restarts the wait window.
			if(guyOnDetectionArea != null)
				isTimeToWaitLittle = true;
		}

		protected virtual Collider2D[] GetGuysOnDetectionArea(Vector2 positionArea)
		{
			Collider2D[] find = null;
			
			if(rectArea)
			{
				// range and width are half extents, so range 8 and width 1 cover 16 by 2, the same
				// as the gizmo.
				Vector2 sizeArea = new Vector2(range, width);
				find = Physics2D.OverlapAreaAll(positionArea - sizeArea, positionArea + sizeArea, LayersManager.LAYER_MASK_PLAYER);
			}
			else
			{
				find = Physics2D.OverlapCircleAll(positionArea, range, LayersManager.LAYER_MASK_PLAYER);
			}

			return find;
		}

		/// <summary>looking for the guy on the detection area</summary>
		protected virtual Transform GetGuyOnDetection(Vector2 positionArea, Collider2D[] resGuys)
		{ 
			// A null result means no guy is detected.
			if(resGuys == null)
				return null;
			Transform guy = null;
			for(int i = 0, count = resGuys.Length; i < count; i++)
			{ 	
				// Candidates farther than the current pick are skipped, so the nearest visible
				// collider wins; equal distances are still checked.
				if( guy != null && Vector2.Distance(resGuys[i].transform.position, positionArea) > Vector2.Distance(guy.position, positionArea))
					continue;
				if(eyesExcludeGround)
				{
					RaycastHit2D hit = Physics2D.Linecast(resGuys[i].transform.position, positionArea, LayersManager.LAYER_MASK_GROUND);
					// Only non-trigger ground colliders block the line of sight.
					if (hit.collider == null || hit.collider.isTrigger) guy = resGuys[i].transform;
				}
				else guy = resGuys[i].transform;
			}
			
			return guy;		
		}
	}
}
