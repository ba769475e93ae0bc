/*
 * Deactivates this gun pickup on start when ShopManager.IsCheckGun accepts its gun name; taking it
 * reports that name to MapManager, then hides it.
 */
using UnityEngine;
using Calretro.Game.Singleton;
using Calretro.Game.SaveDatas.Shop;
using Calretro.Game.SaveDatas.Map;

namespace Calretro.Game.Units.Player.Guns {
    public class FirstAddGun : MonoBehaviour
    {
        public void Start()
        {
            // Needs a ThrowedGun on this same GameObject, whose throwedGun string is the key.
            if (ShopManager.instance.IsCheckGun(this.GetComponent<ThrowedGun>().throwedGun.ToString()))
            {
                gameObject.SetActive(false);
            }
        }

        public void OnTake(ThrowedGun gun)
        {
			MapManager.instance.OnCollectGun (gun.throwedGun.ToString ());
            gameObject.SetActive(false);
        }
    }

}
