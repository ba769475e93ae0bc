/*
 * Wraps one helmet child object that has a left-facing and a right-facing animated sprite. It
 * shows the sprite matching the player's facing and keeps both on the same clip.
 */
using UnityEngine;
using Calretro.Game.Anim;

namespace Calretro.Game.Units.Player.Helmet {
    public class HelmetItem {
        private Renderer spriteLeft, spriteRight;
        private GameObject sprite;
        private AnimSprite animLeft, animRight;

        public HelmetItem(Transform child) {
            sprite = child.gameObject;
            spriteLeft = child.FindChild("left").GetChild(0).GetComponent<Renderer>();
            spriteRight = child.FindChild("right").GetChild(0).GetComponent<Renderer>();
            animLeft = spriteLeft.GetComponent<AnimSprite>();
            animRight = spriteRight.GetComponent<AnimSprite>();
            // Both renderers start hidden while their objects are activated. Awake is called
            // directly so the animators are set up before any clip is sent to them.
            spriteLeft.enabled = false;
            spriteRight.enabled = false;
            spriteLeft.gameObject.SetActive(true);
            spriteRight.gameObject.SetActive(true);
            animLeft.isDefoultIdle = false;
            animRight.isDefoultIdle = false;
            animLeft.Awake();
            animRight.Awake();
        }

        public bool Enabled {
            get { return sprite.activeSelf; }
            set { sprite.SetActive(value); }
        }
        /// <summary>
        /// A negative x shows the left sprite; zero or a positive x shows the right one.
        /// </summary>
        public Vector3 Direction { set { if(value.x < 0) { spriteRight.enabled = false; spriteLeft.enabled = true; } else { spriteRight.enabled = true; spriteLeft.enabled = false; } } }
        public string Name { get { return sprite.name; } }

        /// <summary>
        /// Both sides get the same clip, frame and time, so the hidden side is already in step when
        /// the facing flips.
        /// </summary>
        public void OnAnimationAbsolutely(string name, int clipIndex, float time) {
            animLeft.SetAnimationClipAndTime(name, time, clipIndex);
            animRight.SetAnimationClipAndTime(name, time, clipIndex);
        }
    }
}
