/*
 * Moves level 1's player by keys and touches and through hits, deaths and respawns, checking its
 * position, clips, flags, HUD counts and the coins MapManager holds. StartLevel loads level 1
 * through the base class and lets it settle for half a second. Tests then add objects with
 * Engine.Build and press keys through Engine or Host. Apex measures jump heights, and DeathsHud
 * replaces the level's GUIManager to count deaths.
 */
using Calretro.Game.Fx;
using Calretro.Game.Gui;
using Calretro.Game.Hit;
using Calretro.Game.SaveDatas.Map;
using Calretro.Game.Singleton;
using Calretro.Game.Units.Player;
using Calretro.Game.Units.Player.Property;
using UnityEngine;
using Xunit;

namespace Calretro.Tests
{
    public class PlayerTests : GameTest
    {
        /// <summary>
        /// After a reload without a respawn, this points to the destroyed player, which compares
        /// equal to null.
        /// </summary>
        private Guy guy;

        /// <summary>Starts on the level of the start, with the persistent managers of the boot scene.</summary>
        private void StartLevel()
        {
            guy = StartLevel1();
            Host.Run(0.5f);
        }

        /// <summary>
        /// Holds jump for holdJump seconds within a fixed 2 s and returns the highest y reached
        /// above the starting y. Release is called on each frame from the first one whose t reaches
        /// holdJump, so even a 0.02 hold lasts at least one frame.
        /// </summary>
        private float Apex(float holdJump)
        {
            float start = guy.transform.position.y, top = start;
            Engine.Press(KeyCode.Z);
            for (float t = 0f; t < 2f; t += Engine.frameTime)
            {
                if (t >= holdJump)
                    Engine.Release(KeyCode.Z);
                Engine.Step();
                top = Mathf.Max(top, guy.transform.position.y);
            }
            return top - start;
        }

        /// <summary>The HUD of a level, which hears of each death.</summary>
        private class DeathsHud : GUIManager
        {
            /// <summary>
            /// Counts the GuyDie calls.
            /// </summary>
            public int deaths;

            public override void GuyDie(Guy guy)
            {
                deaths++;
            }
        }

        [Fact]
        public void AHitKillsItAndItComesBackAtTheRespawnBlinking()
        {
            StartLevel();
            // Removed at once so that the DeathsHud built next is the level's only GUIManager.
            Object.DestroyImmediate(Find<GUIManager>().gameObject);
            DeathsHud hud = null;
            Engine.Build(() =>
            {
                hud = new GameObject("GUI").AddComponent<DeathsHud>();
                var respawn = new GameObject("Respawn");
                // One respawn point, the child "1" at (6, 0.8), where the player must come back
                // after dieTime.
                new GameObject("1").transform.SetParent(respawn.transform);
                respawn.transform.GetChild(0).position = new Vector3(6f, 0.8f, 0f);
                respawn.AddComponent<Calretro.Game.Respawn.Respawn>();
            });

            guy.OnHit(new HitMessage());
            // Right is held while the player is dying, yet it stays at x = 0 and takes neither
            // jump nor fire.
            Engine.Press(KeyCode.RightArrow);
            Host.Run(0.5f);
            Assert.True(guy.isDie);
            Assert.False(guy.IsControlJump || guy.IsControlFire);
            Assert.Equal(0f, guy.transform.position.x, 2);
            Assert.Equal(1, hud.deaths);
            Engine.Release(KeyCode.RightArrow);

            Host.Run(guy.dieTime);
            Assert.False(guy.isDie);
            Assert.True(guy.isBlinking);
            Assert.Equal(new Vector3(6f, 0.8f, 0f), guy.transform.position);
            // While the player blinks, a hit doesn't kill it; after blinkTime the blinking stops
            // and the sprite is shown.
            guy.OnHit(new HitMessage());
            Assert.False(guy.isDie);

            Host.Run(guy.blinkTime);
            Assert.False(guy.isBlinking);
            Assert.True(guy.GetComponent<SpriteRenderer>().enabled);
        }

        [Fact]
        public void KilledOutrightWhileItBlinksItStaysHidden()
        {
            StartLevel();
            // OnResurrection at (6, 0.8) starts the blinking. An instant kill during it must keep
            // the sprite hidden on every frame until 0.1 s before dieTime.
            guy.OnResurrection(new Vector2(6f, 0.8f), new Guy.Data(), 0);
            Host.Run(0.2f);
            guy.OnInstantKill(new HitMessage());
            for (float t = 0f; t < guy.dieTime - 0.1f; t += Engine.frameTime)
            {
                Engine.Step();
                Assert.False(guy.GetComponent<SpriteRenderer>().enabled);
            }
        }

        [Fact]
        public void WalksOnAGroundOfSeveralSegments()
        {
            StartLevel();
            Engine.Build(() =>
            {
                var ground = new GameObject("Slope");
                ground.layer = Calretro.Game.LayersManager.LAYER_INDEX_GROUND;
                // A slope runs from (26, 4) down to (30, 2), then flat to (40, 2). Set at x = 32
                // and y = 2.8, 0.8 above the flat part, the player walks right and keeps that
                // height.
                ground.AddComponent<EdgeCollider2D>().points = new[] { new Vector2(26f, 4f), new Vector2(30f, 2f), new Vector2(40f, 2f) };
            });
            guy.transform.position = new Vector3(32f, 2.8f, 0f);
            Engine.Press(KeyCode.RightArrow);
            Host.Run(0.5f);

            Assert.True(guy.transform.position.x > 33f);
            Assert.Equal(2.8f, guy.transform.position.y, 1);
        }

        [Fact]
        public void WithoutARespawnTheLevelStartsAgain()
        {
            StartLevel();
            // The walk takes coins first. With no Respawn in the level, the death reloads it, so
            // the player is new, back at x = 0, and the coin count is reset to 0.
            Engine.Press(KeyCode.RightArrow);
            Host.Run(1f);
            Engine.Release(KeyCode.RightArrow);

            guy.OnHit(new HitMessage());
            Host.Run(guy.dieTime + 0.2f);

            Assert.True(guy == null);
            Assert.Equal(0f, Find<Guy>().transform.position.x, 2);
            Assert.Equal(0, MapManager.instance.currentCollectedCoins);
        }

        [Fact]
        public void TouchButtonsMoveAndJumpThePlayer()
        {
            StartLevel();
            Vector3 right = GameObject.Find("Canvas/VControl/V_right").transform.position;
            Vector3 jump = GameObject.Find("Canvas/VControl/V_jump").transform.position;
            Vector3 fire = GameObject.Find("Canvas/VControl/V_fire").transform.position;

            // Touches at the screen positions of the right and jump buttons move and jump the
            // player at once; a lone touch on fire sets IsControlFire after one step.
            Engine.SetTouches(new Touch { position = right }, new Touch { position = jump });
            Host.Run(0.3f);
            Assert.True(guy.transform.position.x > 1f);
            Assert.True(guy.transform.position.y > 1.5f);

            Engine.SetTouches(new Touch { position = fire });
            Engine.Step();
            Assert.True(guy.IsControlFire);
        }

        private static int Shown(string points)
        {
            int shown = 0;
            // Each active child of the path counts as one shown point.
            foreach (Transform point in GameObject.Find("GUI/" + points).transform)
                shown += point.gameObject.activeSelf ? 1 : 0;
            return shown;
        }

        [Fact]
        public void TheHudShowsJumpsGrenadesAndFuelAsTheyChange()
        {
            StartLevel();
            GUIManager hud = SingleTemp<GUIManager>.instance;

            // 4 shoe jumps, 3 grenades and 7 fuel show that many points and set isFuel; counts of
            // 1, 0 and 0 hide the rest and clear isFuel.
            hud.SetShoes(guy, true, 4);
            hud.SetGrenadeCount(guy, 3);
            hud.SetFuelCount(guy, 7);
            Assert.Equal(4, Shown("UI_Boots/_jumps"));
            Assert.Equal(3, Shown("UI_Grenade/_granade"));
            Assert.Equal(7, Shown("UI_Fuel/_fuel"));
            Assert.True(GameObject.Find("GUI/UI_Fuel").GetComponent<Animator>().GetBool("isFuel"));

            hud.SetShoesJumpCount(guy, 1);
            hud.SetGrenadeCount(guy, 0);
            hud.SetFuelCount(guy, 0);
            Assert.Equal(1, Shown("UI_Boots/_jumps"));
            Assert.Equal(0, Shown("UI_Grenade/_granade"));
            Assert.False(GameObject.Find("GUI/UI_Fuel").GetComponent<Animator>().GetBool("isFuel"));

            Object.DestroyImmediate(hud.gameObject);
            // The rebuilt HUD gets an eleventh fuel child "f11", inactive; a count of 2 must still
            // show exactly 2.
            Engine.Build(() =>
            {
                var eleventh = new GameObject("f11");
                eleventh.transform.SetParent(Scenes.Hud().transform.Find("UI_Fuel/_fuel"));
                eleventh.SetActive(false);
            });
            SingleTemp<GUIManager>.instance.SetFuelCount(guy, 2);
            Assert.Equal(2, Shown("UI_Fuel/_fuel"));
        }

        [Fact]
        public void WalksByTheBoundKeysAtItsSpeedAndCollectsCoins()
        {
            StartLevel();
            float speed = guy.Properties.CurrentProperty.speedMove;

            Engine.Press(KeyCode.RightArrow);
            Host.Run(1f);
            Assert.Equal("move", guy.mgAnims.CurrentClipName);
            Engine.Release(KeyCode.RightArrow);
            Host.Run(0.2f);

            // After 1 s of walking, x must be within 5% of speedMove, e.g. 4.75 to 5.25 for a
            // speed of 5, even after the 0.2 s that follow the release. The walk passes three
            // coins, which MapManager counts and the HUD shows.
            Assert.InRange(guy.transform.position.x, speed * 0.95f, speed * 1.05f);
            Assert.Equal(0.8f, guy.transform.position.y, 2);
            Assert.Equal("idle", guy.mgAnims.CurrentClipName);
            Assert.Equal(3, MapManager.instance.currentCollectedCoins);
            Assert.Equal("3", GameObject.Find("GUI/UI_Cash/_count").GetComponent<UnityEngine.UI.Text>().text);
        }

        [Fact]
        public void JumpsHigherTheLongerJumpIsHeldUpToMaxTime()
        {
            StartLevel();
            float maxTime = guy.Properties.CurrentProperty.jump.maxTime;

            // Holds of 0.02 s, half maxTime, maxTime and three times maxTime: the height grows up
            // to maxTime, and the longer hold gives the full height to one decimal place.
            float tap = Apex(0.02f), half = Apex(maxTime / 2f), full = Apex(maxTime), longer = Apex(maxTime * 3f);

            Assert.True(tap < half && half < full, tap + " < " + half + " < " + full);
            Assert.Equal(full, longer, 1);
        }

        [Fact]
        public void TheClipsFollowTheMoveAndTheGunProperty()
        {
            StartLevel();
            Engine.Press(KeyCode.Z);
            Host.Run(0.1f);
            Assert.Equal("jump", guy.mgAnims.CurrentClipName);
            Engine.Release(KeyCode.Z);
            Host.Run(0.5f);
            Assert.Equal("fall", guy.mgAnims.CurrentClipName);
            Host.Run(1f);
            Assert.Equal("idle", guy.mgAnims.CurrentClipName);

            // Selecting the gun hold switches the clip to its _gun version at once, before any
            // step.
            guy.Properties.SelectProperty = PlayerProperty.HOLD_NAME_GUN;
            Assert.Equal("idle_gun", guy.mgAnims.CurrentClipName);
            Engine.Press(KeyCode.RightArrow);
            Host.Run(0.2f);
            Assert.Equal("move_gun", guy.mgAnims.CurrentClipName);
        }

        [Fact]
        public void HangsOnALedgeAndClimbsOnIt()
        {
            StartLevel();
            guy.transform.position = new Vector3(10f, 0.8f, 0f);
            Engine.Press(KeyCode.Z);
            Host.Run(0.15f);
            Engine.Press(KeyCode.RightArrow);
            // Stepping stops as soon as IsClimb turns on, after at most 120 frames, so the keys
            // are released while the player hangs.
            for (int i = 0; i < 120 && !guy.IsClimb; i++)
                Engine.Step();
            Engine.Release(KeyCode.Z);
            Engine.Release(KeyCode.RightArrow);
            Host.Run(0.5f);
            Assert.True(guy.IsClimb);
            Assert.Equal("edge", guy.mgAnims.CurrentClipName);

            Engine.Press(KeyCode.RightArrow);
            // Right with a jump climbs onto the ledge, ending with x in 11..17 and y at 4.8, which
            // is 4 above the start height of 0.8.
            Host.Press(KeyCode.Z);
            Engine.Release(KeyCode.RightArrow);
            Host.Run(0.5f);

            Assert.False(guy.IsClimb);
            Assert.InRange(guy.transform.position.x, 11f, 17f);
            Assert.Equal(4.8f, guy.transform.position.y, 1);
        }
    }
}
