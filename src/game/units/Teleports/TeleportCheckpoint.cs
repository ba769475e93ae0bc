/*
 * Stores a snapshot of player state at a teleport so that it can be restored when the same level
 * is loaded again. MakeCheckpoint replaces any existing instance with a new GameObject. That
 * object holds the target and camera positions, the camera zone, the grenade count, MapManager's
 * collection state and each Player-tagged Guy's data. It also starts a coroutine that records
 * background data a second later. After a level load, OnLevelWasLoaded calls DestroySingleton if
 * the level name differs. Otherwise OnResurrection restores matching Guys and the collection
 * state, then moves the camera and backgrounds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Calretro.Game.Singleton;
using Calretro.Game.Camera;
using Calretro.Game.Fx;
using Calretro.Game.Units.Player;
using Calretro.Game.SaveDatas.Map;
using Calretro.Game.Blueprint;



namespace Calretro.Game.Units.Teleports
{
    public class TeleportCheckpoint : SingleDontDestroy<TeleportCheckpoint>
    {

        public string levelName
        {
            get { return _levelName; }
            private set { _levelName = value; }
        }
        private string _levelName;
        private int currentCoinsCollected;
        private List<string> currentWeaponsCollected;
        private List<BlueprintCollect> currentBlueprintCollected;

        public Vector2 toPosition { get; private set; }
        public Vector2 cameraToPosition { get; private set; }
        public string teleportName { get; private set; }
        public string moveLimitZone { get; private set; }
        public LinkedList<BgMove.Datas> allBgMove { get; private set; }
        public List<Guy.Data> guyData { get; private set; }
        public int grenadeCurrentThrow { get; private set;}


        public void OnLevelWasLoaded(int level)
        {
            // levelName was taken from FxLoaderView.currentLevelName when the checkpoint was made,
            // so only a reload of that same level resurrects from it.
            if (levelName != FxLoaderView.currentLevelName)
            {
                DestroySingleton();
                return;
            }

            OnResurrection();
        }

        public static TeleportCheckpoint MakeCheckpoint(Vector2 toPosition, Vector2 cameraToPosition, string teleportName, string zone, BgMove[] bgs, int grenadeCurrentThrow)
        {
            // At most one checkpoint is kept: the earlier one is released first, so each new
            // teleport overwrites the previous snapshot.
            if (instance != null)
            {
                instance.DestroySingleton();
            }

            var go = new GameObject("Teleport [DATA]");

            var teleport = go.AddComponent<TeleportCheckpoint>();
            teleport.toPosition = toPosition;
            teleport.cameraToPosition = cameraToPosition;
            teleport.teleportName = teleportName;
            teleport.moveLimitZone = zone;
            teleport.levelName = FxLoaderView.currentLevelName;
            teleport.grenadeCurrentThrow = grenadeCurrentThrow;

            // The coin count is stored as a value, while the two lists are kept as whatever
            // references MapManager returns; RestoreCurrentCollectedMap hands all three back.
            teleport.currentCoinsCollected = MapManager.instance.currentCollectedCoins;
            teleport.currentWeaponsCollected = MapManager.instance.currentCollectedWeapons;
            teleport.currentBlueprintCollected = MapManager.instance.currentCollectedBlueprints;

            var guy = GameObject.FindGameObjectsWithTag("Player");
            teleport.guyData = new List<Guy.Data>(guy.Length);

            for (int i = 0; i < guy.Length; i++)
            {
                // Every Player-tagged object is expected to carry a Guy; its data are later
                // matched back by guyName and guyId in OnResurrection.
                teleport.guyData.Add(guy[i].GetComponent<Guy>().data);
            }

            // allBgMove stays null until this coroutine has waited one second, so backgrounds are
            // captured as they are a second after the teleport.
            teleport.StartCoroutine(teleport.SaveBg(bgs));

            return teleport;
        }

        public static void MoveToCameraPosition(Vector2 cameraToPosition, string moveLimitZone, LinkedList<BgMove.Datas> allBgMove)
        {
            var cameraGo = GameObject.FindWithTag("MainCamera");

            if (cameraGo)
            {
                var cameraLookPlayer = cameraGo.GetComponent<CameraLookPlayer>();
                cameraLookPlayer.OnTeleportPosition(cameraToPosition, moveLimitZone);
            }

            // Returns early while SaveBg is still waiting, in which case only the camera is moved.
            if (allBgMove == null)
                return;

            var bgsOnWorld = GameObject.FindObjectsOfType<BgMove>();

            // Saved data are matched to scene objects by name. The first object with that name
            // gets them, and saved entries with no matching object are ignored.
            foreach (var bgData in allBgMove)
            {
                foreach (var bg in bgsOnWorld)
                {
                    if (bgData.name == bg.name)
                    {
                        bg.datas = bgData;
                        break;
                    }
                }
            }
        }

        public void OnResurrection()
        {
            var guy = GameObject.FindGameObjectsWithTag("Player");
            Guy currentGuy = null;
            Guy.Data player1Data = null;

            foreach (GameObject go in guy)
            {
                currentGuy = go.GetComponent<Guy>();
                if (currentGuy != null)
                {
                    // A Guy with no saved entry of the same name and id is left as it is and is
                    // not resurrected.
                    player1Data = guyData.Find(x => x.guyName == currentGuy.name && x.guyId == currentGuy.id);
                    if (player1Data != null)
                    {
                        currentGuy.OnResurrection(toPosition, player1Data, this.grenadeCurrentThrow);
                    }
                }
            }

            RestoreCurrentCollectedMap();
            TeleportCamera();
        }

        public void TeleportCamera()
        {
            MoveToCameraPosition(cameraToPosition, moveLimitZone, allBgMove);
        }

        void RestoreCurrentCollectedMap()
        {
            MapManager.instance.currentCollectedCoins = this.currentCoinsCollected;
            MapManager.instance.currentCollectedWeapons = this.currentWeaponsCollected;
            MapManager.instance.currentCollectedBlueprints = this.currentBlueprintCollected;
        }

        IEnumerator SaveBg(BgMove[] bgs)
        {
            allBgMove = null;

            // WaitForSeconds runs on scaled game time, so a paused or slowed game delays the
            // capture.
            yield return new WaitForSeconds(1.0f);

            allBgMove = new LinkedList<BgMove.Datas>();

            foreach (var bg in bgs)
            {
                allBgMove.AddLast(bg.datas);
            }
        }
    }
}
