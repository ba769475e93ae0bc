/*
 * At start, walks the direct children of this object and records each one that carries a
 * BlueprintLevelCollect. It matches each such child by object name against the finished levels in
 * MapManager. Only children whose finished level has a blueprint are activated and handed that
 * blueprint; the rest keep their existing active state.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using Calretro.Game.Singleton;
using Calretro.Game.SaveDatas.Map;
using Calretro.Game.SaveDatas.Map.Xml;
using Calretro.Game.Units.Player;

namespace Calretro.Game.Blueprint
{
	public class BlueprintShopManager : SingleTemp<BlueprintShopManager>
	{
		private List<BlueprintLevelCollect> levelCollectedAll = new List<BlueprintLevelCollect>();
		public void Start()
		{
			var allLevels = MapManager.instance.allLevelsFinish;
			Level level = null;
			BlueprintLevelCollect currentCollect = null;

			foreach(Transform tform in transform)
			{
				currentCollect = tform.GetComponent<BlueprintLevelCollect>();
				if(currentCollect != null)
				{
					levelCollectedAll.Add(currentCollect);
					level = allLevels.Find(x => { return x.name == currentCollect.name; });
					if( level != null && level.blueprint != null)
					{
						tform.gameObject.SetActive(true);
						currentCollect.OnActiveBlueprintPart(level.blueprint);
					}
				}
			}
		}
	}
}
