/*
 * Co-op exit that finishes the level and goes straight to loading the next one. It removes any
 * saved starter and records nextSceneName in ContainerMultiPlayer before the load.
 */
using System.Collections.Generic;

namespace Calretro.Game.Units.Teleports {
	public class TeleBetweenLevelsCoOp : TeleBetweenLevels {
		protected override IEnumerator<bool> StExit() {
			Singleton.SingleDontDestroy<SaveDatas.Map.MapManager>.instance.FinishLevel();
			// Switches at once, skipping the fade wait used by the quiet variants.
			state.SetState(StExitAndLoadNextLevel);
			yield return false;
		}

		protected override IEnumerator<bool> StExitAndLoadNextLevel() {
			TeleBtwQuietCoOpStarter.OnDestroyStarter();
			Singleton.SingleDontDestroy<ContainerMulti.ContainerMultiPlayer>
				.instance.SetMultiLevel(nextSceneName);
			Fx.FxLoaderView.LoadScene(nextSceneName);
			while (true) { yield return true; }
		}
	}
}
