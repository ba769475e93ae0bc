/*
 * Keeps the attached AudioSource volume matched to the Preferency effects volume, using 0 when
 * that singleton is missing. On each enable except the first, it replays the source's clip at that
 * volume and sets a random pitch between pinchMin and pinchMax.
 */
using UnityEngine;
using Calretro.Game.Singleton;
using Calretro.Game.Inputs.MusicSound;

namespace Calretro.Game.Sound
{
	public class SoundVolume : MonoBehaviour
	{
		AudioSource audioSource;
		bool firstLockSound;
		public float pinchMin = 1f;
		public float pinchMax = 1f;
		
		public void OnEnable ()
		{
			Volume();
			
			// The enable right after Awake only sets the volume, so no sound plays when the object
			// first appears.
			if (firstLockSound)
			{
				firstLockSound = false;
				return;
			}
				
			audioSource.PlayOneShot(audioSource.clip, Volume());
			audioSource.pitch = Utils.RandomRange(pinchMin, pinchMax);
		}
		
		public void Awake ()
		{
			firstLockSound = true;
			audioSource = GetComponent<AudioSource>();
			Volume();
		}
		
		float Volume()
		{
			var volume = SingleDontDestroy<Preferency>.instance != null ? SingleDontDestroy<Preferency>.instance.volumeFX : 0f;
			
			audioSource.volume = volume;
			
			return volume;
		}
	}
}
