/*
 * Plays jump and fall sound effects for the player, picking a random clip and pitch for each
 * request. Start sorts the inspector's soundUnits into one list per SoundType, indexed by the enum
 * value. PlayFx must therefore not run before Start.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Calretro.Game.Sound;
using Calretro.Game.Inputs.MusicSound;
using Calretro.Game.Singleton;

namespace Calretro.Game.Units.Player {
    public class GuySoundsFx : MonoBehaviour {

        public enum SoundType {
            jump,
            jumpWithGun,

            fall,
            fallWithGun
        }
        [Serializable]
        public class AudioUnitGuy : AudioUnit {
            public SoundType type = SoundType.fall;
        }
        public AudioUnitGuy[] soundUnits;

        private AudioSource audioSource;
        /// <summary>
        /// Four slots, one per SoundType value, in declaration order.
        /// </summary>
        private List<AudioUnitGuy>[] clips = new List<AudioUnitGuy>[4];

        public void Awake() {
            audioSource = GetComponent<AudioSource>();
        }

        public void Start() {
            clips[0] = new List<AudioUnitGuy>();
            clips[1] = new List<AudioUnitGuy>();
            clips[2] = new List<AudioUnitGuy>();
            clips[3] = new List<AudioUnitGuy>();
            foreach(var audioUnit in soundUnits) {
                clips[(int)audioUnit.type].Add(audioUnit);
            }
        }

        public void PlayFx(SoundType type) {
            var clip = clips[(int)type];
            // A type with no configured units plays nothing. The pitch falls between the unit's
            // pinchMin and pinchMax, and the volume comes from the shared FX preference.
            if(clip.Count > 0) {
                var sound = clip[Utils.RandomRange(0, clip.Count - 1)];
                audioSource.pitch = Utils.RandomRange(sound.pinchMin, sound.pinchMax);
                audioSource.PlayOneShot(sound.clip, SingleDontDestroy<Preferency>.instance.volumeFX);
            }
        }
    }
}
