/*
 * Plays level 1 to its exit, through a checkpoint teleport and through a death, checking what
 * MapManager saves, the scene FxLoaderView reports and what the reloaded player carries.
 * StartLevel must run first, because it sets guy and Teleport places the teleport at guy's
 * position. After a death the level reloads, so the test finds the new Guy instead of reading guy.
 */
using Calretro.Game.Blueprint;
using Calretro.Game.Fx;
using Calretro.Game.Hit;
using Calretro.Game.SaveDatas.Map;
using Calretro.Game.Units.Player;
using Calretro.Game.Units.Teleports;
using UnityEngine;
using Xunit;

namespace Calretro.Tests
{
    public class LevelFlowTests : GameTest
    {
        private Guy guy;

        private void StartLevel()
        {
            guy = StartLevel1();
        }

        /// <summary>Walks the player of the start's level over its coins to the exit.</summary>
        private void WalkToTheExit()
        {
            // Holding right for 4.5 s must pass the level's three coins and reach the exit; the
            // extra second lets the result screen come up.
            Engine.Press(KeyCode.RightArrow);
            Host.Run(4.5f);
            Engine.Release(KeyCode.RightArrow);
            Host.Run(1f);
        }

        [Fact]
        public void TheExitSavesTheLevelAndTheResultScreenShowsTheRun()
        {
            StartLevel();
            Engine.Build(() =>
            {
                // Parts at x = 8 and x = 10, at the player's height of 0.8, lie on the walk, so
                // both are taken. For example, x = 8 gives the name "blueprint_8" and the nameId
                // "p8". Each area Rect(-0.5, -0.5, 1, 1) spans -0.5 to 0.5 on both axes.
                foreach (float x in new[] { 8f, 10f })
                {
                    var part = new GameObject("blueprint_" + x).AddComponent<BlueprintCollect>();
                    part.transform.position = new Vector3(x, 0.8f, 0f);
                    part.nameId = "p" + x;
                    part.type = Calretro.Game.SaveDatas.Map.Xml.Blueprint.Type.zigZag;
                    part.area = new Rect(-0.5f, -0.5f, 1f, 1f);
                }
            });
            WalkToTheExit();

            // The result screen and the saved record agree on 3 coins and 2 blueprints, and
            // leaving by Menu keeps the 3 coins.
            Assert.Equal("3", Host.Text("Completed/cash/count"));
            Assert.Equal("2 / 5", Host.Text("Completed/blueprints/count"));
            Assert.Equal(3, MapManager.instance.GetLevel("level_1").coins);
            Assert.Equal(2, MapManager.instance.GetLevel("level_1").blueprint.collected);

            Host.Click("Menu");
            Host.Run(0.5f);
            Assert.Equal("menu_main", FxLoaderView.currentLevelName);
            Assert.Equal(3, MapManager.instance.GetLevel("level_1").coins);
        }

        [Fact]
        public void ContinueLoadsTheNextLevelAndTheRecordStays()
        {
            StartLevel();
            WalkToTheExit();

            Host.Click("Continue");
            Host.Run(0.5f);

            Assert.Equal("level_2", FxLoaderView.currentLevelName);
            Assert.Equal(3, MapManager.instance.GetLevel("level_1").coins);
        }

        /// <summary>A teleport of the level at the player's start, to (20, 0.8), taken by pressing up; it may save a checkpoint.</summary>
        private TeleBetweenPoints Teleport(bool checkPoint)
        {
            // Set inside the Build callback, so the return relies on Build having run that
            // callback.
            TeleBetweenPoints teleport = null;
            Engine.Build(() =>
            {
                teleport = new GameObject("Teleport").AddComponent<TeleBetweenPoints>();
                // Placed at the player's position, so the player starts inside the 1 × 2 trigger
                // and only needs to press up.
                teleport.transform.position = guy.transform.position;
                teleport.trigger = new TeleBetweenPoints.Trigger { size = new Vector2(1f, 2f) };
                teleport.guyTeleportPosition = new Vector2(20f, 0.8f);
                teleport.activeTeleportKeyUp = true;
                teleport.checkPoint = checkPoint;
                teleport.fade = teleport.gameObject.AddComponent<Animator>();
            });
            return teleport;
        }

        [Fact]
        public void UpOnATeleportMovesThePlayerToItsOtherPoint()
        {
            StartLevel();
            Teleport(false);
            Host.Run(0.5f);
            // Standing in the trigger alone doesn't move the player off x = 0.
            Assert.Equal(0f, guy.transform.position.x, 1);

            Engine.Press(KeyCode.UpArrow);
            Host.Run(0.5f);
            Engine.Release(KeyCode.UpArrow);
            Host.Run(0.5f);

            Assert.Equal(20f, guy.transform.position.x, 1);
            Assert.True(guy.gameObject.activeSelf);
            // checkPoint was false, so no checkpoint is recorded.
            Assert.Null(guy.teleEnteredCheckpoint);
        }

        [Fact]
        public void AfterADeathTheLevelReloadsAtTheCheckpointWithWhatWasCarried()
        {
            StartLevel();
            // 2 coins, the uzi gun and the grenades are taken before the checkpoint, and 5 more
            // coins after it. The reloaded player must be at (20, 0.8) with the gun and the
            // grenades, and the coin count must be back at 2.
            MapManager.instance.OnCollectCoins(2);
            guy.mgGuns.ActiveGunNameA = "uzi_gun";
            guy.OnTakeGrenades();
            int grenades = guy.mgGrenade.currentThrowCount;
            Teleport(true);
            Host.Run(0.2f);
            Engine.Press(KeyCode.UpArrow);
            Host.Run(0.5f);
            Engine.Release(KeyCode.UpArrow);
            MapManager.instance.OnCollectCoins(5);

            guy.OnHit(new HitMessage());
            // dieTime plus half a second leaves time for the reload after the death.
            Host.Run(guy.dieTime + 0.5f);

            Guy back = Find<Guy>();
            Assert.NotSame(guy, back);
            Assert.Equal(new Vector3(20f, 0.8f, 0f), back.transform.position);
            Assert.Equal("uzi_gun", back.mgGuns.ActiveGunNameA);
            Assert.Equal(grenades, back.mgGrenade.currentThrowCount);
            Assert.Equal(2, MapManager.instance.currentCollectedCoins);
        }
    }
}
