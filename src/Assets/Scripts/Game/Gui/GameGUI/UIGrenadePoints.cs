/*
 * Shows a count of grenades as a row of marker objects: Build collects the children named f1, f2
 * and so on under "_granade", and setting pointsCount shows the first markers and hides the rest.
 */
using UnityEngine;

namespace Calretro.Game.Gui.GameGUI.Grenades
{
	/// <summary>
	/// Grenades point. UI
	/// </summary>
	class UIGrenadePoints
	{
		private static readonly string GRENADE_POINTS = "_granade";

		GameObject[] points;
		int _pointsCount;



		public int pointsCount {
			get {
				return _pointsCount;
			}
			set {
				_pointsCount = value;
				// i carries into the second loop, so a count of 3 shows slots 0-2 and hides the
				// rest; zero or a negative count hides all, and empty slots are skipped.
				int i=0;
				for(; i<_pointsCount; ++i) 
					if(points[i]!=null)
						points[i].SetActive(true);

				for(; i<points.Length; ++i)
					if(points[i]!=null)
						points[i].SetActive(false);
			}
		}

		public UIGrenadePoints()
		{}

		public static UIGrenadePoints Build(Transform root)
		{
			Transform ptrPoints = root.FindChild(GRENADE_POINTS);
			if(!ptrPoints)
				return null;
			if (ptrPoints.childCount < 10)
				return null;
			
			GameObject[] points = new GameObject[15];
			Transform child = null;
			//построить массив(будем обращаться как к числам в простасти 1-10 ), 
			for(int i=1, count=ptrPoints.childCount; i<=count; ++i)
			{
				child = ptrPoints.FindChild("f"+i);
				if(child!=null)
					points[i - 1] = child.gameObject;
			}

			return new UIGrenadePoints() { points=points };
		}
		
		



	}//end class
}//end namespace
