using UnityEngine;

namespace Calretro.Game.Gui.GameGUI.Grenades
{
	/// <summary>
	/// Граната и показатели
	/// </summary>
	class UIGrenade
	{
		private static readonly string NAME = "UI_Grenade";

		GameObject ui;
		Animator uiAnims;
		UIGrenadePoints points;

		/// <summary>
		/// Не может быть построен на основе "пустого" ui. UI_Grenade
		/// </summary>
		/// <param name="root">Root.</param>
		/// <param name="name">Имя UI-гранаты. Если игнорируем, тогда ее имя по умолчанию</param>
		public static UIGrenade Build(Transform root, string name = null)
		{
			Transform ptrGrenade = root.FindChild(name==null? NAME : name);
			if(ptrGrenade==null)
				return null;

			UIGrenadePoints points = UIGrenadePoints.Build(ptrGrenade);
			if(points==null)
				return null;

			UIGrenade ui = new UIGrenade();
			ui.ui = ptrGrenade.gameObject;
			ui.uiAnims = ui.ui.GetComponent<Animator>();
			ui.points = points;

			return ui;
		}

		public void SetCount(int val)
		{
			points.pointsCount = val;
			if(points.pointsCount>0)
				uiAnims.SetBool("isFuel", true);
			else
				uiAnims.SetBool("isFuel", false);
		}

	}
}
