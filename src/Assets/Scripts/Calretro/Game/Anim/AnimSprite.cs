/*
 * Plays frame-by-frame sprite animation on the object's SpriteRenderer. A clip is chosen by name;
 * Update adds game time and moves one frame per frameTime, looping or stopping on the last frame,
 * and each frame shown may send its message to the object. Others read the clip's name, frame and
 * end flag, and may swap the material, where null restores the one from Awake.
 */
using System;
using UnityEngine;

namespace Calretro.Game.Anim {
    /// <summary>
    /// Sprite-frame animator: plays named clips of frames on the SpriteRenderer of its object,
    /// and sends a frame's message to the object when the frame shows.
    /// </summary>
    public class AnimSprite : MonoBehaviour {
        [Serializable]
        public class Frame {
            public Sprite sprite;
            [Tooltip("message sent to the object when this frame shows")]
            public string message;
        }

        [Serializable]
        public class Clip {
            public string name;
            public float frameTime = 0.1f;
            public bool loop = true;
            public Frame[] frames;
        }

        public Clip[] clips;
        [Tooltip("play the idle clip when awaken")]
        public bool isDefoultIdle = true;

        public string CurrentClipName { get { return clip != null ? clip.name : null; } }
        public int CurrentClipIndex { get; private set; }
        public float CurrentClipTime { get; private set; }
        public bool isEndAnimation { get; private set; }

        public Material currentMaterial {
            set { spriteRenderer.material = value != null ? value : defaultMaterial; }
        }

        private Clip clip;
        private SpriteRenderer spriteRenderer;
        private Material defaultMaterial;

        public void Awake() {
            // The object needs a SpriteRenderer, since its material is read on the next line.
            spriteRenderer = GetComponent<SpriteRenderer>();
            defaultMaterial = spriteRenderer.material;
            if(isDefoultIdle)
                SetAnimationClip("idle");
        }

        /// <summary>
        /// Plays the clip from the given frame, unless it is playing already.
        /// </summary>
        public void SetAnimationClip(string name, int clipIndex = 0) {
            // Asking for the clip already playing keeps its frame and time, so calling this every
            // frame does not restart it, and clipIndex is then ignored.
            if(clip == null || clip.name != name)
                SetAnimationClipAndTime(name, 0f, clipIndex);
        }

        /// <summary>
        /// Plays the clip from the given frame and time in it, even if it is playing already.
        /// </summary>
        public void SetAnimationClipAndTime(string name, float time = 0f, int clipIndex = 0) {
            Clip found = clips == null ? null : Array.Find(clips, c => c.name == name);
            if(found == null) {
                Debug.LogError(string.Format("{0}: no clip [ {1} ]", gameObject.name, name));
                return;
            }
            clip = found;
            isEndAnimation = false;
            ShowFrame(Mathf.Clamp(clipIndex, 0, clip.frames.Length - 1));
            // The time is set after the frame shows, so a time of 0.25 with frameTime 0.1 moves at
            // least two frames on the next Update.
            CurrentClipTime = time;
        }

        public void Update() {
            if(clip == null || isEndAnimation)
                return;

            CurrentClipTime += Time.deltaTime;
            // One slow update can step several frames: a delta of 0.25 with frameTime 0.1 steps
            // two frames, sends each one's message and keeps 0.05; a clip without loop stops on
            // its last frame.
            while(CurrentClipTime >= clip.frameTime && !isEndAnimation) {
                CurrentClipTime -= clip.frameTime;
                if(CurrentClipIndex + 1 < clip.frames.Length)
                    ShowFrame(CurrentClipIndex + 1);
                else if(clip.loop)
                    ShowFrame(0);
                else
                    isEndAnimation = true;
            }
        }

        private void ShowFrame(int index) {
            CurrentClipIndex = index;
            Frame frame = clip.frames[index];
            spriteRenderer.sprite = frame.sprite;
            if(!string.IsNullOrEmpty(frame.message))
                SendMessage(frame.message, SendMessageOptions.DontRequireReceiver);
        }
    }
}
