/*
 * Level-complete panel: if MapManager holds a collected weapon, it sets weapon_show and activates
 * the child named after it; hiding clears the flag.
 */
using UnityEngine;
using Calretro.Game.Singleton;
using Calretro.Game.State;
using Calretro.Game.SaveDatas.Map;
using Calretro.Game.SaveDatas.Map.Xml;
using UnityEngine.UI;

namespace Calretro.Game.Gui.SingleScene.LevelCompleted
{
	public class UICompleteWeapons : IUIComplete
	{
		/// <summary>
		/// Own Animator, separate from the parent one the base class reads.
		/// </summary>
		Animator anime;

		public override void Start()
		{
			base.Start();
			anime = GetComponent<Animator>();
		}


		public override void ShowResult()
		{
			Weapon wep = SingleDontDestroy<MapManager>.instance.weaponCollect;
			if(wep!=null)
			{
				anime.SetBool("weapon_show", true);
				transform.FindChild(wep.name).gameObject.SetActive(true);
			}
		}

		public override void HideResult()
		{
			anime.SetBool("weapon_show", false);
		}


	}
}
