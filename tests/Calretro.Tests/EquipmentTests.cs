/*
 * Exercises the player's equipment by building a registered test scene and driving it with
 * simulated key presses and frame steps. Each test passes StartLevel a callback that places
 * pickups, crates or enemy targets, and Level runs that callback after the pool, HUD, ground and
 * player exist. Walk, Tap and StepUntil advance game time, and Shown counts the visible points of
 * a HUD indicator. Assertions then read the player's gun, grenade, jetpack, helmet and shoe
 * managers, the HUD and the objects found in the scene.
 */
using System;
using System.Linq;
using Calretro.Game;
using Calretro.Game.Blueprint;
using Calretro.Game.Fx;
using Calretro.Game.Hit;
using Calretro.Game.SaveDatas.Map;
using Calretro.Game.SaveDatas.Shop;
using Calretro.Game.Unit;
using Calretro.Game.Units.Boxs;
using Calretro.Game.Units.Bullets;
using Calretro.Game.Units.Bullets.Helper;
using Calretro.Game.Units.Player;
using Calretro.Game.Units.Player.Grenades;
using Calretro.Game.Units.Player.Guns;
using Calretro.Game.Units.Player.Helmet;
using Calretro.Game.Units.Player.Property;
using Calretro.Game.Units.Player.Shoes;
using UnityEngine;
using Xunit;
using BlueprintType = Calretro.Game.SaveDatas.Map.Xml.Blueprint.Type;
using Object = UnityEngine.Object;

namespace Calretro.Tests
{
    public class EquipmentTests : GameTest
    {
        /// <summary>
        /// Scene name registered in the constructor, reloaded by tests that finish the level, and
        /// used as the key for the saved level data read back through GetLevel.
        /// </summary>
        private const string LevelName = "level_gear";
        /// <summary>
        /// Set by Level each time the scene is built, so a reload replaces it with the new player.
        /// </summary>
        private Guy guy;
        /// <summary>
        /// Stored by StartLevel before the scene is built so Level can run it; null adds nothing
        /// beyond the base level.
        /// </summary>
        private Action pickups;

        /// <summary>
        /// xUnit creates a new instance for each test, so the scene is registered again for every
        /// test with this instance's Level.
        /// </summary>
        public EquipmentTests()
        {
            Engine.RegisterScene(LevelName, Level);
        }

        /// <summary>A level: its pool with what the equipment pulls, the HUD, long ground, the player and the pickups of the test.</summary>
        private void Level()
        {
            // The pool is created first, from Equipment.Pool(), so pooled objects exist before the
            // player and the pickups are added.
            new GameObject("PoolManager").AddComponent<PoolManager>().items = Equipment.Pool();
            Scenes.Hud();
            // The ground is centred at y -0.5 and is 1 high, so its top is at y 0; it spans x -40
            // to 40.
            Scenes.Ground("Ground", new Vector2(0f, -0.5f), new Vector2(80f, 1f));
            // Spawned at y 0.8, above the ground top at y 0.
            guy = Scenes.Player(new Vector2(0f, 0.8f));
            // Runs last, so callbacks can place objects near the player and capture them in the
            // test's locals.
            if (pickups != null)
                pickups();
        }

        /// <summary>
        /// Boots the game, loads the test level, steps two frames for the load to take effect, then
        /// runs 0.2 s of game time before the test acts.
        /// </summary>
        private void StartLevel(Action pickups)
        {
            this.pickups = pickups;
            Engine.Build(Scenes.Boot);
            FxLoaderView.LoadScene(LevelName);
            Engine.Step(2);
            Engine.Run(0.2f);
        }

        /// <summary>An enemy as the shoes and the knife find it: a unit on the enemies' layer that counts its hits.</summary>
        private class Target : UnitBase
        {
            /// <summary>
            /// Number of OnHit calls received, and the last message, so a test can check the hit
            /// type and sender.
            /// </summary>
            public int hits;
            public HitMessage last;

            public override void OnHit(HitMessage hitMsg)
            {
                hits++;
                last = hitMsg;
            }
        }

        /// <summary>
        /// The enemies' layer is what lets player attacks pick this object up; the collider is
        /// centred on the position with the given size.
        /// </summary>
        private static Target AddTarget(Vector2 position, Vector2 size)
        {
            var go = new GameObject("Enemy");
            go.layer = LayersManager.LAYER_INDEX_ENEMY;
            go.transform.position = position;
            go.AddComponent<BoxCollider2D>().size = size;
            return go.AddComponent<Target>();
        }

        /// <summary>
        /// Steps one frame at a time until the condition holds or the given game time has passed;
        /// with a frame time of 0.02 s, 3 s allows at most 150 steps. The final assert fails the
        /// test on timeout.
        /// </summary>
        private static void StepUntil(Func<bool> done, float seconds)
        {
            for (float t = 0f; t < seconds && !done(); t += Engine.frameTime)
                Engine.Step();
            Assert.True(done());
        }

        /// <summary>
        /// Holds a key until the condition holds, failing after 3 s, then releases it.
        /// </summary>
        private void Walk(KeyCode key, Func<bool> until)
        {
            Engine.Press(key);
            StepUntil(until, 3f);
            Engine.Release(key);
        }

        /// <summary>
        /// Holds a key for the given time, releases it, then steps six more frames so the release
        /// is processed before the caller asserts.
        /// </summary>
        private static void Tap(KeyCode key, float hold)
        {
            Engine.Press(key);
            Engine.Run(hold);
            Engine.Release(key);
            Engine.Step(6);
        }

        /// <summary>
        /// Counts the active children of a HUD node under GUI, which is how many points that
        /// indicator shows.
        /// </summary>
        private static int Shown(string points)
        {
            int shown = 0;
            foreach (Transform point in GameObject.Find("GUI/" + points).transform)
                shown += point.gameObject.activeSelf ? 1 : 0;
            return shown;
        }

        private string Hold { get { return guy.Properties.CurrentProperty.hold; } }

        #region Guns

        [Fact]
        public void TakesAGunFiresOnTheSideItFacesAndThrowsItAway()
        {
            // The gun lies 3 units right of the player, who walks onto it.
            StartLevel(() => Equipment.GunPickup(GunsList.heavy, new Vector2(3f, 0.1f)));
            Engine.Run(1f);
            // Walks right until one gun is active, which means the pickup was taken.
            Walk(KeyCode.RightArrow, () => guy.mgGuns.anyActiveCount == 1);
            Assert.Equal("heavy_gun", guy.mgGuns.ActiveGunNameA);
            Assert.Equal(PlayerProperty.HOLD_NAME_GUN, Hold);
            Assert.Empty(Object.FindObjectsOfType<ThrowedGun>());
            Engine.Step(6);

            Gun gun = guy.GetComponentInChildren<Gun>();
            SpriteRenderer sprite = gun.transform.Find("right/sprite_gun").GetComponent<SpriteRenderer>();
            // On the first frame of fire the gun sprite is hidden and the muzzle flash is shown.
            Engine.Press(KeyCode.X);
            Engine.Step();
            Assert.False(sprite.enabled);
            Assert.True(sprite.transform.Find("flash").gameObject.activeSelf);
            Assert.True(sprite.transform.Find("flash").GetComponent<SpriteRenderer>().enabled);
            // One frame has already run, so this brings the total hold to 0.5 s.
            Engine.Run(0.5f - Engine.frameTime);
            Engine.Release(KeyCode.X);
            Assert.True(sprite.enabled);

            NormalBullet[] bullets = Object.FindObjectsOfType<NormalBullet>();
            // 0.5 s of fire yields about 0.5 / repeatTime bullets; with repeatTime 0.1 the count
            // must be 5 or 6.
            Assert.InRange(bullets.Length, (int)(0.5f / gun.repeatTime), (int)(0.5f / gun.repeatTime) + 1);
            Assert.All(bullets, b => Assert.True(b.Direction.x > 0f && b.transform.position.x > guy.transform.position.x));
            // Each bullet ejects one shell.
            Assert.Equal(bullets.Length, Object.FindObjectsOfType<BulletShell>().Length);

            // A one-frame tap turns the player left, then a one-frame fire shoots a single bullet;
            // Except removes the earlier bullets so Single finds only the new one.
            Tap(KeyCode.LeftArrow, Engine.frameTime);
            Tap(KeyCode.X, Engine.frameTime);
            NormalBullet left = Object.FindObjectsOfType<NormalBullet>().Except(bullets).Single();
            Assert.True(left.Direction.x < 0f && left.transform.position.x < guy.transform.position.x);

            // C throws the held gun: no gun stays active and the hold state goes back to nothing.
            Tap(KeyCode.C, Engine.frameTime);
            Assert.Equal(0, guy.mgGuns.anyActiveCount);
            Assert.Equal(PlayerProperty.HOLD_NAME_NOTHING, Hold);
            ThrowedGun thrown = Find<ThrowedGun>();
            Assert.Equal(GunsList.heavy, thrown.throwedGun);
            Assert.True(thrown.GetComponent<Rigidbody2D>().velocity.x > 0f);
            Engine.Run(2f);
            // After 2 s the thrown gun must rest 5 to 15 units along +x from the player, at y 0.1
            // to one decimal place.
            Assert.InRange(thrown.transform.position.x - guy.transform.position.x, 5f, 15f);
            Assert.Equal(0.1f, thrown.transform.position.y, 1);
        }

        [Fact]
        public void AThirdGunReplacesOneOfTheTwo()
        {
            // Guns lie at x 2, 4 and 6, so the player meets them in that order.
            StartLevel(() =>
            {
                Equipment.GunPickup(GunsList.heavy, new Vector2(2f, 0.1f));
                Equipment.GunPickup(GunsList.uzi, new Vector2(4f, 0.1f));
                Equipment.GunPickup(GunsList.rocket, new Vector2(6f, 0.1f));
            });
            Engine.Run(1f);
            Walk(KeyCode.RightArrow, () => guy.mgGuns.anyActiveCount == 2);
            Assert.Equal(PlayerProperty.HOLD_NAME_GUN_SECOND, Hold);
            // Keeps walking until slot A changes: the third gun takes slot A, uzi stays in slot B
            // and the heavy gun is thrown.
            Walk(KeyCode.RightArrow, () => guy.mgGuns.ActiveGunNameA != "heavy_gun");

            Assert.Equal(2, guy.mgGuns.anyActiveCount);
            Assert.Equal("rocket_gun", guy.mgGuns.ActiveGunNameA);
            Assert.Equal("uzi_gun", guy.mgGuns.ActiveGunNameB);
            Assert.Equal(PlayerProperty.HOLD_NAME_GUN_SECOND, Hold);
            Assert.Equal(GunsList.heavy, Find<ThrowedGun>().throwedGun);
        }

        [Fact]
        public void ACrateGivesOnlyAGunThatIsOwned()
        {
            BoxWeapon crate = null;
            StartLevel(() => crate = Equipment.WeaponCrate(new Vector2(2f, 0.5f)));
            // Marks rocket as owned in the shop, so a crate may hand it out.
            ShopManager.instance.SaveCollectedsGuns(GunsList.rocket.ToString());
            string[] owned = { "heavy_gun", "uzi_gun", "rocket_gun" };

            Walk(KeyCode.RightArrow, () => guy.mgGuns.anyActiveCount == 1);
            Assert.Contains(guy.mgGuns.ActiveGunNameA, owned);
            // The crate is deactivated once the player takes its gun.
            Assert.False(crate.IsActive);
            Assert.Equal(PlayerProperty.HOLD_NAME_GUN, Hold);

            // OnRandomWeapon is called directly thirty times; every result must be an owned gun,
            // and the two slots must never hold the same gun.
            for (int i = 0; i < 30; i++)
            {
                guy.mgGuns.OnRandomWeapon(crate);
                Assert.Contains(guy.mgGuns.ActiveGunNameA, owned);
                Assert.Contains(guy.mgGuns.ActiveGunNameB, owned);
                Assert.NotEqual(guy.mgGuns.ActiveGunNameA, guy.mgGuns.ActiveGunNameB);
            }
        }

        [Fact]
        public void AFirstFoundGunIsRecordedAndHiddenOnceOwned()
        {
            // The pickup carries a FirstAddGun marker, which must disappear once the gun is taken.
            StartLevel(() => Equipment.GunPickup(GunsList.rocket, new Vector2(3f, 0.1f)).gameObject.AddComponent<FirstAddGun>());
            Assert.NotNull(Find<FirstAddGun>());
            Engine.Run(1f);
            Walk(KeyCode.RightArrow, () => guy.mgGuns.anyActiveCount == 1);

            Assert.Equal("rocket_gun", guy.mgGuns.ActiveGunNameA);
            Assert.Null(Find<FirstAddGun>());
            // The collected weapon is recorded as "rocket", without the "_gun" suffix used for
            // active gun names.
            Assert.Equal(new[] { "rocket" }, MapManager.instance.currentCollectedWeapons);

            // Finishing saves the pick; on reload the callback adds the marker again, yet once the
            // shop reports rocket as checked no marker must be found.
            MapManager.instance.FinishLevel();
            FxLoaderView.LoadScene(LevelName);
            Engine.Step(2);
            Assert.True(ShopManager.instance.IsCheckGun("rocket"));
            Assert.Null(Find<FirstAddGun>());
        }

        #endregion

        #region Grenades, knife, jetpack, helmet, shoes

        [Fact]
        public void TakesGrenadesAndThrowsOneOnItsArc()
        {
            StartLevel(() => Equipment.Pickup<GrenadeBox>(new Vector2(2f, 0.8f)));
            // Picking the box up fills the count to throwCount; the HUD shows 3 points, and one
            // throw leaves 2.
            Walk(KeyCode.RightArrow, () => guy.mgGrenade.currentThrowCount > 0);
            Assert.Equal(guy.mgGrenade.throwCount, guy.mgGrenade.currentThrowCount);
            Assert.Null(Find<GrenadeBox>());
            Assert.Equal(3, Shown("UI_Grenade/_granade"));
            Engine.Step(6);

            // C is held until a grenade appears, or for at most 1 s.
            Engine.Press(KeyCode.C);
            StepUntil(() => Find<GrenadeBullet>() != null, 1f);
            Engine.Release(KeyCode.C);
            Assert.Equal("guy_granade", guy.mgAnims.CurrentClipName);
            Assert.Equal(2, guy.mgGrenade.currentThrowCount);
            Assert.Equal(2, Shown("UI_Grenade/_granade"));

            GrenadeBullet grenade = Find<GrenadeBullet>();
            Vector3 start = grenade.transform.position;
            // The grenade starts exactly at the player's right-hand throw point.
            Assert.Equal(guy.transform.Find("grenades/right").position, start);
            // The arc is checked in three samples: after 0.3 s it is higher and further right,
            // after another 0.8 s further right but lower, and after one more second it has been
            // deactivated.
            Engine.Run(0.3f);
            Vector3 rising = grenade.transform.position;
            Assert.True(rising.x > start.x && rising.y > start.y);
            Engine.Run(0.8f);
            Assert.True(grenade.transform.position.x > rising.x && grenade.transform.position.y < rising.y);
            Engine.Run(1f);
            Assert.False(grenade.gameObject.activeSelf);
        }

        [Fact]
        public void GrenadesStopAtZero()
        {
            // The box sits at the player's spawn point, so it is taken on the first step.
            StartLevel(() => Equipment.Pickup<GrenadeBox>(new Vector2(0f, 0.8f)));
            Engine.Step();
            Grenade grenades = guy.mgGrenade;

            // Each 0.5 s tap throws one grenade and lowers the count by one, down to 0.
            for (int i = grenades.throwCount; i > 0; i--)
            {
                Tap(KeyCode.C, 0.5f);
                Assert.Equal(i - 1, grenades.currentThrowCount);
            }
            Assert.Equal(0, Shown("UI_Grenade/_granade"));

            // With no grenades left, holding C for 30 frames must never start a throw or change
            // the count.
            Engine.Press(KeyCode.C);
            for (int i = 0; i < 30; i++)
            {
                Engine.Step();
                Assert.False(grenades.isThrow);
            }
            Engine.Release(KeyCode.C);
            Assert.Equal(0, grenades.currentThrowCount);
        }

        [Fact]
        public void FireWithNoGunStabsWhatIsInFront()
        {
            Target front = null, behind = null;
            StartLevel(() =>
            {
                // UnlockKnifeAndGrenade enables the knife for this level.
                new GameObject("Modes").AddComponent<UnlockKnifeAndGrenade>();
                // The targets are 0.8 wide and centred 1.1 units to each side, so they span x 0.7
                // to 1.5 and -1.5 to -0.7.
                front = AddTarget(new Vector2(1.1f, 0.8f), new Vector2(0.8f, 1.6f));
                behind = AddTarget(new Vector2(-1.1f, 0.8f), new Vector2(0.8f, 1.6f));
            });
            Knife knife = guy.GetComponentInChildren<Knife>();
            // A one-frame tap makes the player face right before attacking.
            Tap(KeyCode.RightArrow, Engine.frameTime);

            Engine.Press(KeyCode.X);
            Engine.Step(2);
            Assert.True(knife.isAttack);
            Assert.Equal("attack", guy.mgAnims.CurrentClipName);
            Engine.Run(0.5f);
            Engine.Release(KeyCode.X);
            Engine.Step(2);

            Assert.False(knife.isAttack);
            // A 0.5 s hold still deals one hit, a Deathtouch sent by the player, and only to the
            // target in front.
            Assert.Equal(1, front.hits);
            Assert.Equal(HitType.Deathtouch, front.last.Hit);
            Assert.Same(guy.gameObject, front.last.Sender);
            Assert.Equal(0, behind.hits);
        }

        [Fact]
        public void TakesAJetpackFliesWhileFuelLastsAndDropsTheEmptyPack()
        {
            // The crate holds 3 units of fuel.
            StartLevel(() => Equipment.JetPackCrate(new Vector2(2f, 0.8f), 3));
            JetPack jet = guy.mgJet;
            Walk(KeyCode.RightArrow, () => jet.fuelCount > 0);
            Engine.Step(6);
            Assert.Equal(3, jet.fuelCount);
            Assert.Equal(3, Shown("UI_Fuel/_fuel"));
            Assert.True(jet.transform.Find("i_jetpack").GetComponent<SpriteRenderer>().enabled);

            // The first press is a plain jump from the ground and uses no fuel; every later press
            // in the air uses one unit and pushes the player upward.
            Tap(KeyCode.Z, 0.2f);
            float top = guy.transform.position.y;
            for (int fuel = 2; fuel >= 0; fuel--)
            {
                Engine.Press(KeyCode.Z);
                Engine.Step(2);
                Engine.Release(KeyCode.Z);
                Assert.Equal(fuel, jet.fuelCount);
                Assert.Equal(fuel, Shown("UI_Fuel/_fuel"));
                Assert.True(guy.body.velocity.y > 0f);
                Engine.Run(0.2f);
                // Each burst must leave the player higher than after the previous one.
                Assert.True(guy.transform.position.y > top);
                top = guy.transform.position.y;
            }

            // The flame effect follows the jetpack's smoke point.
            FxFollow flame = Object.FindObjectsOfType<FxFollow>().First();
            Assert.Equal(jet.transform.Find("point_smoke").position, flame.transform.position);
            // With the fuel gone the empty pack is thrown upward, the jetpack is cleared, its
            // sprite is hidden and the HUD fuel flag is turned off.
            GameObject pack = GameObject.Find("jetpack_throw");
            Assert.True(pack.GetComponent<Rigidbody2D>().velocity.y > 0f);
            Assert.Null(jet.GetJet);
            Assert.False(jet.transform.Find("i_jetpack").GetComponent<SpriteRenderer>().enabled);
            Assert.False(GameObject.Find("GUI/UI_Fuel").GetComponent<Animator>().GetBool("isFuel"));
        }

        [Fact]
        public void AHelmetSavesOneHitOnly()
        {
            // The helmet box is at the spawn point, so the helmet is worn from the start.
            StartLevel(() => Equipment.Pickup<BoxHelmet>(new Vector2(0f, 0.8f)));
            HelmetsManager helmets = guy.mgHelmet;
            Assert.True(helmets.IsActive);
            Assert.Null(Find<BoxHelmet>());
            // Exactly one child of the helmet manager is active: the helmet being worn.
            GameObject worn = helmets.transform.Cast<Transform>().Single(h => h.gameObject.activeSelf).gameObject;

            // The first hit removes the helmet instead of killing the player, and a thrown helmet
            // shows the same model.
            guy.OnHit(new HitMessage());
            Engine.Step();
            Assert.False(guy.isDie);
            Assert.False(helmets.IsActive);
            Assert.False(worn.activeSelf);
            Assert.True(GameObject.Find("helmet_throw(Clone)").transform.Find(worn.name).gameObject.activeSelf);

            // The second hit kills at once, with no frame step needed.
            guy.OnHit(new HitMessage());
            Assert.True(guy.isDie);
        }

        [Fact]
        public void StompsWithShoesAndTheHudCountsTheJumps()
        {
            Target enemy = null;
            StartLevel(() =>
            {
                Equipment.Pickup<ShoeCollect>(new Vector2(0f, 0.8f));
                // The enemy is 1 wide and 0.8 high, centred at (2, 0.4), so it stands on the
                // ground from y 0 to 0.8.
                enemy = AddTarget(new Vector2(2f, 0.4f), new Vector2(1f, 0.8f));
            });
            Shoe shoes = guy.GetComponentInChildren<Shoe>();
            Assert.True(shoes.IsActive);
            Assert.Equal(shoes.hitCount, Shown("UI_Boots/_jumps"));
            Assert.True(GameObject.Find("GUI/UI_Boots").GetComponent<Animator>().GetBool("show"));

            // Dropping the player from y 3 straight above the enemy causes the first stomp.
            guy.transform.position = new Vector3(2f, 3f, 0f);
            StepUntil(() => enemy.hits == 1, 1f);
            Engine.Step();
            // A stomp bounces the player upward and removes one jump point from the HUD.
            Assert.True(guy.body.velocity.y > 0f);
            Assert.Equal(HitType.Deathtouch, enemy.last.Hit);
            Assert.Equal(shoes.hitCount - 1, Shown("UI_Boots/_jumps"));

            // Within 3 s the bounces repeat until all hitCount stomps land, after which the shoes
            // are gone and the HUD hides the boots.
            Engine.Run(3f);
            Assert.Equal(shoes.hitCount, enemy.hits);
            Assert.False(shoes.IsActive);
            Assert.Equal(0, Shown("UI_Boots/_jumps"));
            Assert.False(GameObject.Find("GUI/UI_Boots").GetComponent<Animator>().GetBool("show"));
        }

        #endregion

        #region Blueprint parts

        [Fact]
        public void ABlueprintPartTouchedIsCollectedOnceAndSavedOnFinish()
        {
            StartLevel(() =>
            {
                var part = new GameObject("blueprint_p1").AddComponent<BlueprintCollect>();
                part.transform.position = new Vector3(2f, 0.8f, 0f);
                part.nameId = "p1";
                part.type = BlueprintType.zigZag;
                // Touch area of the part, relative to its position.
                part.area = new Rect(-0.5f, -0.5f, 1f, 1f);
            });
            // The player walks past the part to x 4 and back below x 1, touching it twice, yet it
            // must be collected only once.
            Walk(KeyCode.RightArrow, () => guy.transform.position.x > 4f);
            Walk(KeyCode.LeftArrow, () => guy.transform.position.x < 1f);
            Assert.Null(Find<BlueprintCollect>());
            Assert.Equal(new[] { "p1" }, MapManager.instance.currentCollectedBlueprints.Select(b => b.nameId));

            // Finishing the level saves the part's name and its type in the level's blueprint
            // data.
            MapManager.instance.FinishLevel();
            Assert.Equal(new[] { "p1" }, MapManager.instance.GetLevel(LevelName).blueprint.names);
            Assert.Equal(BlueprintType.zigZag, MapManager.instance.GetLevel(LevelName).blueprint.type);

            // Once the part is saved, it must not be found in the reloaded level.
            FxLoaderView.LoadScene(LevelName);
            Engine.Step(2);
            Assert.Null(Find<BlueprintCollect>());
        }

        #endregion
    }
}
