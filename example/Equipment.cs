// The player's equipment as its level prefab holds it: the children of the Guy that its equipment classes expect,
// the prefabs that they pull from the level's pool, and the pickups of a level that give them.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Calretro.Game;
using Calretro.Game.Anim;
using Calretro.Game.Fx;
using Calretro.Game.Units.Boxs;
using Calretro.Game.Units.Bullets;
using Calretro.Game.Units.Bullets.Helper;
using Calretro.Game.Units.Player;
using Calretro.Game.Units.Player.Grenades;
using Calretro.Game.Units.Player.Guns;
using Calretro.Game.Units.Player.Helmet;
using Calretro.Game.Units.Player.Shoes;

/// <summary>
/// Builds, in code, a player's equipment and the objects that equipment uses. Add hangs gun slots,
/// grenades, knife, jetpack, helmets and shoes under a Guy that already carries a GuyAnim. Each
/// component is wired to prefabs from the prefab properties, which build an object on first read
/// and cache it in a static field. Pool lists those same cached prefabs for a level's PoolManager,
/// and the pickup builders place loose guns, crates and boxes in a scene. Because the caches are
/// static, every player and level built in one run shares the same prefab objects.
/// </summary>
public static class Equipment
{
    /// <summary>A gun of the slots: the name of its child (also its tag and the tag of its thrown copy), what it throws, its rate and its barrels.</summary>
    private class GunKind
    {
        /// <summary>
        /// Stored on the thrown copy and used as the key of the thrown cache; lookups use First, so
        /// only the first entry with a given gun is ever found.
        /// </summary>
        public GunsList gun;
        /// <summary>
        /// Used as the gun's child name, its tag, the prefix of its sound clip names, and the name
        /// and tag of its thrown copy.
        /// </summary>
        public string name;
        public float repeatTime;
        /// <summary>
        /// Number of fire directions per side: Side adds barrels − 1 spread children, so 3 gives
        /// the fire point plus spreads turned +10° and −10°.
        /// </summary>
        public int barrels;
    }

    /// <summary>
    /// Table order sets the order of the gun children in each slot and of the thrown prefabs that
    /// Pool appends.
    /// </summary>
    private static readonly GunKind[] Guns =
    {
        new GunKind { gun = GunsList.heavy, name = "heavy_gun", repeatTime = 0.15f, barrels = 1 },
        new GunKind { gun = GunsList.uzi, name = "uzi_gun", repeatTime = 0.1f, barrels = 1 },
        new GunKind { gun = GunsList.shoot, name = "shoot_gun", repeatTime = 0.6f, barrels = 3 },
        new GunKind { gun = GunsList.rocket, name = "rocket_gun", repeatTime = 0.8f, barrels = 1 },
        new GunKind { gun = GunsList.mini, name = "minigun_gun", repeatTime = 0.06f, barrels = 1 },
        new GunKind { gun = GunsList.blaster, name = "blaster_gun", repeatTime = 0.3f, barrels = 1 },
    };

    /// <summary>
    /// Layer names for the knife, helmet and shoe hits: enemies and units, without the ground.
    /// </summary>
    private static readonly string[] Units = { LayersManager.LAYER_NAME_ENEMY, LayersManager.LAYER_NAME_UNITS };
    /// <summary>
    /// Layer names for bullets and grenades: the ground as well as everything in Units.
    /// </summary>
    private static readonly string[] Targets = { LayersManager.LAYER_NAME_GROUND, LayersManager.LAYER_NAME_ENEMY, LayersManager.LAYER_NAME_UNITS };
    /// <summary>
    /// Names both the helmet children under "helmets" and the inactive sprites inside the
    /// thrown-helmet prefab, so the two sets always match.
    /// </summary>
    private static readonly string[] Helmets = { "helmet_army", "helmet_viking" };

    /// <summary>
    /// Backing fields of the prefab properties: null until the first read, then reused by every
    /// later caller.
    /// </summary>
    private static GameObject bullet, shell, grenade, helmetThrow, jetThrow, smoke;
    /// <summary>
    /// Cache for Thrown, keyed by gun; an entry that compares equal to null is rebuilt rather than
    /// returned.
    /// </summary>
    private static readonly Dictionary<GunsList, GameObject> thrown = new Dictionary<GunsList, GameObject>();

    /// <summary>Adds the equipment children to a player being built.</summary>
    public static void Add(GameObject guy)
    {
        Transform t = guy.transform;
        // Two slots, each holding all six guns; TwoManager is attached only after both slots
        // already sit under "guns".
        GameObject guns = Scenes.Child(t, "guns", Vector3.zero);
        Slot(guns.transform, "guns 1");
        Slot(guns.transform, "guns 2");
        guns.AddComponent<TwoManager>();

        GameObject grenades = Scenes.Child(t, "grenades", Vector3.zero);
        Scenes.Child(grenades.transform, "left", new Vector3(-0.5f, 0.5f, 0f));
        Scenes.Child(grenades.transform, "right", new Vector3(0.5f, 0.5f, 0f));
        // The grenade component gets the shared grenade prefab, and a throw speed of 6 on both
        // axes.
        var g = grenades.AddComponent<Grenade>();
        g.bullet = GrenadePrefab;
        g.throwSpeed = 6f;
        g.throwSpeedY = 6f;

        GameObject knife = Scenes.Child(t, "knife", Vector3.zero);
        Scenes.Child(knife.transform, "left", new Vector3(-0.6f, 0.1f, 0f));
        Scenes.Child(knife.transform, "right", new Vector3(0.6f, 0.1f, 0f));
        knife.AddComponent<AudioSource>();
        var k = knife.AddComponent<Knife>();
        // The knife's hit window is given as start 1 and end 2 of its animation.
        k.animHit = new Knife.AnimationHit { start = 1, end = 2 };
        k.layersHit = Units;
        k.hitSound = new AudioClip { name = "knife" };

        GameObject jet = Scenes.Child(t, "jetpack", new Vector3(-0.3f, 0.2f, 0f));
        Scenes.Child(jet.transform, "point_smoke", new Vector3(0f, -0.5f, 0f));
        Scenes.Child(jet.transform, "i_jetpack", Vector3.zero).AddComponent<SpriteRenderer>();
        jet.AddComponent<AudioSource>();
        jet.AddComponent<JetPack>().catchSound = new AudioClip { name = "jetpack" };

        GameObject helmets = Scenes.Child(t, "helmets", new Vector3(0f, 0.8f, 0f));
        // Reads the clips from GuyAnim, so that component must already be on the Guy; Player adds
        // it before calling Add, and without it this line throws.
        AnimSprite.Clip[] clips = guy.GetComponent<GuyAnim>().clips;
        foreach (string name in Helmets)
            Helmet(helmets.transform, name, clips);
        var h = helmets.AddComponent<HelmetsManager>();
        h.helmetThrow = HelmetThrowPrefab;
        h.directionThrow = new Vector2(1f, 2f);
        // The hit area spans x from −0.4 to 0.4 and y from 0 to 0.4, and it strikes the Units
        // layers with power 1.
        h.hits = new HelmetsManager.Hits { area = new Rect(-0.4f, 0f, 0.8f, 0.4f), power = 1, layers = Units };

        GameObject shoes = Scenes.Child(t, "shoes", new Vector3(0f, -0.6f, 0f));
        // The shoes' fx child starts inactive.
        Scenes.Child(shoes.transform, "fx", Vector3.zero).SetActive(false);
        var s = shoes.AddComponent<Shoe>();
        s.hitCount = 3;
        s.hitPower = 1;
        s.size = new Vector2(0.8f, 0.2f);
        s.layers = Units;
        s.shoeMaterial = new Material { name = "shoes" };
    }

    /// <summary>What the equipment pulls from the level's pool: bullets, shells, grenades, thrown guns and jetpacks, the jetpack's flame.</summary>
    public static PoolManager.PoolItem[] Pool()
    {
        // The five single prefabs come first; reading each property builds that prefab if it is
        // not cached yet.
        var prefabs = new List<GameObject> { BulletPrefab, ShellPrefab, GrenadePrefab, JetThrowPrefab, SmokePrefab };
        prefabs.AddRange(Guns.Select(k => Thrown(k.gun)));
        // Five prefabs plus six thrown guns gives eleven pool items, each with a count of 2.
        return prefabs.Select(p => new PoolManager.PoolItem { prefab = p, count = 2 }).ToArray();
    }

    #region Pickups

    /// <summary>A gun lying in the level, taken when the player touches it.</summary>
    public static ThrowedGun GunPickup(GunsList gun, Vector2 position)
    {
        // Built on a fresh scene object rather than a prefab, so it lies in the level at the
        // position. First throws if the gun has no entry in Guns.
        GameObject go = ThrownGun(Guns.First(k => k.gun == gun));
        go.transform.position = position;
        return go.GetComponent<ThrowedGun>();
    }

    /// <summary>A crate that opens when the player enters it and gives a random owned gun.</summary>
    public static BoxWeapon WeaponCrate(Vector2 position)
    {
        // The crate's sprite child is named "crate_gun", and BoxWeapon is added only after the
        // trigger collider exists.
        GameObject go = Crate("box_weapon", position, "crate_gun");
        return go.AddComponent<BoxWeapon>();
    }

    /// <summary>A crate that gives a jetpack with fuel for the given number of flights.</summary>
    public static BoxJetPack JetPackCrate(Vector2 position, int fuel)
    {
        GameObject go = Crate("box_jetpack", position, "i_jetpack");
        var box = go.AddComponent<BoxJetPack>();
        // Gets the same cached throw and smoke objects that Pool lists.
        box.throwJet = JetThrowPrefab;
        box.smoke = SmokePrefab;
        box.fuelCount = fuel;
        return box;
    }

    /// <summary>A box taken when the player overlaps it: grenades, a helmet or shoes.</summary>
    public static T Pickup<T>(Vector2 position) where T : ICollect
    {
        // The object is named after the box type, and it is put on the items layer like the
        // crates.
        var go = new GameObject(typeof(T).Name);
        go.layer = LayersManager.LAYER_INDEX_ITEMS;
        go.transform.position = position;
        go.AddComponent<SpriteRenderer>();
        T box = go.AddComponent<T>();
        // A 1 × 1 area centred on the position, from −0.5 to 0.5 on both axes.
        box.area = new Rect(-0.5f, -0.5f, 1f, 1f);
        return box;
    }

    private static GameObject Crate(string name, Vector2 position, string sprite)
    {
        var go = new GameObject(name);
        go.layer = LayersManager.LAYER_INDEX_ITEMS;
        go.transform.position = position;
        var trigger = go.AddComponent<BoxCollider2D>();
        // As a trigger, the collider reports overlaps instead of blocking the player.
        trigger.isTrigger = true;
        Scenes.Child(go.transform, sprite, Vector3.zero).AddComponent<SpriteRenderer>();
        return go;
    }

    #endregion

    #region Prefab children

    /// <summary>A slot of the two: every gun, hidden until the slot holds it.</summary>
    private static void Slot(Transform guns, string name)
    {
        GameObject slot = Scenes.Child(guns, name, Vector3.zero);
        foreach (GunKind kind in Guns)
            AddGun(slot.transform, kind);
        // GunsManager is added after all six guns exist; a thrown gun leaves from 1.1 above, with
        // direction and speed (1, 1).
        var manager = slot.AddComponent<GunsManager>();
        manager.gunThrowPosition = new Vector2(0f, 1.1f);
        manager.gunThrowDirectionAndSpeed = new Vector2(1f, 1f);
    }

    private static void AddGun(Transform slot, GunKind kind)
    {
        GameObject go = Scenes.Child(slot, kind.name, Vector3.zero);
        // The tag is set to the name so the gun matches the tag of its thrown copy, which
        // ThrownGun gives the same name.
        go.SetActive(false);
        go.tag = kind.name;
        // The left side gets −1 and the right +1, which mirrors every x offset inside Side.
        Side(go.transform, Gun.SIDE_LEFT, -1f, kind.barrels);
        Side(go.transform, Gun.SIDE_RIGHT, 1f, kind.barrels);
        go.AddComponent<AudioSource>();
        var gun = go.AddComponent<Gun>();
        gun.bullet = BulletPrefab;
        gun.bulletShell = ShellPrefab;
        gun.repeatTime = kind.repeatTime;
        // Three sounds per gun, each clip named from the gun and the sound type, for example
        // "heavy_gun fire".
        gun.sounds = new[] { Gun.SoundType.fire, Gun.SoundType.catchGun, Gun.SoundType.throwGun }
            .Select(s => new Gun.SoundUnitGun { type = s, clip = new AudioClip { name = kind.name + " " + s } }).ToArray();
    }

    /// <summary>The side of a gun that fires one way: its sprite with the flash, its barrels and where its shells come out.</summary>
    private static void Side(Transform gun, string name, float side, int barrels)
    {
        GameObject part = Scenes.Child(gun, name, Vector3.zero);
        // The sprite sits 0.4 out on the gun's side, for example at −0.4 on the left.
        GameObject sprite = Scenes.Child(part.transform, GunDirectionPart.GUN_SPRITE, new Vector3(0.4f * side, 0.1f, 0f));
        sprite.AddComponent<SpriteRenderer>();
        // The flash sits another 0.4 out from the sprite, 0.8 from the part in total, level with
        // the fire point.
        GameObject flash = Scenes.Child(sprite.transform, "flash", new Vector3(0.4f * side, 0f, 0f));
        flash.AddComponent<SpriteRenderer>();
        flash.SetActive(false);
        sprite.AddComponent<GunSprite>();

        GameObject shoot = Scenes.Child(part.transform, GunDirectionPart.GUN_FIRE_POINT, new Vector3(0.8f * side, 0.1f, 0f));
        // The left fire point is turned 180° about the y axis, so it mirrors the right one.
        shoot.transform.localRotation = side < 0f ? Quaternion.AngleAxis(180f, Vector3.up) : Quaternion.identity;
        // Barrels 3 gives "spread 1" at +10° (odd i) and "spread 2" at −10° (even i); barrels 1
        // adds none.
        for (int i = 1; i < barrels; i++)
            Scenes.Child(shoot.transform, "spread " + i, Vector3.zero).transform.localRotation = Quaternion.AngleAxis(i % 2 == 0 ? -10f : 10f, Vector3.forward);
        // Shells come out 0.1 to the side and 0.3 up, tilted 30° toward that side.
        Scenes.Child(part.transform, GunDirectionPart.GUN_SHELL_OUT, new Vector3(0.1f * side, 0.3f, 0f)).transform.localRotation = Quaternion.AngleAxis(30f * side, Vector3.forward);
        // GunDirectionPart is added after its named children exist.
        part.AddComponent<GunDirectionPart>();
    }

    /// <summary>A helmet the player may wear, hidden until taken: a sprite for each side, animated with the player's clips.</summary>
    private static void Helmet(Transform helmets, string name, AnimSprite.Clip[] clips)
    {
        GameObject helmet = Scenes.Child(helmets, name, Vector3.zero);
        helmet.SetActive(false);
        foreach (string side in new[] { "left", "right" })
        {
            // Each sprite sits at helmet/side/sprite.
            GameObject sprite = Scenes.Child(Scenes.Child(helmet.transform, side, Vector3.zero).transform, "sprite", Vector3.zero);
            sprite.AddComponent<SpriteRenderer>();
            // Copies each clip's name, frameTime, loop and frame count, with a new blank Frame per
            // frame, so the helmet gets its own clip objects with the player's timing.
            sprite.AddComponent<AnimSprite>().clips = clips
                .Select(c => new AnimSprite.Clip { name = c.name, frameTime = c.frameTime, loop = c.loop, frames = c.frames.Select(f => new AnimSprite.Frame()).ToArray() })
                .ToArray();
        }
    }

    #endregion

    #region Prefabs

    private static GameObject BulletPrefab
    {
        get
        {
            // Returns the cached prefab; the body below runs only on the first read.
            if (bullet != null)
                return bullet;
            bullet = Engine.Prefab(new GameObject("bullet"));
            Scenes.Child(bullet.transform, NormalBullet.BULLET_SPRITE, Vector3.zero).AddComponent<SpriteRenderer>();
            var b = bullet.AddComponent<NormalBullet>();
            // The chained assignment sets speed and speedMin both to 20, and liveTime and
            // liveTimeMin both to 1.
            b.speed = b.speedMin = 20f;
            b.liveTime = b.liveTimeMin = 1f;
            b.hitRay = 0.1f;
            // Bullets hit the ground as well as enemies and units.
            b.layers = Targets;
            return bullet;
        }
    }

    private static GameObject ShellPrefab
    {
        get
        {
            if (shell != null)
                return shell;
            shell = Engine.Prefab(new GameObject("bullet_shell"));
            shell.AddComponent<SpriteRenderer>();
            shell.AddComponent<Rigidbody2D>();
            shell.AddComponent<BulletShell>().liveTime = 2f;
            return shell;
        }
    }

    private static GameObject GrenadePrefab
    {
        get
        {
            if (grenade != null)
                return grenade;
            grenade = Engine.Prefab(new GameObject("grenade"));
            grenade.AddComponent<SpriteRenderer>();
            grenade.AddComponent<Rigidbody2D>();
            var g = grenade.AddComponent<GrenadeBullet>();
            g.layers = Targets;
            g.hitRay = 0.2f;
            // Power 2, where the helmet and shoe hits use 1.
            g.power = 2;
            return grenade;
        }
    }

    private static GameObject HelmetThrowPrefab
    {
        get
        {
            if (helmetThrow != null)
                return helmetThrow;
            helmetThrow = Engine.Prefab(new GameObject("helmet_throw"));
            // One inactive sprite per helmet name, under the same names as the helmets that Add
            // builds.
            foreach (string name in Helmets)
            {
                GameObject sprite = Scenes.Child(helmetThrow.transform, name, Vector3.zero);
                sprite.AddComponent<SpriteRenderer>();
                sprite.SetActive(false);
            }
            helmetThrow.AddComponent<Rigidbody2D>();
            return helmetThrow;
        }
    }

    private static GameObject JetThrowPrefab
    {
        get
        {
            if (jetThrow != null)
                return jetThrow;
            jetThrow = Engine.Prefab(new GameObject("jetpack_throw"));
            jetThrow.AddComponent<SpriteRenderer>();
            jetThrow.AddComponent<Rigidbody2D>();
            return jetThrow;
        }
    }

    private static GameObject SmokePrefab
    {
        get
        {
            if (smoke != null)
                return smoke;
            smoke = Engine.Prefab(new GameObject("jetpack_smoke"));
            smoke.AddComponent<ParticleSystem>();
            smoke.AddComponent<FxFollow>();
            return smoke;
        }
    }

    /// <summary>The gun that a slot throws, pulled by the tag of the gun.</summary>
    private static GameObject Thrown(GunsList gun)
    {
        GameObject prefab;
        // Returns a cached entry only if it exists and does not compare equal to null.
        if (thrown.TryGetValue(gun, out prefab) && prefab != null)
            return prefab;
        // The prefab object is made first and then filled by ThrownGun; the assignment stores it
        // in the cache and returns it in one step.
        prefab = Engine.Prefab(new GameObject());
        return thrown[gun] = ThrownGun(Guns.First(k => k.gun == gun), prefab);
    }

    private static GameObject ThrownGun(GunKind kind, GameObject go = null)
    {
        go = go ?? new GameObject();
        // Name and tag both take the gun's name.
        go.name = go.tag = kind.name;
        go.layer = LayersManager.LAYER_INDEX_ITEMS;
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<Rigidbody2D>();
        // The collider is 0.6 wide and 0.2 high.
        go.AddComponent<BoxCollider2D>().size = new Vector2(0.6f, 0.2f);
        go.AddComponent<ThrowedGun>().throwedGun = kind.gun;
        return go;
    }

    #endregion
}
