using UnityEngine;

namespace Calretro.Game.Fx {
	public class FxActiveObjectBuild : MonoBehaviour {
		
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
		
#if UNITY_ANDROID
		private const BuildVersion CURRENT_BUILD = BuildVersion.android;
#elif UNITY_IOS
		private const BuildVersion CURRENT_BUILD = BuildVersion.ios;
#else
		private const BuildVersion CURRENT_BUILD = BuildVersion.pc;
#endif
		
		public void Start () {
			foreach (UnitsGroup item in groups) {
				if ( item.buildVersion == CURRENT_BUILD )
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
