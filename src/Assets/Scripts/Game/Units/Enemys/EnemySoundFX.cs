/*
 * Plays enemy sound effects: Start sorts the inspector-set audios into per-type lists, and PlayFx
 * picks a random entry of the requested type, sets a random pitch and plays it once at the stored
 * FX volume.
 */
using UnityEngine;
using System.Collections.Generic;
using Calretro.Game.Sound;
using Calretro.Game.Inputs;
using Calretro.Game.Singleton;

namespace Calretro.Game.Units.Enemys
{
	public class EnemySoundFX : MonoBehaviour 
	{
		[System.Serializable]
		public class AudioEnemy : AudioUnit
		{
			public EnemySoundFX.SoundType type;
		}

		
		public enum SoundType 
		{
			attack,
		}


		public EnemySoundFX.AudioEnemy[] audios;

		private AudioSource audioSource;
		/// <summary>
		/// Indexed by the integer value of SoundType; Start creates only the attack slot.
		/// </summary>
		private List<AudioEnemy>[] clips = new List<AudioEnemy>[4];
		public void Awake()
		{
			audioSource = GetComponent<AudioSource>();
		}
		public void Start()
		{		
			// The list must exist before the loop adds entries to it.
			clips[(int)SoundType.attack] = new List<AudioEnemy>();
			foreach(AudioEnemy o in audios)
			{
				clips[(int)o.type].Add(o);
			}
		}

		public void PlayFx(SoundType type)
		{
			List<AudioEnemy> list = clips[(int)type];

			// An empty list plays nothing.
			if(list.Count > 0)
			{
				AudioEnemy audio = list[ Utils.RandomRange(0, list.Count - 1)];
				// The pitch stays on the shared source until the next call sets it.
				audioSource.pitch = Utils.RandomRange(audio.pinchMin, audio.pinchMax);
				audioSource.PlayOneShot(audio.clip, SingleDontDestroy<Inputs.MusicSound.Preferency>.instance.volumeFX);
			}
		}
	}
}
