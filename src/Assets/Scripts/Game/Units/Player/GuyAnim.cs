/*
 * Picks the player's sprite clip for each movement or attack state and records the chosen state in
 * CurrentState. The guy's current property decides between the gun clip and the bare-handed clip.
 * Each SetAnim method sets the clip, stores the state, then raises ChangeAnimEvent so listeners
 * can copy the new clip. When the held item switches between nothing and gun, ReportWhenProfChange
 * calls the current idle or move setter again so the clip picks up the new variant. The guy
 * reference is only taken in Start, so no setter may run before Start.
 */
using UnityEngine;
using Calretro.Game.Anim;
using Calretro.Game.Units.Player.Property;

namespace Calretro.Game.Units.Player {
    public class GuyAnim : AnimSprite {
        public enum States {
            nothing,
            idle,
            move,
            fall,
            jump,

            climbHold,

            knife,
            grenade,
        }
        public States CurrentState { get; private set; }
        private Guy guy;



        /// <summary>
        /// HelmetsManager.SetAnim has a matching signature. Handlers receive the guy whose clip has
        /// just changed.
        /// </summary>
        public delegate void DelChangeAnimation(Guy player);
        public event DelChangeAnimation ChangeAnimEvent;
        //=======================================
        public void SetAnimIdle() {
            // The current clip is read before it is replaced so that landing from a fall picks the
            // *_fall idle variant. For example, a falling armed guy on "fall_gun" gets
            // "idle_gun_fall".
            string current = CurrentClipName;

            if(current == "fall" || current == "fall_gun") {
                SetAnimationClip(guy.Properties.IsNothing ? "idle_fall" : "idle_gun_fall");
            } else {
                SetAnimationClip(guy.Properties.IsNothing ? "idle" : "idle_gun");
            }

            CurrentState = GuyAnim.States.idle;
            if(ChangeAnimEvent != null)
                ChangeAnimEvent(guy);
        }
        public void SetAnimMove() {
            string current = CurrentClipName;
            if(current == "fall" || current == "fall_gun") {
                SetAnimationClip(guy.Properties.IsNothing ? "move_fall" : "move_gun_fall");
            } else {
                SetAnimationClip(guy.Properties.IsNothing ? "move" : "move_gun");
            }

            CurrentState = GuyAnim.States.move;
            if(ChangeAnimEvent != null)
                ChangeAnimEvent(guy);
        }
        public void SetAnimFall() {
            SetAnimationClip(guy.Properties.IsNothing ? "fall" : "fall_gun");
            CurrentState = GuyAnim.States.fall;

            if(ChangeAnimEvent != null)
                ChangeAnimEvent(guy);
        }
        public void SetAnimJump() {
            SetAnimationClip(guy.Properties.IsNothing ? "jump" : "jump_gun");
            CurrentState = GuyAnim.States.jump;
            if(ChangeAnimEvent != null)
                ChangeAnimEvent(guy);
        }

        public void SetAnimClimbHold() {
            SetAnimationClip("edge");
            CurrentState = GuyAnim.States.climbHold;
            if(ChangeAnimEvent != null)
                ChangeAnimEvent(guy);
        }
        public void SetAnimKnife() {
            SetAnimationClipAndTime("attack");
            CurrentState = GuyAnim.States.knife;
            if(ChangeAnimEvent != null)
                ChangeAnimEvent(guy);
        }
        public void SetAnimGrenade() {
            SetAnimationClipAndTime("guy_granade");
            CurrentState = GuyAnim.States.grenade;
            if(ChangeAnimEvent != null)
                ChangeAnimEvent(guy);
        }
        public void Start() {
            CurrentState = GuyAnim.States.nothing;
            guy = GetComponent<Guy>();
        }

        /// <summary>
        /// Matches PlayerProperty.DelChangeProperty. Returns true only for a swap between nothing
        /// and gun, in either direction. A change involving "gun second", or to the same hold,
        /// returns false and leaves the clip alone.
        /// </summary>
        public bool ReportWhenProfChange(PropertyGeneral newProp, PropertyGeneral oldProp, PlayerProperty property) {
            if(newProp.hold == PlayerProperty.HOLD_NAME_GUN && oldProp.hold == PlayerProperty.HOLD_NAME_NOTHING) {
                ChangeAnimation();
                return true;
            }
            if(newProp.hold == PlayerProperty.HOLD_NAME_NOTHING && oldProp.hold == PlayerProperty.HOLD_NAME_GUN) {
                ChangeAnimation();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only idle and move are selected again. In fall, jump and the other states, the clip
        /// stays until the next setter call.
        /// </summary>
        private void ChangeAnimation() {
            switch(CurrentState) {
                case GuyAnim.States.idle:
                    SetAnimIdle();
                    break;
                case GuyAnim.States.move:
                    SetAnimMove();
                    break;
                case GuyAnim.States.fall:
                    break;
                case GuyAnim.States.jump:
                    break;
            }
        }
    }
}
