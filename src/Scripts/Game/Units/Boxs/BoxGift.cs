/*
 * A gift box driven by a States machine with two states, advanced once per frame. While closed, it
 * shows the closed sprite and waits for a collider tagged "Player". The first one to enter opens
 * it, which calls the registered callback with that collider and runs a blink of the open sprite.
 * It stays open until OnCloseAgain or OnResurrection, then returns to closed. The sprite must be
 * set through SetOpenCloseObjects before the first Update, because the closed state uses it.
 */
using Calretro.Game.State;
using Calretro.Game.Unit;
using Calretro.Game.Units.Player;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Calretro.Game.Units.Boxs
{
    public class BoxGift : MonoBehaviour, IUnitRoot
    {
        private States state;

        public float blinkTime = 3f;
        public float blinkFrameTime = 0.2f;
        public float blinkWaitStartTime = 1.2f;

        private Action<Collider2D> eventCallBoxOpen;

        private GameObject sprite;
        private SpriteRenderer spriteOpen;

        private Collider2D guyOpen;
        private bool closeAgain = false;

        public bool IsActive { get; protected set; }
        public virtual void Start()
        {            
            state = new States(StateClose);
        }

        public void Update()
        {
            if (state)
                state.Update();
        }

        public void SetOpenCloseObjects(GameObject spr, Action<Collider2D> evtCallBox) 
        {
            eventCallBoxOpen = evtCallBox;            
            sprite = spr;
            // The open sprite is looked up as a sibling named "open" under the closed sprite's
            // parent, and it may be absent.
            var tme = sprite.transform.parent.FindChild("open");
            if (tme != null) { spriteOpen = tme.GetComponent<SpriteRenderer>(); } else spriteOpen = null;
            guyOpen = null;
            closeAgain = false;
            // Rebuilding the machine restarts the box closed, with the opener and close flags
            // cleared.
            state = new States(StateClose);
            IsActive = true;
        }

        protected virtual void ShowSpritesOpenBlink()
        {
            if (eventCallBoxOpen!=null)
                eventCallBoxOpen(guyOpen);
            StartCoroutine(BoxOpen());
        }

        protected virtual void ShowSpritesClose()
        {            
            sprite.SetActive(true);
        }

        private IEnumerator BoxOpen()
        {
            sprite.SetActive(false);
            if (spriteOpen != null) { spriteOpen.gameObject.SetActive(true); spriteOpen.enabled = true; }
            yield return new WaitForSeconds(blinkWaitStartTime);
            var frameTime = 0f;
            // Toggles the open sprite every blinkFrameTime until blinkTime is used up; the
            // defaults give about 15 toggles after the 1.2 s wait.
            do
            {
                yield return new WaitForSeconds(blinkFrameTime);
                frameTime += blinkFrameTime;
                if (spriteOpen != null) spriteOpen.enabled = !spriteOpen.enabled;
            } while (frameTime < blinkTime);
            if (spriteOpen != null) { spriteOpen.enabled = false; spriteOpen.gameObject.SetActive(false); }
        }
        public void OnTriggerEnter2D(Collider2D other)
        {
            // Only the first player is kept until the box is reset.
            if (other.tag == "Player" && guyOpen == null)
            {
                guyOpen = other;
            }
        }

        public void OnCloseAgain()
        {
            guyOpen = null;
            closeAgain = true;

            if (spriteOpen != null)
                spriteOpen.enabled = true;
        }

        public virtual void OnResurrection()
        {
            OnCloseAgain();
        }

        protected virtual IEnumerator<bool> StateClose()
        {
            IsActive = true;
            // I'm sleeping                
            ShowSpritesClose();
            while (true)
            {
                // someone comes
                if (guyOpen != null)
                {
                    // SetState only queues StateOpen; ending the iterator with break makes the
                    // same Update switch to it.
                    state.SetState(StateOpen);
                    break;
                }
                // I'm still sleep
                yield return true;
            }
        }

        protected virtual IEnumerator<bool> StateOpen()
        {
            IsActive = false;
            ShowSpritesOpenBlink();
            while (true)
            {
                // if he leave us - lets close it
                if (closeAgain)
                {
                    // The lines after the loop still run in this step, so StateClose starts with
                    // guyOpen and closeAgain already cleared.
                    state.SetState(StateClose);
                    break;
                }
                // he is still here 
                yield return true;
            }

            guyOpen = null;
            closeAgain = false;
        }
    }
}
