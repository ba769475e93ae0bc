/*
 * Snapshot of coins, weapons and blueprints taken when a quiet co-op exit starts the next level.
 * It persists across the load and destroys itself when a different level loads. The list getters
 * return new lists built from the stored ones. They need SaveStart to have run first, which
 * isSaveStart reports; before that the stored lists are null and the List constructor throws.
 */
using System.Collections.Generic;
using Singleton = Calretro.Game.Singleton;
using Calretro.Game.SaveDatas.Map;
using Calretro.Game.Blueprint;
using Calretro.Game.Fx;

namespace Calretro.Game.Units.Teleports {
	public class TeleBtwQuietCoOpStarter : Singleton.SingleDontDestroy<TeleBtwQuietCoOpStarter> {
		private bool isSaved;
		private int _savedCollectedCoins;
		private List<string> _savedCollectedWeapons;
		private List<BlueprintCollect> _savedCollectedBlueprints;
		private string _levelName;

		public string levelName { get { return _levelName; } set { _levelName = value; } }

		public int savedCollectedCoins { get { return _savedCollectedCoins; } }
		public List<string> savedCollectedWeapons { get { return new List<string>(_savedCollectedWeapons); } }
		public List<BlueprintCollect> savedCollectedBlueprints { get { return new List<BlueprintCollect>(_savedCollectedBlueprints); } }
		public bool isSaveStart { get { return isSaved; } }

		/// <summary>
		/// The static instance is cleared and the object removed immediately, so a replacement
		/// created right after is not confused with it.
		/// </summary>
		public static void OnDestroyStarter() {
			if (Singleton.SingleDontDestroy<TeleBtwQuietCoOpStarter>.instance != null) {
				var go = Singleton.SingleDontDestroy<TeleBtwQuietCoOpStarter>.instance.gameObject;
				Singleton.SingleDontDestroy<TeleBtwQuietCoOpStarter>.instance = null;
				DestroyImmediate(go);
			}
		}

		public void OnLevelWasLoaded(int level) {
			// Keeps the snapshot only for the level it was saved for.
			if (FxLoaderView.currentLevelName != levelName) { Destroy(gameObject); }
		}

		public void SaveStart(string levelName) {
			var mapInstance = Singleton.SingleDontDestroy<MapManager>.instance;

			isSaved = true;
			_levelName = levelName;
			_savedCollectedCoins = mapInstance.currentCollectedCoins;
			_savedCollectedWeapons = mapInstance.currentCollectedWeapons;
			_savedCollectedBlueprints = mapInstance.currentCollectedBlueprints;
		}
	}
}
