/*
 * Lets a pooled object undo changes to named children between uses. Each time the object is
 * enabled, every RestoreUnit clones its child into a hidden sibling. When the pool calls
 * OnRestoreUnit, the clone is switched back to the original's active state and the used child is
 * destroyed, so the next use starts from a fresh copy.
 */
using UnityEngine;

namespace Calretro.Game.PoolMngr {
	public class RestoreOnPool : MonoBehaviour {

		public RestoreUnit[] units;

		public void OnEnable(){
			for (int u = 0; u < units.Length; u++) {
				if (units [u] != null) {
					// A false return means no child had the unit's name or cloning failed; the
					// error is logged and the remaining units still run.
					if(!units[u].MakeCopy(transform)){
						Debug.LogError( string.Format("RestoreUnit can't make copy: [{0}]", units[u].name) );
					}
				}
			}
		}

		public void OnRestoreUnit(){
			for (int u = 0; u < units.Length; u++) {
				if (units [u] != null) {
					units[u].OnRestore();
				}
			}
		}
	}

	[System.Serializable]
	public class RestoreUnit{

		public string name;

		private Transform unitParent;

		private Transform findUnit;
		private GameObject saveUnit;
		private bool saveActiveUnit;

		public void OnRestore(){
			if (saveUnit != null) {
				saveUnit.SetActive (saveActiveUnit);
			}
			if (findUnit != null) {
				GameObject.Destroy(findUnit.gameObject);
			}
		}
		
		/// <summary>
		/// The clone starts with no parent, so its local position equals the child's local values.
		/// SetParent with worldPositionStays false then keeps those values relative to the same
		/// parent. The clone is hidden and renamed to drop "(Clone)", so the next lookup by name
		/// finds it once the old child is destroyed.
		/// </summary>
		public bool MakeCopy(Transform root){
			findUnit = root.FindChild (name);
			if (findUnit != null) {
				saveUnit = GameObject.Instantiate (findUnit.gameObject);
				
				if (saveUnit != null) {
					
					unitParent = findUnit.parent;
					
					saveActiveUnit = findUnit.gameObject.activeSelf;
					
					saveUnit.SetActive (false);
					
					saveUnit.transform.localPosition = findUnit.localPosition;
					saveUnit.transform.localRotation = findUnit.localRotation;
					
					saveUnit.transform.SetParent (unitParent, false);
					saveUnit.name = findUnit.name;
					
					return true;
				}
			}
		
			return false;
		}
	}
}
