/*
 * Level-complete panel that writes MapManager's collected coin count into the "count" text on
 * show; hiding does nothing.
 */
using UnityEngine;
using Calretro.Game.Singleton;
using Calretro.Game.State;
using Calretro.Game.SaveDatas.Map;
using UnityEngine.UI;

namespace Calretro.Game.Gui.SingleScene.LevelCompleted
{
	public class UICompleteCash : IUIComplete
	{
		public override void Start()
		{
			base.Start();
		}

		public override void ShowResult()
		{
			txt.text = SingleDontDestroy<MapManager>.instance.coinsCollect.ToString();
		}
		
		public override void HideResult()
		{}
		
	}
}
