/*
 * Handles the player's knife attack through a state machine with four states. The start state
 * reads whether the knife is unlocked, and idle waits for a fire press. The stab state follows the
 * attack animation and strikes during a set range of frames, and the stab-end state waits for the
 * button to be released. The knife works only while it is unlocked, the guy is bare-handed and not
 * climbing, and no gun in the guns manager is active. Each stab lands at most one successful
 * strike, sent as a death-touch hit message to everything in a small circle in front of the
 * player.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

using Calretro.Game;
using Calretro.Game.Hit;
using Calretro.Game.State;
using Calretro.Game.Fx;
using Calretro.Game.Inputs.MusicSound;
using Calretro.Game.Singleton;

using StabState = Calretro.Game.State.States.StateMethod;

namespace Calretro.Game.Units.Player {
    public class Knife : MonoBehaviour {
        [Serializable]
        public class AnimationHit {
            /// <summary>
            /// An inclusive range of attack clip frame indices during which a strike is attempted.
            /// </summary>
            public int start;
            public int end;
        }

        public AnimationHit animHit;
        public string[] layersHit;
        public AudioClip hitSound;
        public bool isAttack { get { return states == new StabState( StStab ); } }
        public bool isActive { get; set; }

        public int powerHit = 1;
        public float energyHit = 2f;
        public float hitRaidus = 0.25f;

        private States states;
        

        private Guy guy;
        private Transform hitPointLeft, hitPointRight;

        private int layers;
        private AudioSource source;

        public void OnDrawGizmos() {
            Transform l = transform.FindChild("left");
            Transform r = transform.FindChild("right");

            Gizmos.color = Color.red;
            if(l != null) {
                Gizmos.DrawWireSphere(l.position, hitRaidus);
            }
            if(r != null) {
                Gizmos.DrawWireSphere(r.position, hitRaidus);
            }
        }

        public void Awake() {
            hitPointLeft = transform.FindChild("left");
            hitPointRight = transform.FindChild("right");
            layers = LayersManager.GetLayerMask(layersHit);

            isActive = false;

            source = GetComponent<AudioSource>();
        }

        public void Start() {
            guy = transform.parent.GetComponent<Guy>();
            states = new States(StStart);
        }

        public void Update() {
            states.Update();
        }


        private bool TryHit() {
            GameObject go = guy.gameObject;

            // The hit circle sits on the side the guy is facing.
            Transform t = guy.Direction.x < 0 ? hitPointLeft : hitPointRight;
            Collider2D[] cs = Physics2D.OverlapCircleAll(t.position, hitRaidus, layers);

            bool result = false;

            // The player's own object is skipped. Each other collider found gets its own OnHit
            // message, so a unit with two colliders in range is messaged twice. The result is true
            // even if no receiver handles the message.
            for(int i = 0, cnt = cs.Length; i < cnt; i++ ) {
                if(cs[i] != null && cs[i].gameObject != go) {
                    result = true;

                    cs[i].SendMessage("OnHit", new HitMessage(guy.Direction.normalized, t.position, powerHit, guy.gameObject, energyHit, HitType.Deathtouch).SetParentSender(guy.gameObject), SendMessageOptions.DontRequireReceiver);
                }
            }
            return result;
        }

        private IEnumerator<bool> StStart() {
            if(SingleTemp<UnlockKnifeAndGrenade>.instance != null) {
                // Without the unlock singleton, the knife stays inactive as Awake set it.
                isActive = SingleTemp<UnlockKnifeAndGrenade>.instance.isKnife;
            }
            yield return true;
            states.SetState(StIdle);
        }

        private IEnumerator<bool> StIdle() {
            var gunsManager = guy.mgGuns;
            while(true) {
                if(guy.isDie) {
                    states.SetState(StStabEnd);
                    break;
                }

                if(isActive && gunsManager.anyActiveCount < 1 && guy.IsControlFire && guy.IsClimb == false) {
                    states.SetState(StStab);
                    break;
                }

                yield return true;
            }
        }

        private IEnumerator<bool> StStab() {
            if(hitSound != null)
                source.PlayOneShot(hitSound, SingleDontDestroy<Preferency>.instance.volumeFX);

            bool oneHit = false;
            
            while(true) {

                // Picking up a weapon mid-stab ends the stab.
                if(!guy.Properties.IsNothing) {
                    states.SetState(StStabEnd);
                    break;
                }
                    
                if(guy.mgAnims.CurrentClipName == "attack" && guy.mgAnims.isEndAnimation) {
                    states.SetState(StStabEnd);
                    break;
                }

                int currentAnimationCage = guy.mgAnims.CurrentClipIndex;
                // A strike is tried each frame inside the window until one finds a target. With
                // start 2 and end 4, frames 2 to 4 are tried, and the first frame that finds a
                // collider stops any further tries.
                if(oneHit == false) {
                    if(guy.mgAnims.CurrentClipName == "attack" && (currentAnimationCage >= animHit.start && currentAnimationCage <= animHit.end)) {
                        if(TryHit() == true)
                            oneHit = true;
                    }
                }

                yield return true;
            }
        }

        private IEnumerator<bool> StStabEnd() {
            // Holding fire does not repeat the stab, and a dead guy stays in this state until he
            // is no longer dead.
            while(guy.isDie || guy.IsControlFire) {
                yield return true;
            }
            states.SetState(StIdle);
        }
    }
}
