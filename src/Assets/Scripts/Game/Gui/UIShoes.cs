/*
 * Wrapper for the boots HUD element: Build finds the child UI_Boots, or the given name, under root
 * and returns null if it is absent. show writes the show flag but reads whether Boots_visible is
 * playing.
 */
using UnityEngine;

namespace Calretro.Game.Gui
{
	public class UIShoes
	{
		private const string UI_SHOES_NAME = "UI_Boots";

		JumpsCount countValues;
		Animator anim;
		
		public bool show
		{
			get{
				return anim.GetCurrentAnimatorStateInfo(0).IsName("Boots_visible");
			}
			set{
				anim.SetBool("show", value);
			}
		}
		
		public int jumpCount
		{
			get{
				return countValues.count;
			}
			set{
				countValues.count = value;
			}
		}

		public static UIShoes Build(Transform root, string name = null)
		{
			UIShoes result = null;
			Transform ptrShoes = root.FindChild(name == null ? UI_SHOES_NAME : name);
			if (ptrShoes != null)
			{
				result = new UIShoes();
				result.countValues = new JumpsCount(ptrShoes);
				result.anim = ptrShoes.GetComponent<Animator>();
			}

			return result;
		}

	}
}
