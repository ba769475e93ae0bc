/*
 * Quiet exit that clears "Guy_Completed" and ends the music, waits for "Fade_complete_out" plus
 * two seconds, then loads menuSceneName.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Calretro.Game.Units.Teleports {
	public class TeleBetweenLevelsQuiet : TeleBetweenLevels {
		protected override IEnumerator<bool> StExit() {
			fade.SetBool("Guy_Completed", false);
			Singleton.SingleDontDestroy<Music.MusicManager>.instance.OnCurrentMusicEnd();
			do { yield return true; } while (!isFadeOut);
			// Example: fade out reached at Time.time 10 waits until 12 before loading.
			var time = 2f + Time.time;
			do { yield return true; } while (Time.time < time);
			state.SetState(StExitAndLoadMenu);
		}
	}
}
