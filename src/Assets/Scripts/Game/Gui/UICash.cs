/*
 * Wraps the Text label found at UI_Cash/_count under a root; Build returns null if either child or
 * the Text component is missing, and Text reads or replaces the label's string.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Calretro.Game.Gui
{
	public class UICash
	{
		private static readonly string NAME = "UI_Cash";
		private static readonly string COUNT = "_count";
		private Text txt;

		public string Text
		{
			get
			{
				return txt.text;
			}
			set
			{
				txt.text = value;
			}
		}

		public static UICash Build(Transform root)
		{
			Transform ptrUiCash = root.FindChild(NAME);
			if (!ptrUiCash)
				return null;

			Transform ptrCount = ptrUiCash.FindChild(COUNT);
			if (!ptrCount)
				return null;

			Text txt = ptrCount.GetComponent<Text>();
			if(txt==null)
				return null;

			return new UICash() { txt=txt };
		}
	}

}
