/*
 * Builds enemies in code the way their prefabs hold them, then tests how they take hits, die, move
 * and hurt the player. StartLevel loads a scene with a pool holding one copy of each given effect,
 * a floor, the enemies and the player. Hit sends the same OnHit message a bullet would. Shown
 * lists the pooled effects currently given out, which is how the tests see sparks, deaths,
 * explosions and smoke. Flash reads the shader value each enemy's sprite uses while it shows a
 * hit.
 */
using System;
using System.Linq;
using Calretro.Game;
using Calretro.Game.Anim;
using Calretro.Game.Fx;
using Calretro.Game.Hit;
using Calretro.Game.Units.Enemys;
using Calretro.Game.Units.Player;
using UnityEngine;
using Xunit;

namespace Calretro.Tests
{
    /// <summary>The enemies as their prefabs hold them, and the effects that the pool gives out for them.</summary>
    internal static class EnemyPrefabs
    {
        /// <summary>
        /// Name of the shader given to the sprite material; Flash reads its _FlashAmount value.
        /// </summary>
        public const string FLASH_SHADER = "Sprites/Diffuse Flash";

        /// <summary>An effect prefab (a hit, a death, an explosion) with the parts thrown to the left or the right.</summary>
        public static GameObject Effect(string name)
        {
            var effect = Engine.Prefab(new GameObject(name));
            // The hit direction decides which of these two children stays active, as the fire test
            // checks.
            new GameObject("_leftside").transform.SetParent(effect.transform);
            new GameObject("_rightside").transform.SetParent(effect.transform);
            return effect;
        }

        /// <summary>The root of an enemy on the enemy layer, with its collider and its "sprite" child drawn with the flash shader.</summary>
        private static GameObject Unit(string name, Vector2 position, Vector2 size)
        {
            var go = new GameObject(name);
            // On the enemy layer, so queries using the enemy mask find its collider.
            go.layer = LayersManager.LAYER_INDEX_ENEMY;
            go.transform.position = position;
            go.AddComponent<BoxCollider2D>().size = size;
            var sprite = new GameObject("sprite");
            sprite.transform.SetParent(go.transform, false);
            // Each call to FlashMaterial makes a new material, so one enemy's flash does not show
            // on another.
            sprite.AddComponent<SpriteRenderer>().material = FlashMaterial();
            return go;
        }

        private static Material FlashMaterial()
        {
            return new Material { shader = new Shader { name = FLASH_SHADER } };
        }

        /// <summary>The walker that runs at the player: a body on feet, its clips, and the debug label of its state.</summary>
        public static EnemyWalkIdiot Idiot(Vector2 position, GameObject dieNormal, GameObject dieExplo, GameObject dieFire, GameObject hit)
        {
            GameObject go = Unit("enemy_idiot", position, new Vector2(0.8f, 1f));
            go.AddComponent<Rigidbody2D>().gravityScale = 3f;
            go.AddComponent<SpriteRenderer>();
            // Three clips of two frames each; the tests read which clip is playing.
            go.AddComponent<AnimSprite>().clips = new[] { "idle", "walk", "fall" }
                .Select(n => new AnimSprite.Clip { name = n, frames = new[] { new AnimSprite.Frame(), new AnimSprite.Frame() } }).ToArray();
            // Feet sit 0.3 to either side and 0.4 down, at the bottom of the 1-unit-tall body.
            Scenes.Child(go.transform, "footLeft", new Vector2(-0.3f, -0.4f));
            Scenes.Child(go.transform, "footRight", new Vector2(0.3f, -0.4f));
            Scenes.Child(go.transform, "txt", Vector2.up);
            Scenes.Child(go.transform.Find("txt"), "state", Vector2.zero);
            var idiot = go.AddComponent<EnemyWalkIdiot>();
            // With energy 3, three hits of power 1 kill it, as the first hit test counts.
            idiot.energy = 3;
            idiot.footDistance = 0.1f;
            idiot.moveSpeed = 3f;
            // A fixed speed of 3 keeps walking distances the same from run to run.
            idiot.isRandomlyMoveSpeed = false;
            idiot.range = 8f;
            idiot.width = 1f;
            // For hitTime after a hit, further hits count for nothing. The flash and spark last
            // hitShowTime, and death effects go back to the pool after timeDie.
            idiot.hitTime = 0.2f;
            idiot.hitShowTime = 0.3f;
            idiot.timeDie = 1f;
            idiot.diePrefabNormal = dieNormal;
            idiot.diePrefabExplo = dieExplo;
            idiot.diePrefabFire = dieFire;
            idiot.hit = hit;
            return idiot;
        }

        /// <summary>The flying rocket with its smoke trail, which follows it.</summary>
        public static EnemyRocketman Rocketman(Vector2 position, GameObject die, GameObject smoke)
        {
            GameObject go = Unit("enemy_rocketman", position, new Vector2(1f, 0.6f));
            // Kinematic, so gravity does not pull it and only its script moves it.
            go.AddComponent<Rigidbody2D>().isKinematic = true;
            var rocket = go.AddComponent<EnemyRocketman>();
            rocket.speed = 4f;
            // The hover test expects it to bob about half a unit above and below its start.
            rocket.wave = new EnemyRocketman.Wave(0.5f, 180f);
            rocket.smoke = new EnemyRocketman.Smoke(smoke, new Vector2(0.6f, 0f));
            // After liveTime seconds it blows up on its own; one test shortens this to 0.5.
            rocket.liveTime = 3f;
            rocket.range = 8f;
            rocket.width = 1f;
            rocket.timeDie = 1f;
            rocket.diePrefabNormal = die;
            return rocket;
        }

        public static GameObject Smoke()
        {
            var smoke = Engine.Prefab(new GameObject("fx_smoke"));
            smoke.AddComponent<ParticleSystem>();
            smoke.AddComponent<FxFollow>();
            return smoke;
        }

        /// <summary>Spikes: a static enemy whose collider is the area that hurts.</summary>
        public static EnemyStatic Spikes(Vector2 position, Vector2 size)
        {
            GameObject go = Unit("enemy_spikes", position, size);
            // As a trigger, the collider marks an area instead of blocking the player.
            go.GetComponent<BoxCollider2D>().isTrigger = true;
            return go.AddComponent<EnemyStatic>();
        }

        /// <summary>A mine lying on the ground, its lamp the "sprite" child.</summary>
        public static Mine Mine(Vector2 position, GameObject explosion)
        {
            GameObject go = Unit("enemy_mine", position, new Vector2(0.6f, 0.3f));
            go.GetComponent<BoxCollider2D>().isTrigger = true;
            var mine = go.AddComponent<Mine>();
            mine.destroyPrefab = explosion;
            // blinkCount 10 at timeBlink 0.1 gives about a second of blinking before the
            // explosion, which the mine test measures. The explosion goes back to the pool after
            // liveDestroyPref.
            mine.rayObserv = 2f;
            mine.timeBlink = 0.1f;
            mine.blinkCount = 10;
            mine.liveDestroyPref = 1f;
            return mine;
        }
    }

    public class EnemyTests : GameTest
    {
        private Guy guy;

        /// <summary>Loads a level with ground, a pool holding the effects, the enemies and the player.</summary>
        private void StartLevel(Vector2 player, Action enemies, params GameObject[] effects)
        {
            Engine.RegisterScene("level_enemies", () =>
            {
                // One pooled copy of each effect passed in.
                new GameObject("PoolManager").AddComponent<PoolManager>().items = effects
                    .Select(e => new PoolManager.PoolItem { prefab = e, count = 1 }).ToArray();
                // A floor 60 units wide, spanning x -30 to 30, with its top at y 0.
                Scenes.Ground("Ground", new Vector2(0f, -0.5f), new Vector2(60f, 1f));
                enemies();
                // The player is made last and kept for the tests that move it or check its death.
                guy = Scenes.Player(player);
            });
            Engine.Build(Scenes.Boot);
            FxLoaderView.LoadScene("level_enemies");
            Engine.Step(2);
        }

        /// <summary>The copies of an effect that the pool has given out and not yet taken back.</summary>
        private static GameObject[] Shown(GameObject effect)
        {
            // Given-out effects stay children of the pool and are told apart by name, so a copy
            // must keep its prefab's name to be counted.
            return PoolManager.Instance.transform.Cast<Transform>()
                .Select(t => t.gameObject).Where(g => g.activeSelf && g.name == effect.name).ToArray();
        }

        /// <summary>A hit as a bullet sends it: flying at the given speed, it strikes the enemy a little before its centre.</summary>
        private static Vector2 Hit(Component enemy, Vector2 speed, int power, HitType type)
        {
            // The hit lands 0.3 units back from the centre along the flight: a hit at speed (10,
            // 0) on an enemy at (3, 0.5) lands at (2.7, 0.5).
            Vector2 point = (Vector2)enemy.transform.position - speed.normalized * 0.3f;
            // DontRequireReceiver lets the message reach an object with no OnHit handler without
            // logging an error.
            enemy.gameObject.SendMessage("OnHit", new HitMessage(speed, point, power, null, 1f, type), SendMessageOptions.DontRequireReceiver);
            return point;
        }

        private static float Flash(Component enemy)
        {
            return enemy.transform.Find("sprite").GetComponent<SpriteRenderer>().material.GetFloat("_FlashAmount");
        }

        #region Hits and death

        [Fact]
        public void HitsLowerItsHealthItFlashesAndAtZeroItDiesWithItsEffect()
        {
            GameObject die = EnemyPrefabs.Effect("enemy_die"), spark = EnemyPrefabs.Effect("fx_hit");
            EnemyWalkIdiot enemy = null;
            // The player starts at x -12, 15 units away and beyond the 8-unit range, and
            // isDontMove keeps the enemy in place.
            StartLevel(new Vector2(-12f, 0.8f), () =>
            {
                enemy = EnemyPrefabs.Idiot(new Vector2(3f, 0.5f), die, null, null, spark);
                enemy.isDontMove = true;
            }, die, spark);

            // The first hit takes energy from 3 to 2. The enemy flashes, and one spark appears
            // exactly at the hit point.
            Vector2 point = Hit(enemy, new Vector2(10f, 0f), 1, HitType.Standard);
            Assert.Equal(Enemy.SHADER_FLASHAMOUNT_ON, Flash(enemy));
            Assert.Equal((Vector3)point, Assert.Single(Shown(spark)).transform.position);
            // Past hitShowTime the flash is off and the spark is back in the pool.
            Engine.Run(enemy.hitShowTime + 0.05f);
            Assert.Equal(Enemy.SHADER_FLASHAMOUNT_OFF, Flash(enemy));
            Assert.Empty(Shown(spark));

            // The second hit (2 to 1) counts; the next, one frame later, falls inside hitTime.
            Hit(enemy, new Vector2(10f, 0f), 1, HitType.Standard);
            Engine.Step();
            Hit(enemy, new Vector2(10f, 0f), 1, HitType.Standard); // while it flashes, a hit counts for nothing
            Engine.Step();
            Assert.True(enemy.gameObject.activeSelf);
            Assert.Empty(Shown(die));

            // After hitTime, the third counting hit takes the last energy. The enemy is turned
            // off, and its death effect appears at its position.
            Engine.Run(enemy.hitTime);
            Hit(enemy, new Vector2(10f, 0f), 1, HitType.Standard);
            Assert.False(enemy.gameObject.activeSelf);
            Assert.False(enemy.IsActive);
            Assert.Equal(new Vector3(3f, 0.5f, 0f), Assert.Single(Shown(die)).transform.position);
            // The death effect goes back to the pool after timeDie.
            Engine.Run(enemy.timeDie + 0.05f);
            Assert.Empty(Shown(die));
        }

        [Fact]
        public void ADeadEnemyTakesNoMoreHits()
        {
            GameObject die = EnemyPrefabs.Effect("enemy_die"), spark = EnemyPrefabs.Effect("fx_hit");
            EnemyWalkIdiot enemy = null;
            StartLevel(new Vector2(-12f, 0.8f), () =>
            {
                enemy = EnemyPrefabs.Idiot(new Vector2(3f, 0.5f), die, die, die, spark);
                enemy.isDontMove = true;
            }, die, spark);

            // Power 5 against energy 3 kills it at once.
            Hit(enemy, new Vector2(10f, 0f), 5, HitType.Standard);
            Assert.Single(Shown(die));

            // No enemy-layer collider is left at its place after death.
            Assert.Empty(Physics2D.OverlapPointAll(new Vector2(3f, 0.5f), LayersManager.LAYER_MASK_ENEMY));
            Hit(enemy, new Vector2(10f, 0f), 5, HitType.Explosion);
            Engine.Step();

            // A further explosion hit adds neither a second death effect nor a second spark.
            Assert.Single(Shown(die));
            Assert.Single(Shown(spark));
            Assert.False(enemy.gameObject.activeSelf);
        }

        [Fact]
        public void AKillByAnExplosionOrByFireShowsItsOwnEffectTurnedAlongTheHit()
        {
            GameObject normal = EnemyPrefabs.Effect("enemy_die"), explo = EnemyPrefabs.Effect("enemy_explo"), fire = EnemyPrefabs.Effect("enemy_fire");
            EnemyWalkIdiot blown = null, burnt = null;
            StartLevel(new Vector2(-12f, 0.8f), () =>
            {
                blown = EnemyPrefabs.Idiot(new Vector2(3f, 0.5f), normal, explo, fire, null);
                burnt = EnemyPrefabs.Idiot(new Vector2(6f, 0.5f), normal, explo, fire, null);
                blown.isDontMove = burnt.isDontMove = true;
            }, normal, explo, fire);

            // The first enemy is blown up by a hit falling straight down; the second is burnt by a
            // hit flying right.
            Hit(blown, new Vector2(0f, -4f), 5, HitType.Explosion);
            Hit(burnt, new Vector2(4f, 0f), 5, HitType.Fire);

            // Each kill shows only its own effect, and the normal death effect does not appear.
            Assert.Empty(Shown(normal));
            Transform boom = Assert.Single(Shown(explo)).transform, flames = Assert.Single(Shown(fire)).transform;
            Assert.Equal(new Vector3(3f, 0.5f, 0f), boom.position);
            Assert.Equal(new Vector3(6f, 0.5f, 0f), flames.position);
            // Each effect is turned so its up points along the hit: down for the explosion, right
            // for the fire.
            Assert.True(Vector3.Distance(boom.rotation * Vector3.up, Vector3.down) < 1e-3f);
            Assert.True(Vector3.Distance(flames.rotation * Vector3.up, Vector3.right) < 1e-3f);
            // A hit flying right leaves only the _rightside parts active.
            Assert.True(flames.Find("_rightside").gameObject.activeSelf);
            Assert.False(flames.Find("_leftside").gameObject.activeSelf);
        }

        [Fact]
        public void AnIndestructibleEnemyFlashesButNeverDies()
        {
            GameObject die = EnemyPrefabs.Effect("enemy_die");
            EnemyWalkIdiot enemy = null;
            StartLevel(new Vector2(-12f, 0.8f), () =>
            {
                enemy = EnemyPrefabs.Idiot(new Vector2(3f, 0.5f), die, die, die, null);
                enemy.isDontMove = true;
                enemy.indestructible = true;
            }, die);

            for (int i = 0; i < 5; i++)
            {
                // Each hit still turns the flash on, even at power 5, well over its energy of 3.
                Hit(enemy, new Vector2(10f, 0f), 5, HitType.Explosion);
                Assert.Equal(Enemy.SHADER_FLASHAMOUNT_ON, Flash(enemy));
                Engine.Step();
            }
            Engine.Run(1f);

            // After five such hits and another second, it is still active, still has energy and
            // has left no death effect.
            Assert.True(enemy.gameObject.activeSelf);
            Assert.True(enemy.IsEnergy);
            Assert.Empty(Shown(die));
        }

        #endregion

        #region Walkers and the rocketman

        /// <summary>A marker at the end of a platform that walkers take for an obstacle.</summary>
        private static void WalkDriver(Vector2 position)
        {
            // Walkers are expected to turn at this trigger as they do at a wall.
            var driver = new GameObject("walk_driver");
            driver.layer = LayersManager.LAYER_INDEX_WALK_DRIVER;
            driver.transform.position = position;
            var box = driver.AddComponent<BoxCollider2D>();
            box.size = new Vector2(0.4f, 1f);
            box.isTrigger = true;
        }

        [Fact]
        public void AWalkerPatrolsItsLedgeTurningAtTheWallAndAtTheEdge()
        {
            GameObject die = EnemyPrefabs.Effect("enemy_die");
            EnemyWalkIdiot walker = null;
            StartLevel(new Vector2(7f, 3.8f), () =>
            {
                // The ledge runs from x -4 to 4 with its top at y 3, and the wall from x -5 to -4.
                // A second ledge runs from x 6 to 10 past a gap. The marker stands at x 3.8,
                // before the ledge's right end.
                Scenes.Ground("Ledge", new Vector2(0f, 2.5f), new Vector2(8f, 1f));
                Scenes.Ground("Wall", new Vector2(-4.5f, 4f), new Vector2(1f, 2f));
                Scenes.Ground("Far", new Vector2(8f, 2.5f), new Vector2(4f, 1f));
                WalkDriver(new Vector2(3.8f, 3.5f));
                // Its centre at y 3.5 puts the 1-unit body on the ledge's top.
                walker = EnemyPrefabs.Idiot(new Vector2(0f, 3.5f), die, die, die, null);
            }, die);

            float left = 0f, right = 0f;
            int turns = 0;
            Vector3 facing = walker.Direction;
            for (float t = 0f; t < 8f; t += Engine.frameTime)
            {
                Engine.Step();
                left = Mathf.Min(left, walker.transform.position.x);
                right = Mathf.Max(right, walker.transform.position.x);
                // The height stays 3.5 throughout, so the walker never drops off the ledge.
                Assert.Equal(3.5f, walker.transform.position.y, 3);
                // Counts each frame on which the facing changed.
                turns += walker.Direction != facing ? 1 : 0;
                facing = walker.Direction;
            }

            // The wall face at x -4, less half the 0.8-unit width, gives -3.6 as the furthest
            // left. The marker keeps it short of about 3.4 on the right.
            Assert.InRange(left, -3.6f, -1.5f);
            Assert.InRange(right, 1.5f, 3.4f);
            // At least four turns in eight seconds means it went back and forth more than once.
            Assert.True(turns >= 4);
            Assert.Equal("walk", walker.GetComponent<AnimSprite>().CurrentClipName);
            Assert.True(walker.gameObject.activeSelf);
        }

        [Fact]
        public void TheIdiotRunsAtThePlayerAndExplodes()
        {
            GameObject normal = EnemyPrefabs.Effect("enemy_die"), explo = EnemyPrefabs.Effect("enemy_explo");
            EnemyWalkIdiot idiot = null;
            // The player at x 6 is within the 8-unit range of the walker at x 0.
            StartLevel(new Vector2(6f, 0.8f), () => idiot = EnemyPrefabs.Idiot(new Vector2(0f, 0.5f), normal, explo, null, null), normal, explo);
            Assert.Equal("idle", idiot.GetComponent<AnimSprite>().CurrentClipName);

            Engine.Run(0.3f);
            // Within 0.3 s it faces the player and plays its walk clip.
            Assert.Equal(Vector3.right, idiot.Direction);
            Assert.Equal("walk", idiot.GetComponent<AnimSprite>().CurrentClipName);
            Engine.Run(2f);

            // On reaching the player it is gone, with its explosion effect rather than the normal
            // one, somewhere between x 3.5 and 5.5.
            Assert.False(idiot.gameObject.activeSelf);
            Assert.Empty(Shown(normal));
            Assert.InRange(Assert.Single(Shown(explo)).transform.position.x, 3.5f, 5.5f);
        }

        [Fact]
        public void TheRocketmanHoversTillItSeesThePlayerThenFliesAtHimAndBlowsUp()
        {
            GameObject die = EnemyPrefabs.Effect("enemy_die"), smoke = EnemyPrefabs.Smoke();
            EnemyRocketman rocket = null;
            // The player at x 14 is out of range, so the rocket only hovers in place.
            StartLevel(new Vector2(14f, 0.8f), () => rocket = EnemyPrefabs.Rocketman(new Vector2(0f, 1.5f), die, smoke), die, smoke);

            float low = 1.5f, high = 1.5f;
            for (float t = 0f; t < 2f; t += Engine.frameTime)
            {
                Engine.Step();
                low = Mathf.Min(low, rocket.transform.position.y);
                high = Mathf.Max(high, rocket.transform.position.y);
                // x stays exactly 0 while hovering, while y swings between about 1 and 2 around
                // its start at 1.5.
                Assert.Equal(0f, rocket.transform.position.x);
            }
            Assert.InRange(low, 0.9f, 1.2f);
            Assert.InRange(high, 1.8f, 2.1f);
            // No smoke is given out before it flies.
            Assert.Empty(Shown(smoke));

            // Walking the player left brings it within range. The loop stops when the rocket is
            // gone or after four seconds.
            Engine.Press(KeyCode.LeftArrow);
            float x = 0f;
            for (float t = 0f; t < 4f && rocket.gameObject.activeSelf; t += Engine.frameTime)
            {
                Engine.Step();
                // The rocket's x never goes back while it flies at the player.
                Assert.True(rocket.transform.position.x >= x);
                x = rocket.transform.position.x;
            }
            Engine.Release(KeyCode.LeftArrow);

            Assert.False(rocket.gameObject.activeSelf);
            Assert.True(x > 2f);
            Transform boom = Assert.Single(Shown(die)).transform;
            // It blew up 0.5 to 2.5 units left of the player, flying right with its sprite turned
            // to the right.
            Assert.InRange(guy.transform.position.x - boom.position.x, 0.5f, 2.5f);
            Assert.Equal(EnemyTargets.SPRITE_SCALE_RIGHT, rocket.transform.Find("sprite").localScale);
            GameObject trail = Assert.Single(Shown(smoke));
            // The smoke stays behind with emission off and is back in the pool after 3.1 s.
            Assert.False(trail.GetComponent<ParticleSystem>().enableEmission);
            Engine.Run(3.1f);
            Assert.Empty(Shown(smoke));
        }

        [Fact]
        public void ARocketmanBlowsUpAtCratesInItsWayOrWhenItsTimeRunsOut()
        {
            GameObject die = EnemyPrefabs.Effect("enemy_die"), smoke = EnemyPrefabs.Smoke();
            EnemyRocketman walled = null, spent = null;
            StartLevel(new Vector2(0f, 0.8f), () =>
            {
                // Crates on the units layer fill x -4 to -3, between the walled rocket at x -6 and
                // the player at x 0.
                Scenes.Ground("Crates", new Vector2(-3.5f, 1.5f), new Vector2(1f, 3f)).layer = LayersManager.LAYER_INDEX_UNITS;
                walled = EnemyPrefabs.Rocketman(new Vector2(-6f, 1.5f), die, smoke);
                spent = EnemyPrefabs.Rocketman(new Vector2(7f, 1.5f), die, smoke);
                // The other rocket, on the right, has only 0.5 s to live.
                spent.liveTime = 0.5f;
                // A long timeDie keeps both death effects out until the check.
                walled.timeDie = spent.timeDie = 3f;
            }, die, smoke);

            Engine.Run(1.5f);

            Assert.False(walled.gameObject.activeSelf);
            // The walled rocket blew up against the crates, and the spent one blew up after its
            // half second, having flown 1 to 2.5 units.
            Assert.InRange(walled.transform.position.x, -5.5f, -4f);
            Assert.False(spent.gameObject.activeSelf);
            Assert.InRange(spent.transform.position.x, 4.5f, 6f);
            Assert.Equal(2, Shown(die).Length);
        }

        #endregion

        #region Hazards

        [Fact]
        public void SpikesKillThePlayerWhoWalksIntoThemAndTakeNoHits()
        {
            EnemyStatic spikes = null;
            StartLevel(new Vector2(0f, 0.8f), () => spikes = EnemyPrefabs.Spikes(new Vector2(3f, 0.25f), new Vector2(1f, 0.5f)));
            // A strong explosion hit does nothing to the spikes, and the player is unharmed.
            Hit(spikes, new Vector2(10f, 0f), 50, HitType.Explosion);
            Engine.Run(0.5f);
            Assert.False(guy.isDie);

            Engine.Press(KeyCode.RightArrow);
            // Walks right until the player dies or 1.5 s pass.
            for (float t = 0f; t < 1.5f && !guy.isDie; t += Engine.frameTime)
                Engine.Step();
            Engine.Release(KeyCode.RightArrow);

            Assert.True(guy.isDie);
            // The player dies between x 1.5 and 3, at the spikes' area from x 2.5 to 3.5, and the
            // spikes stay.
            Assert.InRange(guy.transform.position.x, 1.5f, 3f);
            Assert.True(spikes.gameObject.activeSelf);
        }

        [Fact]
        public void AMineBlinksWhenThePlayerComesNearThenExplodes()
        {
            GameObject explosion = EnemyPrefabs.Effect("fx_explo");
            Mine mine = null;
            StartLevel(new Vector2(0f, 0.8f), () => mine = EnemyPrefabs.Mine(new Vector2(5f, 0.15f), explosion), explosion);
            GameObject lamp = mine.transform.Find("sprite").gameObject;
            Engine.Run(0.5f);
            // Before the player comes near, the lamp is on.
            Assert.True(lamp.activeSelf);

            Engine.Press(KeyCode.RightArrow);
            // Steps until the player has walked to x 2.5, then stops it.
            while (guy.transform.position.x < 2.5f)
                Engine.Step();
            Engine.Release(KeyCode.RightArrow);
            int blinks = 0;
            bool lit = lamp.activeSelf;
            // Counts lamp changes over 0.9 s. At one change per 0.1 s, six or more show it is
            // blinking and has not yet exploded.
            for (float t = 0f; t < 0.9f; t += Engine.frameTime)
            {
                Engine.Step();
                blinks += lamp.activeSelf != lit ? 1 : 0;
                lit = lamp.activeSelf;
            }
            Assert.True(blinks >= 6);
            Assert.True(mine.gameObject.activeSelf);
            Assert.Empty(Shown(explosion));

            // 0.3 s later the mine is gone and its explosion sits at the mine's place; the
            // explosion goes back to the pool after liveDestroyPref.
            Engine.Run(0.3f);
            Assert.False(mine.gameObject.activeSelf);
            Assert.Equal(new Vector3(5f, 0.15f, 0f), Assert.Single(Shown(explosion)).transform.position);
            Engine.Run(mine.liveDestroyPref);
            Assert.Empty(Shown(explosion));
        }

        #endregion
    }
}
