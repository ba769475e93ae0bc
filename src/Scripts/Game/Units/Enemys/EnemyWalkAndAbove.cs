/*
 * Adds a player search in two "above" zones on top of the walking base. On a TIME_ON_DETECTION
 * timer, LateUpdate queries the first zone, falling back to the second, for player colliders. It
 * refreshes the detection target and tracks the nearest player in whichever zone matched. A new
 * player is only picked up while isTimeToWaitLittle is set, but a tracked player is followed
 * unconditionally. WatchWhereMoveInAbove then turns the unit toward that player when they near the
 * zone edge and stamps the time that isJustAMomentAtAboveEnd checks. The random helpers supply
 * speeds, walk or idle choices and durations for subclass states; the choice must be drawn before
 * its duration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Calretro.Game.Behavior;

namespace Calretro.Game.Units.Enemys
{
    public abstract class EnemyWalkAndAbove : EnemyWalk
    {
        #region public properties
        /// <summary>
        /// Center is an offset from the unit's position and size is the full box; this zone is
        /// checked first.
        /// </summary>
        public AboveArea aboveArea;
        /// <summary>
        /// Queried only when the first zone contains no player.
        /// </summary>
        public AboveArea aboveAreaSecond;

        public float walkSpeedInAbove = 1;
        #endregion

        #region private properties
        private Transform currentGuyInAboveArea;
        /// <summary>
        /// Set by guysInAboveArea and read through .Value. It stays null until the first detection
        /// tick, so steering must not run before then.
        /// </summary>
        private AboveArea? currentAboveArea;
        /// <summary>
        /// Sentinel -1 makes Time.time + 1 &lt;= 1, which holds only at time zero, so
        /// isJustAMomentAtAboveEnd is effectively false.
        /// </summary>
        private float aboveTimeChangeDir = -1;
        /// <summary>
        /// Written by randomWalkOrIdleAbove and read by randomTimeForWalkOrIdleInAbove, so the
        /// choice must be drawn before its duration.
        /// </summary>
        private int currentWalkOrIdleSelect;
        #endregion

        #region const properties
        public static readonly float TIME_FOR_JUST_A_MOMENT_AT_ABOVE_END = 1;
        #endregion

        #region properties
        protected virtual Collider2D[] guysInAboveArea
        {
            get
            {
                // Builds the box corners as center plus and minus half the size, relative to the
                // current position.
                Vector2 extents = aboveArea.size * 0.5f;
                Vector2 pos = (Vector2)tme.position + aboveArea.center;
                Collider2D[] guys = Physics2D.OverlapAreaAll( 
                    pos - extents, pos + extents, LayersManager.LAYER_MASK_PLAYER
                );

                // The first zone wins whenever it holds a player. Otherwise the second zone is
                // recorded as current even if it is also empty, and its possibly empty array is
                // returned.
                if(guys != null && guys.Length > 0)
                {
                    currentAboveArea = aboveArea;
                }
                else
                {
                    extents = aboveAreaSecond.size * 0.5f;
                    pos = (Vector2)tme.position + aboveAreaSecond.center;
                    currentAboveArea = aboveAreaSecond;
                    guys = Physics2D.OverlapAreaAll( 
                        pos - extents, pos + extents, LayersManager.LAYER_MASK_PLAYER
                    );
                }
                return guys;
            }
        }

        public bool isGuyInAboveArea
        {
            get 
            {
                return currentGuyInAboveArea != null;
            }
        }

        public bool isJustAMomentAtAboveEnd
        {
            get
            {
                // True within one second after WatchWhereMoveInAbove last turned the unit.
                return Time.time - aboveTimeChangeDir <= TIME_FOR_JUST_A_MOMENT_AT_ABOVE_END;
            }
        }

        public virtual float randomMoveSpeedAbove
        {
            get
            {
                // Spreads the speed by up to 15%: walkSpeedInAbove 1 with a draw of -0.1 gives
                // 0.9.
                return isRandomlyMoveSpeed ? Utils.RandomRange(-walkSpeedInAbove * 0.15f, walkSpeedInAbove * 0.15f) + walkSpeedInAbove : walkSpeedInAbove;
            }
        }

        public int randomWalkOrIdleAbove
        {
            get
            {
                // Draw 3 maps to choice 0, draw 2 to choice 2, and every other draw to choice 1.
                // The choice is stored for the duration lookup.
                switch(Utils.RandomRange(0, 4))
                {
                    case 3:
                        return currentWalkOrIdleSelect = 0;
                    case 2:
                        return currentWalkOrIdleSelect = 2;
                    default:
                        return currentWalkOrIdleSelect = 1;
                }
            }
        }

        public float randomTimeForWalkOrIdleInAbove
        {
            get
            {
                // Choice 0 gives 1 times a 0.2 to 1.0 draw, choice 1 gives 2 times a 0.5 to 1.0
                // draw (0.75 gives 1.5), and choice 2 gives zero.
                if(currentWalkOrIdleSelect == 0)
                {
                    return 1 * (Utils.RandomRange(0.2f, 1.0f));
                }
                else if(currentWalkOrIdleSelect == 1)
                {
                    return 2 * (Utils.RandomRange(0.5f, 1.0f));
                }
                return 0;
            }
        }
        #endregion

        #region main contrl
        public override void LateUpdate()
        {
            // Throttles the physics queries to one pass per TIME_ON_DETECTION interval.
            if(currentTimeOnDetection < Time.time)
            {
                currentTimeOnDetection = Time.time + TIME_ON_DETECTION;
                // The property runs the overlap queries and sets currentAboveArea, so it is read
                // once into a local.
                Collider2D[] guysInAbove = guysInAboveArea;
                // May set isTimeToWaitLittle, which gates acquiring a new player just below.
                CheckDetectionArea(guysInAbove);

                if(currentGuyInAboveArea == null)
                {
                    // The else belongs to the inner if, so while the flag is false nothing changes
                    // and no player is picked up.
                    if(isTimeToWaitLittle) 
                        if(guysInAbove != null && guysInAbove.Length > 0)
                        {
                            currentGuyInAboveArea = GetNearestPlayer(guysInAbove, (Vector2)tme.position + currentAboveArea.Value.center);
                        }
                        else
                        {
                            currentGuyInAboveArea = null;
                        }
                }
                else
                {
                    // Once a player is tracked, the nearest one is kept or tracking drops when the
                    // zone empties, regardless of the flag.
                    if(guysInAbove != null && guysInAbove.Length > 0)
                    {
                        currentGuyInAboveArea = GetNearestPlayer(guysInAbove, (Vector2)tme.position + currentAboveArea.Value.center);
                    }
                    else
                    {
                        currentGuyInAboveArea = null;
                    }
                }
            }
        }
        #endregion

        #region protected methods
        public virtual void WatchWhereMoveInAbove()
        {
            if(currentGuyInAboveArea != null)
            {
                float x = currentGuyInAboveArea.position.x;
                float cx = tme.position.x;

                // Horizontal offset of the player from the zone center. The unit turns only when
                // the player is in the outer 20% of the half-width or beyond: with size.x 10 the
                // threshold is 4, so a player 4.5 to the right sets Direction to (4.5,0).
                float distance = x - (cx + currentAboveArea.Value.center.x);
                float min = currentAboveArea.Value.size.x * 0.5f;

                if(Mathf.Abs(distance) >= min * 0.8f)
                {
                    Direction = new Vector3(distance, 0.0f);
                    aboveTimeChangeDir = Time.time;
                    return;
                }
                
            }
            // Without a turn the timestamp resets, so isJustAMomentAtAboveEnd turns false.
            aboveTimeChangeDir = -1;
        }

        public virtual IEnumerator<ReturnCode> Dead()
        {
            // DestroyMe runs once; afterwards every tick just holds the speed at zero.
            DestroyMe();
            while(true)
            {
                speedMove = 0;
                yield return ReturnCode.Success;
            }
        }
        #endregion

        #region private methods
        protected virtual void CheckDetectionArea(Collider2D[] guysInAbove)
        {
            Vector2 pos = (Vector2)tme.position + areaCenter;
            Collider2D[] guysInDetection = GetGuysOnDetectionArea(pos);
            // When players are in the above zone, they are removed from the detection list before
            // a target is chosen.
            if(guysInAbove != null && guysInAbove.Length > 0)
            {
                guyOnDetectionArea = GetGuyOnDetection(pos, FindDetectionAndAbove(guysInAbove, guysInDetection));
            }
            else
            {
                guyOnDetectionArea = GetGuyOnDetection(pos, guysInDetection);
            }
                
            // This only sets the flag and never clears it.
            if(guyOnDetectionArea != null) isTimeToWaitLittle = true;
        }

        protected virtual Transform GetNearestPlayer(Collider2D[] players, Vector2 areaPosition)
        {
            Transform player = null;
            for(int i =0, length = players.Length; i < length; ++i)
            {
                // Skips players farther than the current best; on a tie the later one wins. An
                // empty array gives null.
                if(player != null && Vector2.Distance(players[i].transform.position, areaPosition) > Vector2.Distance(player.position, areaPosition)) continue;
                player = players[i].transform;
            }
            return player;
        }

        protected virtual Collider2D[] FindDetectionAndAbove(Collider2D[] guysInAbove, Collider2D[] guysInDetection)
        {
            List<Collider2D> collect = new List<Collider2D>(); 
            foreach(Collider2D guy in guysInDetection)
            {
                bool isInAbove = false;
                foreach(Collider2D guyInAbove in guysInAbove)
                {
                    // Compares by reference and keeps each detection collider that has no match in
                    // the above list.
                    if(guy == guyInAbove) { isInAbove = true; break; }
                }
                if(!isInAbove) collect.Add(guy);
            }
            return collect.ToArray();
        }
        #endregion

        #region private struct
        /// <summary>
        /// Serializable so both zones can be set in the inspector as offset and size.
        /// </summary>
        [Serializable]
        public struct AboveArea
        {
            public Vector2 center;
            public Vector2 size;
        }
        #endregion

    }
}
