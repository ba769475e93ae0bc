/*
 * Runs the player's jetpack as a small state machine with five states. The pack is idle without
 * fuel and active while fuel remains, switches to jet while airborne, waits after climbing, and is
 * thrown when fuel runs out or a throw is requested. Taking a BoxJetPack through GetJet sets the
 * fuel, and each mid-air jump press spends one unit for a jet boost with smoke. Fuel changes are
 * pushed to the GUI. When the jetpack is dropped, a pooled copy is thrown from the player's back.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

using Calretro.Game.Fx;
using Calretro.Game.State;
using Calretro.Game.Gui;
using Calretro.Game.Singleton;
using Calretro.Game.Units.Boxs;
using Calretro.Game.Units.Player.Guns;
using Calretro.Game.Inputs.MusicSound;

namespace Calretro.Game.Units.Player {
    public class JetPack : MonoBehaviour {
        public AudioClip catchSound;
        public float throwedLiveTime = 7.5f;

        private SpriteRenderer sprite;
        private Guy guy;
        private Transform smokePosition;
        private States state;
        private AudioSource source;

        private bool _isJet;
        private BoxJetPack _jetPackBox;
        private int _fuelCount;

        /// <summary>
        /// A read-once flag: reading it clears it. Every assignment spends one fuel unit, whatever
        /// the value assigned.
        /// </summary>
        public bool IsJet { 
            get { bool b = _isJet; _isJet = false; return b; } 
            set { fuelCount--;  _isJet = value; } 
        }

        public BoxJetPack GetJet {
            get { return _jetPackBox; }
            // Any previous box is closed before the new one is taken. A new box resets fuel to its
            // fuelCount and cancels a pending throw; null sets fuel to zero.
            set {
                if(_jetPackBox != null) {
                    _jetPackBox.OnCloseAgain();
                    _jetPackBox = null;
                }
                _jetPackBox = value;

                if(_jetPackBox != null) {
                    fuelCount = _jetPackBox.fuelCount;
                    wantThrowJet = false;
                } else {
                    fuelCount = 0;
                }
            }
        }

        public bool IsActive {
            get { return state != new States.StateMethod(StateIdle); }
        }

        public int fuelCount {
            get { return _fuelCount; }
            set {
                _fuelCount = value;
                if(SingleTemp<GUIManager>.instance != null) {
                    SingleTemp<GUIManager>.instance.SetFuelCount(guy, _fuelCount);
                }
            }
        }
        public bool wantThrowJet { get; set; }

        private bool IsGetJet { get { return fuelCount > 0; } }

        public void Awake() {
            guy = transform.parent.GetComponent<Guy>();
            smokePosition = transform.FindChild("point_smoke");
            sprite = transform.FindChild("i_jetpack").GetComponent<SpriteRenderer>();
            wantThrowJet = false;
            source = GetComponent<AudioSource>();
            state = new States(StateIdle);
        }

        public void Update() {
            state.Update();

            Vector3 p = transform.localPosition;
            // Keeps the pack on the side away from the facing. Facing left (x < 0) puts it at
            // positive x.
            p.x =  guy.Direction.x < 0 ? Mathf.Abs(p.x) : -Mathf.Abs(p.x);
            transform.localPosition = p;
        }

        
        IEnumerator Throwed() {
            // The coroutine runs up to its first yield as soon as StartCoroutine is called, so
            // GetJet is read before StateThrow clears it.
            GameObject throwJet = PoolManager.Instance.Pull(GetJet.throwJet, transform.position, Quaternion.identity);

            // The horizontal speed follows the mirrored local x, so the pack flies backwards and
            // upwards, spinning toward that side.
            throwJet.GetComponent<Rigidbody2D>().velocity = new Vector2(transform.localPosition.x, 1f) * guy.Properties.CurrentProperty.jump.jetThrow;
            throwJet.GetComponent<Rigidbody2D>().angularVelocity = (transform.localPosition.x < 0 ? 1f : -1f) * 500f;
            throwJet.GetComponent<Rigidbody2D>().WakeUp();
            yield return new WaitForSeconds(throwedLiveTime);
            PoolManager.Instance.Push(throwJet);
        }
        IEnumerator Smoke() {
            GameObject smoke = PoolManager.Instance.Pull(GetJet.smoke, smokePosition.position, Quaternion.identity);
            smoke.GetComponent<FxFollow>().someObject = transform;
            smoke.GetComponent<FxFollow>().offsetPosition = smokePosition.localPosition;
            yield return new WaitForSeconds(2f);
            PoolManager.Instance.Push(smoke);
        }

        protected virtual IEnumerator<bool> StateIdle() {
            sprite.enabled = false;
            while(true) {
                if(IsGetJet) {
                    state.SetState(StateActive);
                    break;
                }
                yield return true;
            }

            // The catch sound plays once the loop sees fuel, which happens when a jetpack is
            // picked up.
            if(catchSound != null)
                source.PlayOneShot(catchSound, SingleDontDestroy<Preferency>.instance.volumeFX);
        }

        protected virtual IEnumerator<bool> StateActive() {
            sprite.enabled = true;
            while(true) {
                if(IsGetJet == false) {
                    state.SetState(StateThrow);
                    break;
                }

                if(guy.IsClimb) {
                    state.SetState(StGuyWasClimb);
                    break;
                }

                if(guy.IsGrounded == false) {
                    state.SetState(StateJet);
                    break;
                }

                if(wantThrowJet) {
                    state.SetState(StateThrow);
                    break;
                }
                yield return true;
            }
        }

        protected virtual IEnumerator<bool> StGuyWasClimb() {
            do {
                yield return true;
            } while(guy.IsClimb);
            // After climbing ends, 0.2 seconds pass before the pack returns to StateActive.
            float time = Time.time + 0.2f;
            do {
                yield return true;
            } while(Time.time < time);
            state.SetState(StateActive);
        }

        protected virtual IEnumerator<bool> StateJet() {
            // Waiting for the jump button to be released stops the press that left the ground from
            // firing the jet straight away.
            do {
                yield return true;
            } while(guy.IsControlJump);
            while(true) {
                if(guy.IsGrounded) {
                    state.SetState(StateActive);
                    break;
                }

                if(wantThrowJet) {
                    state.SetState(StateThrow);
                    yield break;
                }

                if(guy.IsClimb) {
                    state.SetState(StGuyWasClimb);
                    yield break;
                }

                // A new press in the air spends one unit of fuel. For a box with fuelCount 3, the
                // third boost brings fuel to 0 and sends the state to StateThrow instead of
                // StateActive.
                if(guy.IsControlJump) {
                    IsJet = true;
                    StartCoroutine(Smoke());
                    if(IsGetJet == false) {
                        state.SetState(StateThrow);
                    } else {
                        state.SetState(StateActive);
                    }
                    break;
                }
                yield return true;
            }

            do {
                yield return true;
            } while(guy.IsControlJump);
            
        }

        /// <summary>
        /// The throw is started before the box is cleared so the thrown copy can read the box's
        /// prefab. After one frame the machine returns to idle.
        /// </summary>
        protected virtual IEnumerator<bool> StateThrow() {
            StartCoroutine(Throwed());
            GetJet.OnCloseAgain();
            GetJet = null;
            yield return true;
            state.SetState(StateIdle);
        }
    }
}
