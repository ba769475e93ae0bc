/*
 * Quiet co-op exit. It clears "Guy_Completed", ends the music, and records the next level and the
 * UI cash count in ContainerMultiPlayer. It waits for the fade to finish, then replaces any
 * starter with a fresh one that snapshots the collected items. Two seconds later it loads
 * nextSceneName.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Calretro.Game.Units.Teleports {
	public class TeleBtwQuietCoOp : TeleBetweenLevels {
		protected override IEnumerator<bool> StExit() {
			fade.SetBool("Guy_Completed", false);
			Singleton.SingleDontDestroy<Music.MusicManager>.instance.OnCurrentMusicEnd();
			Singleton.SingleDontDestroy<ContainerMulti.ContainerMultiPlayer>
				.instance.SetMultiLevel(nextSceneName);
			// The scene's GUIManager instance must be a UIPlayersManager for this cast.
			Game.Singleton.SingleDontDestroy<ContainerMulti.ContainerMultiPlayer>.instance.container = 
				((Gui.CoOp.GameUI.UIPlayersManager)Game.Singleton.SingleTemp<Game.Gui.GUIManager>.instance).cashCount;
			do { yield return true; } while (!isFadeOut);
			// The old starter is removed before the new object is made, so the snapshot belongs to
			// the new instance.
			TeleBtwQuietCoOpStarter.OnDestroyStarter();
			var saveStart = new GameObject("SAVE START BTW COOP");
			saveStart.AddComponent<TeleBtwQuietCoOpStarter>().SaveStart(nextSceneName);
			var time = 2f + Time.time;
			do { yield return true; } while (Time.time < time);
			state.SetState(StExitAndLoadNextLevel);
		}
	}
}
