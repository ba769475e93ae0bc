using UnityEngine;

namespace Calretro.Game.Fx {
	public class FxActiveObiectBuild : MonoBehaviour {
		
		public enum BuildVersion {
			pc,
			android,
			ios
		}
		
		[System.Serializable]
		public class UnitsGroup {
			public BuildVersion buildVersion;
			public GameObject[] units;
		}
		
		public UnitsGroup[] groups;
		
		public void Start () {
			foreach (UnitsGroup item in groups) {
				if ( item.buildVersion == BuildVersion.android )
				foreach (GameObject u in item.units)
				{
					if ( u != null ) {
						u.SetActive(true);
					}
				}
			}
		}
		
	}
	
}
