/*
 * Level-complete panel showing blueprint parts as "collected / total", where collected adds this
 * run's parts to the level's saved count.
 */
using UnityEngine;
using UnityEngine.UI;
using Calretro.Game.Singleton;
using Calretro.Game.SaveDatas.Map;
using Calretro.Game.Fx;
using Calretro.Game.State;

namespace Calretro.Game.Gui.SingleScene.LevelCompleted
{
	public class UICompleteBlueprints : IUIComplete
	{
		public int blueprintAllParts = 5;

		public override void Start()
		{
			base.Start();
		}
		
		public override void ShowResult()
		{
			var result = SingleDontDestroy<MapManager>.instance.GetLevel(FxLoaderView.currentLevelName);
			int runParts = SingleDontDestroy<MapManager>.instance.currentCollectedBlueprints.Count;
			// Example: 2 saved plus 1 this run gives "3 / 5"; without saved level or blueprint
			// data only the run count is shown.
			if(result!=null &&result.blueprint!=null)
			{
				txt.text = string.Format("{0} / {1}", result.blueprint.collected + runParts, blueprintAllParts);
			}
			else
				txt.text = string.Format("{0} / {1}", runParts, blueprintAllParts);
		}
			
		public override void HideResult()
		{}
		
	}
}
