/*
 * Plays a randomly chosen entry of clips at a random pitch within that entry's pinchMin to
 * pinchMax range, using the effects volume from the Preferency singleton. With playOnEnabled set,
 * it plays on each enable.
 */
using UnityEngine;
using Calretro.Game.Singleton;
using Calretro.Game.Inputs.MusicSound;

namespace Calretro.Game.Sound
{
	[System.Serializable]
	public class AudioUnit
	{
		public AudioClip clip;
		public float pinchMin = 1f;
		public float pinchMax = 1f;
	}
	
	public class SoundMultiAudio : MonoBehaviour
	{
		public AudioUnit[] clips;
		public bool playOnEnabled;
		AudioSource audioSource;
		
		public void OnEnable ()
		{
			// Awake runs before OnEnable, so audioSource is already cached here.
			if (playOnEnabled)
				PlaySound();
		}
		
		public void Awake ()
		{
			audioSource = GetComponent<AudioSource>();
		}
		
		public void PlaySound()
		{
			// An empty clips array plays nothing.
			if (clips.Length > 0)
			{
				var unit = clips[Utils.RandomRange(0, clips.Length -  1)];
				
				audioSource.pitch = Utils.RandomRange(unit.pinchMin, unit.pinchMax);
				audioSource.PlayOneShot(unit.clip, SingleDontDestroy<Preferency>.instance.volumeFX);
			}
		}
	}
}
