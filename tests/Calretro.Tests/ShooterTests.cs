/*
 * Builds small levels in code and checks, frame by frame, how shooting enemies, bullets, crates
 * and wrap-around passages behave. ShooterPrefabs puts each object together from components and
 * named children. It passes bullet and effect prefabs through Engine.Prefab so that the
 * PoolManager made by Level can hand out copies. Each test calls Level first, because Fire and the
 * pooled prefabs need the pool it stores. The test then advances time with Engine.Run or
 * Engine.Step and uses Out to count the pooled copies being shown. The wait-for-event loops each
 * stop at a time limit, so a missing event fails the next assertion instead of looping forever.
 */
using System;
using System.Linq;
using Calretro.Game;
using Calretro.Game.Anim;
using Calretro.Game.Ground;
using Calretro.Game.Hit;
using Calretro.Game.Inputs;
using Calretro.Game.Inputs.MusicSound;
using Calretro.Game.Units.Bullets;
using Calretro.Game.Units.Bullets.Helper;
using Calretro.Game.Units.Enemys;
using Calretro.Game.Units.Player;
using UnityEngine;
using Xunit;

namespace Calretro.Tests
{
    /// <summary>The enemies, bullets, crates and passages of the shooter tests, as their prefabs hold them.</summary>
    internal static class ShooterPrefabs
    {
        /// <summary>A child object at a local place.</summary>
        public static GameObject Part(GameObject parent, string name, float x = 0f, float y = 0f)
        {
            var part = new GameObject(name);
            // Parented without keeping its world position and then placed locally, so x and y are
            // offsets from the parent. For example, the shoot point at -0.7 under an arm at 0.3
            // sits at (-0.7, 0.3) from the shooter's body.
            part.transform.SetParent(parent.transform, false);
            part.transform.localPosition = new Vector3(x, y, 0f);
            return part;
        }

        /// <summary>An effect that hides itself into the pool when its particles have played.</summary>
        public static GameObject Effect(string name, float liveTime)
        {
            GameObject prefab = Engine.Prefab(new GameObject(name));
            Part(prefab, "sparks").AddComponent<ParticleSystem>();
            // The ParticleSystem sits on a child. liveTime is how long a shown copy lasts: effects
            // built with 1 are expected gone after Run(1f), while those built with 5 stay visible
            // through every check of their test.
            prefab.AddComponent<ExploBulletHide>().liveTime = liveTime;
            return prefab;
        }

        /// <summary>A bullet with its sprite, as fast and long-lived each time, hitting the named layers.</summary>
        public static NormalBullet Bullet(string name, params string[] layers)
        {
            GameObject prefab = Engine.Prefab(new GameObject(name));
            Part(prefab, NormalBullet.BULLET_SPRITE).AddComponent<SpriteRenderer>();
            var bullet = prefab.AddComponent<NormalBullet>();
            // Setting each minimum equal to its value gives every copy the same speed of 10 and
            // life of 2. That is about 20 units of flight, which the far-explosion and passage
            // ranges are worked out from.
            bullet.speed = bullet.speedMin = 10f;
            bullet.liveTime = bullet.liveTimeMin = 2f;
            // Layer names of what the bullet may hit, such as Ground, Player, Units or Enemy.
            bullet.layers = layers;
            return bullet;
        }

        /// <summary>The smoke trail that follows a bullet.</summary>
        public static GameObject Trail(string name)
        {
            GameObject prefab = Engine.Prefab(new GameObject(name));
            prefab.AddComponent<ParticleSystem>();
            // The trail test sets a bullet's followMe to this prefab and expects the smoke to keep
            // its place behind the bullet, stop emitting when the bullet ends, and then leave.
            prefab.AddComponent<FollowBullet>();
            return prefab;
        }

        /// <summary>A rolling barrel: a round body that explodes on what it touches of the named layers.</summary>
        public static BarrelBullet Barrel(string name, params string[] layers)
        {
            GameObject prefab = Engine.Prefab(new GameObject(name));
            prefab.AddComponent<Rigidbody2D>();
            // Radius 0.3, so a barrel pulled at height 0.3 above ground whose top is y 0 rests on
            // it and can roll.
            prefab.AddComponent<CircleCollider2D>().radius = 0.3f;
            var barrel = prefab.AddComponent<BarrelBullet>();
            barrel.layers = layers;
            return barrel;
        }

        /// <summary>A thrown grenade: a body that explodes on what it touches of the named layers.</summary>
        public static GrenadeBullet Grenade(string name, params string[] layers)
        {
            GameObject prefab = Engine.Prefab(new GameObject(name));
            prefab.AddComponent<Rigidbody2D>();
            var grenade = prefab.AddComponent<GrenadeBullet>();
            grenade.layers = layers;
            return grenade;
        }

        /// <summary>A standing shooter: body, sprite, the arm with its shoot point and muzzle flash, and its sounds.</summary>
        public static T Shooter<T>(Vector2 at, GameObject bullet) where T : EnemyShoot
        {
            var go = new GameObject(typeof(T).Name);
            // Put on the enemy layer, which the back-shot test targets with a bullet built with
            // "Enemy".
            go.layer = LayersManager.LAYER_INDEX_ENEMY;
            go.transform.position = at;
            go.AddComponent<SpriteRenderer>();
            // The body is 1 by 1.6, so a shooter placed at y 0.8 stands from the ground top at y 0
            // up to y 1.6.
            go.AddComponent<BoxCollider2D>().size = new Vector2(1f, 1.6f);
            Part(go, "sprite").AddComponent<SpriteRenderer>();
            GameObject arm = Part(go, "arm", 0f, 0.3f);
            arm.AddComponent<SpriteRenderer>();
            Part(arm, "point", -0.7f);
            Part(arm, "showme", -0.7f);
            Sounds(go);
            // Added last, so that when Unity runs its Awake (at AddComponent on an active object)
            // the children and sound components already exist.
            var shooter = go.AddComponent<T>();
            shooter.bullet = bullet;
            return shooter;
        }

        /// <summary>A walking shooter: body on feet, sprite, the shoot points that flash on each side, a state label and its clips.</summary>
        public static EnemyWalkShoot WalkShooter(Vector2 at, GameObject bullet)
        {
            var go = new GameObject("EnemyWalkShoot");
            go.layer = LayersManager.LAYER_INDEX_ENEMY;
            go.transform.position = at;
            go.AddComponent<SpriteRenderer>();
            // Unlike the standing shooter, this one has a body with gravity 3. Standing at y 0.8,
            // its feet at local -0.3 are at y 0.5.
            go.AddComponent<Rigidbody2D>().gravityScale = 3f;
            go.AddComponent<BoxCollider2D>().size = new Vector2(1f, 1.6f);
            Part(go, "sprite");
            Part(go, "footLeft", -0.3f, -0.3f);
            Part(go, "footRight", 0.3f, -0.3f);
            GameObject points = Part(go, "shootPoints");
            // Both points start hidden. The walking test treats the right one turning active as
            // the muzzle flash and expects it hidden again after shootViewTime.
            Part(points, "left", -0.7f, 0.2f).SetActive(false);
            Part(points, "right", 0.7f, 0.2f).SetActive(false);
            Part(Part(go, "txt"), "state");
            Sounds(go);
            // Clips carry the names the walking test expects the walker to switch between. Only
            // "shoot" sends events: EventShoot on its second frame and EventEndShootAnim on its
            // fourth.
            go.AddComponent<AnimSprite>().clips = new[]
            {
                Clip("idle", true, ""), Clip("walk", true, ""), Clip("fall", true, ""), Clip("waitForShoot", true, ""), Clip("waitForGuy", true, ""),
                Clip("shoot", false, "", "EventShoot", "", "EventEndShootAnim")
            };
            var walker = go.AddComponent<EnemyWalkShoot>();
            walker.bullet = bullet;
            return walker;
        }

        /// <summary>A crate of the given energy with its sprite: it stands, falls when it has gravity, or carries as an elevator.</summary>
        public static T Crate<T>(Vector2 at, int energy) where T : Box
        {
            var go = new GameObject("Crate");
            // On the units layer, which bullets built with "Units" hit.
            go.layer = LayersManager.LAYER_INDEX_UNITS;
            go.transform.position = at;
            // A default BoxCollider2D is 1 by 1, so a crate at y 0.5 sits on the ground top at y
            // 0, and one at y 1.5 rests on that crate.
            go.AddComponent<BoxCollider2D>();
            Part(go, "sprite").AddComponent<SpriteRenderer>();
            var crate = go.AddComponent<T>();
            // Three default bullets, each of power 1, are fired at a crate of energy 3 in the
            // breaking test; it is alive before each shot and gone after the third.
            crate.energy = energy;
            return crate;
        }

        /// <summary>One side of a wrap-around passage: what of the player's layer enters its area comes out moved by `to`.</summary>
        public static ScreenOffset Passage(Vector2 at, Vector2 to)
        {
            var go = new GameObject("Passage");
            go.transform.position = at;
            var passage = go.AddComponent<ScreenOffset>();
            // The area is 1 wide and 4 high. A Guy walking left enters it at its right edge, x
            // -8.5, and a shift of +17 brings him out at 8.5.
            passage.inArea = new ScreenOffset.InArea { size = new Vector2(1f, 4f) };
            passage.appeardTo = new ScreenOffset.Append { position = to };
            passage.layers = new[] { LayersManager.LAYER_NAME_PLAYER };
            return passage;
        }

        /// <summary>The attack sound of an enemy.</summary>
        public static void Sounds(GameObject go)
        {
            go.AddComponent<AudioSource>();
            // The clip name "attack" is what the tests read back as the AudioSource's last
            // one-shot.
            go.AddComponent<EnemySoundFX>().audios = new[] { new EnemySoundFX.AudioEnemy { type = EnemySoundFX.SoundType.attack, clip = new AudioClip { name = "attack" } } };
        }

        /// <summary>A clip of one blank frame (the art is missing) for each message, sent when its frame shows; one frame at least.</summary>
        public static AnimSprite.Clip Clip(string name, bool loop, params string[] messages)
        {
            // With no messages the clip still gets a frame, because new string[1] holds one null
            // message. Otherwise each message makes one frame, so Clip("throw", false, "",
            // "EventShoot", "") has three frames and sends EventShoot on the second.
            if (messages.Length == 0)
                messages = new string[1];
            return new AnimSprite.Clip { name = name, loop = loop, frames = messages.Select(m => new AnimSprite.Frame { message = m }).ToArray() };
        }
    }

    public class ShooterTests : GameTest
    {
        /// <summary>
        /// Both are set by Level, and Fire pulls from pool, so Level must run first; guy stays
        /// unset when Level is given no position.
        /// </summary>
        private Guy guy;
        private PoolManager pool;

        /// <summary>A level: the managers of the boot scene, ground, the pool of the given prefabs, a Guy where given, and the objects.</summary>
        private void Level(Vector2? guyAt, Action objects, params GameObject[] pooled)
        {
            Engine.Build(() =>
            {
                new GameObject("InputControl").AddComponent<InputControl>();
                new GameObject("Preferency").AddComponent<Preferency>();
                pool = new GameObject("PoolManager").AddComponent<PoolManager>();
                // Two copies of each prefab. No test has more than two of one kind out at once,
                // such as the two bullets fired together in the normal-bullet test.
                pool.items = pooled.Select(p => new PoolManager.PoolItem { prefab = p, count = 2 }).ToArray();
                // Ground centred at (0, -0.5) and 40 by 1: its top is at y 0 from x -20 to 20, the
                // floor every test stands things on.
                Scenes.Ground("Ground", new Vector2(0f, -0.5f), new Vector2(40f, 1f));
                if (guyAt.HasValue)
                    guy = Scenes.Player(guyAt.Value);
                // The test's objects are made last in the build, after the managers, pool, ground
                // and Guy.
                objects();
            });
            Engine.Step();
        }

        /// <summary>The active copies of a pooled prefab.</summary>
        private static GameObject[] Out(string name)
        {
            // Matches the exact name and keeps only objects active in the hierarchy, so copies the
            // pool holds hidden are not counted. With none shown it returns an empty array, and
            // the tests' Single then fails.
            return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(g => g.name == name && g.activeInHierarchy).ToArray();
        }

        #region Shooters

        [Fact]
        public void AShooterSeesTheGuyAndShootsHimWithItsSound()
        {
            NormalBullet bullet = ShooterPrefabs.Bullet("bullet", "Ground", "Player");
            GameObject explo = bullet.explosionUnit = ShooterPrefabs.Effect("explo", 1f);
            EnemyShoot shooter = null;
            Level(new Vector2(6f, 0.8f), () => shooter = ShooterPrefabs.Shooter<EnemyShoot>(new Vector2(0f, 0.8f), bullet.gameObject), bullet.gameObject, explo);

            // Within 0.1 s the shooter must see the Guy 6 units to its right with nothing between
            // them.
            Engine.Run(0.1f);
            Assert.True(shooter.isGuyOnDetectionArea);
            // Steps one frame at a time until the Guy dies, for at most one second.
            for (float t = 0f; t < 1f && !guy.isDie; t += Engine.frameTime)
                Engine.Step();

            Assert.True(guy.isDie);
            // The shot flew right and its bullet is back in the pool. The unit explosion lies
            // between x 5 and 6, short of the Guy's centre at 6.
            Assert.Equal(Vector3.right, shooter.Direction);
            Assert.Equal("attack", shooter.GetComponent<AudioSource>().lastOneShot.name);
            Assert.Empty(Out("bullet"));
            Assert.InRange(Out("explo").Single().transform.position.x, 5f, 6f);
        }


        [Fact]
        public void ShootersSeeTheGuyInTheirAreaButNotThroughGround()
        {
            NormalBullet bullet = ShooterPrefabs.Bullet("bullet", "Ground", "Player");
            EnemyShoot shooter = null;
            GameObject wall = null;
            Level(new Vector2(6f, 0.8f), () =>
            {
                shooter = ShooterPrefabs.Shooter<EnemyShoot>(new Vector2(0f, 0.8f), bullet.gameObject);
                // A wall 0.5 wide and 3 high at x 3, reaching from y 0 to 3, stands between the
                // shooter at 0 and the Guy at 6.
                wall = Scenes.Ground("Wall", new Vector2(3f, 1.5f), new Vector2(0.5f, 3f));
            }, bullet.gameObject);

            Engine.Run(0.5f);
            Assert.False(shooter.isGuyOnDetectionArea);
            // DestroyImmediate removes the wall at once, so the next 0.2 s run with a clear line
            // of sight.
            UnityEngine.Object.DestroyImmediate(wall);
            Engine.Run(0.2f);
            Assert.True(shooter.isGuyOnDetectionArea);
            // At x 9 the Guy is out of sight with nothing in the way, so the area reaches 6 units
            // to the right but not 9.
            guy.transform.position = new Vector3(9f, 0.8f, 0f);
            Engine.Run(0.2f);
            Assert.False(shooter.isGuyOnDetectionArea);
        }

        [Fact]
        public void TheRotatingShooterTurnsItsArmToTheGuyUpToItsAngleAndHitsHim()
        {
            NormalBullet bullet = ShooterPrefabs.Bullet("bullet", "Ground", "Player");
            EnemyShootRotate shooter = null;
            // The Guy starts at (3, 6) on the High ledge, which runs from x 3.1 to 4.1 with its
            // top at y 5.2.
            Level(new Vector2(3f, 6f), () =>
            {
                shooter = ShooterPrefabs.Shooter<EnemyShootRotate>(new Vector2(0f, 0.8f), bullet.gameObject);
                shooter.direction = EnemyShootRotate.SideDirect.right;
                shooter.rectArea = false;
                Scenes.Ground("High", new Vector2(3.6f, 5f), new Vector2(1f, 0.4f));
                Scenes.Ground("Low", new Vector2(6.6f, 3f), new Vector2(1.2f, 0.4f));
            }, bullet.gameObject);
            Transform arm = shooter.transform.Find("arm");
            // The arm's world rotation applied to the facing direction gives where the arm points.
            Func<Vector2> aim = () => arm.rotation * shooter.Direction;

            Engine.Run(1f);
            // After 1 s the aim must sit exactly shootAngle from the horizontal, the limit of the
            // turn, while the Guy is still alive.
            Assert.Equal(shooter.shootAngle, Vector2.Angle(Vector2.right, aim()), 0);
            Assert.False(guy.isDie);

            // Moved onto the Low ledge, from x 6 to 7.2 with its top at y 3.2; the loop allows 4 s
            // for a hit.
            guy.transform.position = new Vector3(6f, 4f, 0f);
            for (float t = 0f; t < 4f && !guy.isDie; t += Engine.frameTime)
                Engine.Step();
            Assert.True(guy.isDie);
            // At the kill the arm points within 1 degree of the Guy as seen from the arm.
            Assert.InRange(Vector2.Angle(guy.transform.position - arm.position, aim()), 0f, 1f);
        }

        [Fact]
        public void TheThrowerThrowsABarrelThatFallsOnTheGuy()
        {
            BarrelBullet barrel = ShooterPrefabs.Barrel("barrel", "Ground", "Player");
            GameObject explo = barrel.explosionGround = ShooterPrefabs.Effect("explo", 1f);
            EnemyShootThrow thrower = null;
            // The Guy stands 7 units to the thrower's left.
            Level(new Vector2(-7f, 0.8f), () =>
            {
                thrower = ShooterPrefabs.Shooter<EnemyShootThrow>(new Vector2(0f, 0.8f), barrel.gameObject);
                thrower.gameObject.AddComponent<AnimSprite>().clips = new[]
                {
                    ShooterPrefabs.Clip("idle", true, ""),
                    ShooterPrefabs.Clip("throw", false, "", "EventShoot", "")
                };
            }, barrel.gameObject, explo);

            Engine.Run(0.5f);
            Assert.Equal("throw", thrower.GetComponent<AnimSprite>().CurrentClipName);
            Assert.Single(Out("barrel"));
            // Half a second in, the barrel is still above y 1.5, so it goes up before it falls.
            Assert.True(Out("barrel")[0].transform.position.y > 1.5f);
            for (float t = 0f; t < 2f && !guy.isDie; t += Engine.frameTime)
                Engine.Step();

            Assert.True(guy.isDie);
            Assert.Empty(Out("barrel"));
            // It bursts with its ground effect between x -8 and -6, around the Guy at -7.
            Assert.InRange(Out("explo").Single().transform.position.x, -8f, -6f);
            Engine.Run(0.5f);
            // Once the non-looping throw clip ends, the thrower is back in idle.
            Assert.Equal("idle", thrower.GetComponent<AnimSprite>().CurrentClipName);
        }

        [Fact]
        public void TheWalkingShooterStopsTurnsToTheGuyAndFiresFromItsShootPoints()
        {
            NormalBullet bullet = ShooterPrefabs.Bullet("bullet", "Ground", "Player");
            EnemyWalkShoot walker = null;
            Level(new Vector2(5f, 0.8f), () => walker = ShooterPrefabs.WalkShooter(new Vector2(0f, 0.8f), bullet.gameObject), bullet.gameObject);
            AnimSprite anim = walker.GetComponent<AnimSprite>();
            GameObject flash = walker.transform.Find("shootPoints/right").gameObject;

            // With the Guy 5 units to its right, within 0.2 s the walker is in its shoot clip and
            // facing right.
            Engine.Run(0.2f);
            Assert.Equal("shoot", anim.CurrentClipName);
            Assert.Equal(Vector3.right, walker.Direction);
            for (float t = 0f; t < 1f && !flash.activeSelf; t += Engine.frameTime)
                Engine.Step();
            Assert.True(flash.activeSelf);
            Assert.Equal("attack", walker.GetComponent<AudioSource>().lastOneShot.name);
            for (float t = 0f; t < 1f && !guy.isDie; t += Engine.frameTime)
                Engine.Step();

            Assert.True(guy.isDie);
            // After the kill it waits to shoot again and is still at x 0, so it has not walked
            // while firing.
            Assert.Equal("waitForShoot", anim.CurrentClipName);
            Assert.Equal(0f, walker.transform.position.x, 2);
            // The flash stays on for shootViewTime and is off after it.
            Engine.Run(walker.shootViewTime);
            Assert.False(flash.activeSelf);
        }

        [Fact]
        public void AWalkingShooterShotInTheBackTurnsToTheShooter()
        {
            NormalBullet bullet = ShooterPrefabs.Bullet("bullet", "Ground", "Enemy");
            EnemyWalkShoot walker = null;
            Level(new Vector2(12f, 0.8f), () => walker = ShooterPrefabs.WalkShooter(new Vector2(0f, 0.8f), bullet.gameObject), bullet.gameObject);
            // With the Guy 12 units away, after 0.5 s the walker faces left, away from him.
            Engine.Run(0.5f);
            Assert.Equal(Vector3.left, walker.Direction);

            // A bullet from x 11, owned by the Guy, flies left into the walker's back; at 10 per
            // second it is gone within the 1.2 s run.
            Fire(bullet.gameObject, new Vector2(11f, 1f), Vector3.left, guy.gameObject);
            Engine.Run(1.2f);
            Assert.Empty(Out("bullet"));
            Engine.Run(1f);

            // The walker has turned toward the side the shot came from and still has energy after
            // that single hit.
            Assert.Equal(Vector3.right, walker.Direction);
            Assert.True(walker.IsEnergy);
        }
        #endregion

        #region Bullets

        /// <summary>A crate that keeps the last hit it took.</summary>
        private class Target : Box
        {
            public HitMessage taken;

            public override void OnHit(HitMessage hitMsg)
            {
                // The hit is recorded before base.OnHit runs, so it is kept even when that hit
                // breaks the crate.
                taken = hitMsg;
                base.OnHit(hitMsg);
            }
        }

        /// <summary>Fires a pooled bullet as a gun does.</summary>
        private BulletBase Fire(GameObject prefab, Vector2 at, Vector3 direction, GameObject who)
        {
            // The owner set here comes back as the hit's ParentSender and the copy itself as its
            // Sender, as the trail test checks.
            BulletBase shot = pool.Pull(prefab, at, Quaternion.identity).GetComponent<BulletBase>();
            shot.WhoShoot = who;
            shot.RotateToDirectionMove = direction;
            return shot;
        }

        [Fact]
        public void ABulletFliesWithItsTrailHitsAnEnemyAndAllGoBackToThePool()
        {
            GameObject trail = ShooterPrefabs.Trail("trail");
            NormalBullet prefab = ShooterPrefabs.Bullet("bullet", "Ground", "Player", "Units");
            prefab.power = 2;
            // With an offset of x 0.3, the smoke is expected 0.3 behind a bullet flying right, at
            // the bullet's x minus 0.3.
            prefab.followMe = new ObjectFollow { obiect = trail, position = new Vector3(0.3f, 0f, 0f), endTime = 0.5f };
            GameObject explo = prefab.explosionUnit = ShooterPrefabs.Effect("explo", 1f);
            Target crate = null;
            // The crate at x 5 has its left face at 4.5. The Guy at x 0 gets 0.6 s to settle
            // before a bullet starts at 0.2, inside him, and must not harm him.
            Level(new Vector2(0f, 0.8f), () => crate = ShooterPrefabs.Crate<Target>(new Vector2(5f, 0.5f), 10), trail, prefab.gameObject, explo);
            Engine.Run(0.6f);

            BulletBase bullet = Fire(prefab.gameObject, new Vector2(0.2f, 0.5f), Vector3.right, guy.gameObject);
            Engine.Run(0.2f);
            Transform smoke = Out("trail").Single().transform;
            Assert.False(guy.isDie);
            Assert.Equal(bullet.transform.position.x - 0.3f, smoke.position.x, 3);
            for (float t = 0f; t < 1f && crate.taken == null; t += Engine.frameTime)
                Engine.Step();

            Assert.Equal(2, crate.taken.Power);
            Assert.Same(bullet.gameObject, crate.taken.Sender);
            Assert.Same(guy.gameObject, crate.taken.ParentSender);
            // The hit point is near 4.5, the crate's face, and the recorded speed points right.
            Assert.InRange(crate.taken.Point.x, 4.4f, 4.6f);
            Assert.True(crate.taken.Speed.x > 0f);
            Assert.False(bullet.gameObject.activeSelf);
            // The spent bullet is hidden and parented back under the pool. The explosion appears
            // at the hit point, and the trail stops emitting.
            Assert.Same(pool.transform, bullet.transform.parent);
            Assert.Equal(crate.taken.Point.x, Out("explo").Single().transform.position.x, 3);
            Assert.False(smoke.GetComponent<ParticleSystem>().enableEmission);
            Engine.Run(1f);
            // One more second removes the 1-second explosion and the trail.
            Assert.Empty(Out("explo"));
            Assert.Empty(Out("trail"));
        }

        [Fact]
        public void ANormalBulletExplodesByWhatItMeetsAndPassesTriggers()
        {
            NormalBullet prefab = ShooterPrefabs.Bullet("bullet", "Ground", "Units");
            GameObject onGround = prefab.explosionGround = ShooterPrefabs.Effect("explo_ground", 5f);
            GameObject onUnit = prefab.explosionUnit = ShooterPrefabs.Effect("explo_unit", 5f);
            GameObject onNothing = prefab.explosionElse = ShooterPrefabs.Effect("explo_else", 5f);
            Target trigger = null;
            // No Guy here, so both bullets are fired without an owner.
            Level(null, () =>
            {
                trigger = ShooterPrefabs.Crate<Target>(new Vector2(3f, 1f), 100);
                // The trigger crate at x 3 sits in the wall bullet's path. It receives a hit of
                // power 1, the default, but the bullet flies on, and no unit explosion appears.
                trigger.GetComponent<Collider2D>().isTrigger = true;
                // The wall spans x 5.5 to 6.5, so the ground explosion lands at its face, near
                // 5.5.
                Scenes.Ground("Wall", new Vector2(6f, 2f), new Vector2(1f, 4f));
            }, prefab.gameObject, onGround, onUnit, onNothing);

            BulletBase toWall = Fire(prefab.gameObject, new Vector2(0f, 1f), Vector3.right, null);
            // This bullet flies left from x -1 through open space. At 10 per second for its 2 s
            // life it ends near x -21, past the floor's end at -20.
            BulletBase away = Fire(prefab.gameObject, new Vector2(-1f, 3f), Vector3.left, null);
            Engine.Run(1f);
            Assert.Equal(1, trigger.taken.Power);
            Assert.InRange(Out("explo_ground").Single().transform.position.x, 5.4f, 5.6f);
            Assert.Empty(Out("explo_unit"));
            Assert.False(toWall.gameObject.activeSelf);
            Assert.True(away.gameObject.activeSelf);

            Engine.Run(1.1f);
            Assert.False(away.gameObject.activeSelf);
            // After 2.1 s it is gone, and the else effect stands near -21.
            Assert.InRange(Out("explo_else").Single().transform.position.x, -21.5f, -18.5f);
        }

        [Fact]
        public void BarrelsAndGrenadesExplodeOnWhatTheyTouchAndGoBackToThePool()
        {
            // The barrel hits only Units, so rolling on the ground does not set it off; the
            // grenade also hits Ground.
            BarrelBullet barrel = ShooterPrefabs.Barrel("barrel", "Units");
            GrenadeBullet grenade = ShooterPrefabs.Grenade("grenade", "Ground", "Units");
            GameObject explo = barrel.explosionGround = grenade.explosionGround = ShooterPrefabs.Effect("explo", 5f);
            Target crate = null;
            Level(null, () =>
            {
                crate = ShooterPrefabs.Crate<Target>(new Vector2(4f, 0.5f), 10);
                var trigger = Scenes.Ground("Trigger", new Vector2(-4f, 2f), new Vector2(1f, 4f));
                // The grenade should pass through this trigger column (x -4.5 to -3.5) and burst
                // low on the floor beyond it, between x -6 and -4.5.
                trigger.GetComponent<Collider2D>().isTrigger = true;
            }, barrel.gameObject, grenade.gameObject, explo);

            GameObject rolling = pool.Pull(barrel.gameObject, new Vector2(0f, 0.3f), Quaternion.identity);
            // It rolls right at 4 per second from x 0 toward the crate, whose face is at 3.5.
            rolling.GetComponent<Rigidbody2D>().velocity = new Vector2(4f, 0f);
            Engine.Run(1f);
            Assert.False(rolling.activeSelf);
            // The crate takes the barrel's own power as an Explosion hit sent by the rolling copy.
            Assert.Equal(barrel.power, crate.taken.Power);
            Assert.Equal(HitType.Explosion, crate.taken.Hit);
            Assert.Same(rolling, crate.taken.Sender);
            Assert.InRange(Out("explo").Single().transform.position.x, 3f, 4f);

            GameObject thrown = pool.Pull(grenade.gameObject, new Vector2(-2f, 2f), Quaternion.identity);
            thrown.GetComponent<Rigidbody2D>().velocity = new Vector2(-4f, 2f);
            Engine.Run(2f);
            Assert.False(thrown.activeSelf);
            // The barrel's 5-second effect is still out, so there are two effects, and the
            // grenade's is the one lowest and furthest left.
            Assert.Equal(2, Out("explo").Length);
            Assert.InRange(Out("explo").Min(e => e.transform.position.x), -6f, -4.5f);
            Assert.InRange(Out("explo").Min(e => e.transform.position.y), 0.1f, 0.36f);
        }

        #endregion

        #region Crates

        [Fact]
        public void ACrateBreaksUnderHitsAndTheCrateOnItFallsToTheGround()
        {
            NormalBullet prefab = ShooterPrefabs.Bullet("bullet", "Ground", "Units");
            GameObject pieces = ShooterPrefabs.Effect("pieces", 5f);
            Box lower = null, upper = null;
            Level(new Vector2(0f, 0.8f), () =>
            {
                lower = ShooterPrefabs.Crate<Box>(new Vector2(5f, 0.5f), 3);
                lower.destroyPrefab = pieces;
                lower.destroyPrefabTime = 2f;
                lower.hitTime = 0.5f;
                upper = ShooterPrefabs.Crate<Box>(new Vector2(5f, 1.5f), 3);
                upper.usedGravity = true;
            }, prefab.gameObject, pieces);

            // Shots come 0.6 s apart, longer than hitTime 0.5; the lower crate has energy before
            // each shot and breaks on the third.
            for (int shot = 1; shot <= 3; shot++)
            {
                Assert.True(lower.IsEnergy);
                Fire(prefab.gameObject, new Vector2(0.5f, 0.5f), Vector3.right, guy.gameObject);
                Engine.Run(0.6f);
            }

            Assert.False(lower.gameObject.activeSelf);
            // The pieces effect appears exactly where the broken crate stood.
            Assert.Equal(new Vector3(5f, 0.5f, 0f), Out("pieces").Single().transform.position);
            Assert.Empty(Out("bullet"));
            Engine.Run(1f);
            Assert.True(upper.gameObject.activeSelf);
            // The gravity crate drops from 1.5 to the floor at 0.5, and its sprite stays centred
            // on it.
            Assert.Equal(0.5f, upper.transform.position.y, 3);
            Assert.Equal(Vector3.zero, upper.transform.Find("sprite").localPosition);
        }

        [Fact]
        public void AFallingCrateKillsTheGuyUnderItAndBreaks()
        {
            GameObject pieces = ShooterPrefabs.Effect("pieces", 5f);
            Box crate = null;
            Level(new Vector2(0f, 0.8f), () =>
            {
                // The crate starts 4 units up, right above the Guy at x 0, and falls under
                // gravity.
                crate = ShooterPrefabs.Crate<Box>(new Vector2(0f, 4f), 3);
                crate.usedGravity = true;
                crate.destroyPrefab = pieces;
                crate.destroyPrefabTime = 2f;
            }, pieces);

            Engine.Run(0.2f);
            Assert.False(guy.isDie);
            for (float t = 0f; t < 1f && !guy.isDie; t += Engine.frameTime)
                Engine.Step();
            // One more frame after the Guy dies before the crate is expected broken.
            Engine.Step();

            Assert.True(guy.isDie);
            Assert.False(crate.gameObject.activeSelf);
            // It breaks where it met the Guy, between y 2.1 and 2.5, well above the floor.
            Assert.InRange(Out("pieces").Single().transform.position.y, 2.1f, 2.5f);
        }

        [Fact]
        public void AnElevatorCarriesTheGuyStandingOnIt()
        {
            Box elevator = null;
            Level(new Vector2(0f, 3.05f), () =>
            {
                elevator = ShooterPrefabs.Crate<Box>(new Vector2(0f, 2f), 3);
                elevator.isElevator = true;
                // The lift is 3 by 0.5 with its centre at y 2, so its top is y 2.25; the Guy at
                // 3.05 starts 0.8 above it, as he stands 0.8 above the floor.
                elevator.GetComponent<BoxCollider2D>().size = new Vector2(3f, 0.5f);
                var lift = elevator.gameObject.AddComponent<Rigidbody2D>();
                lift.isKinematic = true;
                lift.velocity = new Vector2(2f, 0f);
            });

            Engine.Run(1.5f);
            // After 1.5 s at 2 per second the lift is at x 3, and the Guy has moved with it at an
            // unchanged height.
            Assert.Equal(3f, elevator.transform.position.x, 1);
            Assert.InRange(guy.transform.position.x, 2.8f, 3.1f);
            Assert.Equal(3.05f, guy.transform.position.y, 2);
        }

        #endregion

        #region Wrap-around passages

        [Fact]
        public void WhatLeavesOneSideOfAPassageComesOutOfTheOther()
        {
            NormalBullet prefab = ShooterPrefabs.Bullet("bullet", "Ground");
            Level(new Vector2(-6f, 0.8f), () =>
            {
                // Entering at x -9 shifts by +17 and entering at 10 shifts by -17, so each exit
                // lands outside the other side's area.
                ShooterPrefabs.Passage(new Vector2(-9f, 1f), new Vector2(17f, 0f));
                ShooterPrefabs.Passage(new Vector2(10f, 1f), new Vector2(-17f, 0f));
            }, prefab.gameObject);

            Engine.Press(KeyCode.LeftArrow);
            // Walks left for at most 3 s, until the Guy appears at a positive x.
            for (float t = 0f; t < 3f && guy.transform.position.x < 0f; t += Engine.frameTime)
                Engine.Step();
            Engine.Release(KeyCode.LeftArrow);
            Assert.InRange(guy.transform.position.x, 8.5f, 9.1f);
            Assert.Equal(0.8f, guy.transform.position.y, 2);

            // Fired from x -6, the bullet reaches the area's edge at -8.5 after 0.25 s and is
            // shifted to 8.5. It then flies the remaining 0.25 s to about 6, at an unchanged
            // height.
            BulletBase shot = Fire(prefab.gameObject, new Vector2(-6f, 2f), Vector3.left, null);
            Engine.Run(0.5f);
            Assert.True(shot.gameObject.activeSelf);
            Assert.InRange(shot.transform.position.x, 5.5f, 6.5f);
            Assert.Equal(2f, shot.transform.position.y, 3);
        }

        #endregion
    }
}
