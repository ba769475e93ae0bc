/*
 * Plays one looping music track at a time and crossfades between tracks. MusicManager looks up a
 * Unit by name and builds a MusicUnit object for it. MusicStarter asks for the track named after
 * the current level. Each MusicUnit runs its own state sequence: it fades in, plays, fades out
 * once told the music has ended, and then destroys itself. This lets an old track keep fading out
 * while a new one fades in.
 */
using UnityEngine;
using System.Collections;
using Calretro.Game.Singleton;
using Calretro.Game.Inputs.MusicSound;
using Calretro.Game.Fx;
using System.Collections.Generic;
using Calretro.Game.State;

namespace Calretro.Game.Music {
    public class MusicManager : SingleDontDestroy<MusicManager>
    {

        [System.Serializable]
        public class Unit
        {
            public string name;
            public float fadeTime;
            public AudioClip music;
        }

        public Unit[] units;

        private MusicUnit currentMusic;

        /// <summary>
        /// Asking for the track already playing returns early so it does not restart. Otherwise the
        /// current track is told to fade out. A name that matches no Unit leaves nothing playing,
        /// and only the first matching Unit is used.
        /// </summary>
        public void OnMusicPlay(string name)
        {
            if (currentMusic != null && currentMusic.unitName == name)
            {
                return;
            }

            OnCurrentMusicEnd();

            for (int k = 0; k < units.Length; k++)
            {
                if (units[k].name == name)
                {
                    currentMusic = MusicUnit.Build(units[k]);
                    break;
                }
            }
        }

        public void OnCurrentMusicEnd()
        {
            if (currentMusic != null)
            {
                currentMusic.OnMusicEnd();
                currentMusic = null;
            }
        }
    }

    public class MusicStarter : MonoBehaviour
    {
        public void Start()
        {
            if (MusicManager.instance != null)
            {
                MusicManager.instance.OnMusicPlay(FxLoaderView.currentLevelName);
            }
        }
    }

    public class MusicUnit : MonoBehaviour
    {

        private MusicManager.Unit unit;
        private States state;

        private AudioSource audioSource;

        public string unitName
        {
            get {
                return unit.name;
            }
        }

        public void OnMusicEnd()
        {
            // Only sets a marker; StPlay reads it on a later frame and moves to the fade-out.
            state.SetMarkerBool("end music", true);
        }

        /// <summary>
        /// The object is kept across scene loads so a fade is not cut short when the level changes.
        /// The clip loops and does not start on its own; StFadeIn starts it.
        /// </summary>
        public static MusicUnit Build(MusicManager.Unit unit)
        {
            GameObject gObj = new GameObject(string.Format("[Music Unit: {0}]", unit.name));
            MusicUnit mu = gObj.AddComponent<MusicUnit>();
            mu.audioSource = gObj.AddComponent<AudioSource>();
            mu.audioSource.clip = unit.music;
            mu.audioSource.playOnAwake = false;
            mu.audioSource.loop = true;
            mu.unit = unit;

            DontDestroyOnLoad(gObj);
            return mu;
        }

        public void Start()
        {
            state = new States(StFadeIn);
        }

        /// <summary>
        /// Hands each frame to the States object that runs the current state.
        /// </summary>
        public void Update()
        {
            state.Update();
        }

        IEnumerator<bool> StFadeIn()
        {
            audioSource.volume = 0;
            audioSource.Play();

            while (true)
            {
                if (Preferency.instance.volumeMusic - audioSource.volume <= 0.05f)
                {
                    state.SetState(StPlay);
                    break;
                }

                // With t = deltaTime / fadeTime, each frame closes that fraction of the gap. For
                // example, fadeTime 2 and deltaTime 0.02 give t = 0.01, so the volume approaches
                // the target gradually. A fadeTime of 0 makes t infinite, and Lerp clamps it to 1,
                // so the volume jumps straight to the target.
                audioSource.volume = Mathf.Lerp(audioSource.volume, Preferency.instance.volumeMusic, Time.deltaTime / unit.fadeTime);

                yield return true;
            }
        }

        private IEnumerator<bool> StPlay()
        {
            // The preferred music volume is reapplied every 0.3 seconds, so a settings change
            // takes effect while the track plays.
            float time = Time.time + 0.3f;

            while (true) {

                if (state.GetMarkerBoolAndClean("end music"))
                {
                    state.SetState(StFadeOut);
                    break;
                }

                if (Time.time > time)
                {
                    time = Time.time + 0.3f;
                    audioSource.volume = Preferency.instance.volumeMusic;
                }
                yield return true;
            }
        }

        IEnumerator<bool> StFadeOut()
        {
            while (true)
            {
                // Fades out the same way as StFadeIn fades in, and stops at 0.01 because Lerp only
                // approaches 0.
                if (audioSource.volume <= 0.01f)
                {
                    state.SetState(StEnd);
                    break;
                }

                audioSource.volume = Mathf.Lerp(audioSource.volume, 0, Time.deltaTime / unit.fadeTime);

                yield return true;
            }
        }

        IEnumerator<bool> StEnd()
        {
            audioSource.Stop();
            Destroy(gameObject);
            // Keeps yielding so the state machine still has a running state until Unity destroys
            // the object.
            while (true)
            {
                yield return true;
            }
        }
    }
}
