/*
 * Shows the number of jumps as markers under "_jumps", gathered in order from children named 1, 2
 * and so on, with missing names skipped.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Calretro.Game.Gui
{
	class JumpsCount
	{
		GameObject[] points;
		public JumpsCount(Transform root)
		{
			Transform shoesCount = root.FindChild("_jumps");
			List<GameObject> tmp = new List<GameObject>();
			Transform child = null;
			for(int i=0, count=shoesCount.childCount; i<count; ++i)
			{
				child = shoesCount.FindChild((i+1).ToString());
				if(child!=null)
					tmp.Add(child.gameObject);
			}
			points = tmp.ToArray();
		}

		/// <summary>
		/// Это для индикации. по-факту можно ставить сколько душе угодно
		/// </summary>
		/// <value>The count.</value>
		int _count;
		public int count
		{
			get{
				return _count;
			}
			set
			{
				// Clamped to the marker count, so 7 with five markers shows all five and stores 5,
				// while a negative value shows none.
				value = Mathf.Clamp(value, 0, points.Length);

				for (int i = 0, length = value; i < length; ++i)
					points[i].SetActive(true);

				for (int i = value, length=points.Length; i < length; ++i)
					points[i].SetActive(false);

				_count = value;
			}

		}


	}
}
