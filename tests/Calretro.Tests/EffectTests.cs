/*
 * Checks level effects inside a small built-in level: trigger zones that switch objects, scripts,
 * animations and sounds; cloners that drop copies of a prefab; switches that wait until several
 * objects are on; per-build groups; the wave mesh; and the meshes and colliders that BoxBuilder
 * makes from ground boxes. StartLevel registers a scene whose builder runs when FxLoaderView loads
 * it. Each test therefore creates its objects inside the lambda and fills captured locals that it
 * reads afterwards. The player starts at x 0, and zones cover two units around their place, so
 * walking right for about a second reaches a zone at x 6.
 */
using System;
using System.Linq;
using Calretro.Game;
using Calretro.Game.Fx;
using Calretro.Game.Ground;
using Calretro.Game.SaveDatas.Map;
using UnityEngine;
using Xunit;

namespace Calretro.Tests
{
    public class EffectTests : GameTest
    {
        /// <summary>
        /// Set by the scene builder each time the level loads, so the ground tests can hand the
        /// floor to a BoxBuilder.
        /// </summary>
        private GameObject ground;

        /// <summary>Starts on a level with ground, the HUD, the pool and the player at x 0, which also holds the given objects.</summary>
        private void StartLevel(Action objects)
        {
            Engine.RegisterScene("level_fx", () =>
            {
                // The pool must exist for these effects, but it holds nothing.
                new GameObject("PoolManager").AddComponent<PoolManager>().items = new PoolManager.PoolItem[0];
                Scenes.Hud();
                // Centred at x 10 and 40 units wide, the floor spans x -10 to 30 with its top at y
                // 0, under every zone the tests place.
                ground = Scenes.Ground("Ground", new Vector2(10f, -0.5f), new Vector2(40f, 1f));
                Scenes.Player(new Vector2(0f, 0.8f));
                objects();
            });
            Engine.Build(Scenes.Boot);
            FxLoaderView.LoadScene("level_fx");
            // Two frames let the new scene's components start before the test acts on them.
            Engine.Step(2);
        }

        /// <summary>Walks the player right for the given seconds (6 units a second) and stops it.</summary>
        private static void Walk(float seconds)
        {
            Engine.Press(KeyCode.RightArrow);
            Host.Run(seconds);
            Engine.Release(KeyCode.RightArrow);
        }

        private static GameObject Thing(string name, bool active, params Type[] components)
        {
            var go = new GameObject(name);
            foreach (Type c in components)
                go.AddComponent(c);
            // Components are added first and the active state is set last, so a hidden object
            // already carries whatever a zone will switch.
            go.SetActive(active);
            return go;
        }

        /// <summary>A zone that looks for the given layer in the area of two units around its place, with its on and off sprites.</summary>
        private static FxTriggerAction Zone(float x, string layer, params FxTriggerBase.ActionObject[] actives)
        {
            var go = new GameObject("Trigger");
            // At y 0.8, the height of the player's start, the player walks straight through the
            // zone's area.
            go.transform.position = new Vector3(x, 0.8f, 0f);
            // The zone shows "on" or "off" by turning these children on and off; Shown reads them
            // back.
            foreach (string sprite in new[] { "on", "off" })
            {
                var child = new GameObject(sprite);
                child.AddComponent<SpriteRenderer>();
                child.transform.SetParent(go.transform, false);
            }
            var zone = go.AddComponent<FxTriggerAction>();
            zone.areaStart = new Vector2(-1f, -1f);
            zone.areaEnd = new Vector2(1f, 1f);
            zone.layers = new[] { layer };
            zone.actives = actives;
            return zone;
        }

        /// <summary>
        /// A delay of 0 acts as soon as the zone switches; a larger value waits that many seconds.
        /// </summary>
        private static FxTriggerBase.ActionObject Action(FxTriggerBase.ComponentType component, FxTriggerBase.ActionType action, GameObject target, float after = 0f)
        {
            return new FxTriggerBase.ActionObject { component = component, action = action, target = target, turnAfterTime = after };
        }

        private static bool Shown(Component trigger, string sprite)
        {
            // Reads the child's own active flag, not whether it is active in the hierarchy.
            return trigger.transform.FindChild(sprite).gameObject.activeSelf;
        }

        #region Trigger zones

        [Fact]
        public void ThePlayerEnteringAZoneSwitchesItsObjectsScriptsAnimationsAndSounds()
        {
            GameObject door = null, platform = null, alarm = null;
            FxCloner rocks = null;
            FxTriggerAction zone = null;
            StartLevel(() =>
            {
                door = Thing("Door", false);
                rocks = Cloner(new Vector2(9f, 5f), Rock());
                rocks.enabled = false;
                platform = Thing("Platform", true, typeof(Animation));
                alarm = Thing("Alarm", true, typeof(AudioSource));
                zone = Zone(6f, LayersManager.LAYER_NAME_PLAYER,
                    Action(FxTriggerBase.ComponentType.GameObject, FxTriggerBase.ActionType.turnOn, door),
                    Action(FxTriggerBase.ComponentType.Script, FxTriggerBase.ActionType.turnOn, rocks.gameObject),
                    Action(FxTriggerBase.ComponentType.Animation, FxTriggerBase.ActionType.turnOn, platform),
                    Action(FxTriggerBase.ComponentType.Audio, FxTriggerBase.ActionType.turnOn, alarm, 0.5f));
            });
            // Before the player arrives, the zone shows off and the door is still hidden.
            Host.Run(0.3f);
            Assert.True(Shown(zone, "off") && !Shown(zone, "on"));
            Assert.False(door.activeSelf);

            // 0.9 s at 6 units a second brings the player to about x 5.4, inside the zone's area
            // of x 5 to 7.
            Walk(0.9f);
            Host.Run(0.2f);
            Assert.True(Shown(zone, "on") && !Shown(zone, "off"));
            Assert.True(door.activeSelf);
            Assert.True(rocks.enabled);
            Assert.True(platform.GetComponent<Animation>().isPlaying);
            // The sound waits out its 0.5 s delay, while the other three actions switch at once.
            Assert.False(alarm.GetComponent<AudioSource>().isPlaying);

            Host.Run(0.5f);
            Assert.True(alarm.GetComponent<AudioSource>().isPlaying);
        }

        [Fact]
        public void ASwitcherTurnsBackAtOnceWhenThePlayerHasBeenOutForItsSwitchTimeAndOtherZonesStayOn()
        {
            GameObject door = null, alarm = null, lamp = null;
            FxTriggerAction switcher = null;
            StartLevel(() =>
            {
                door = Thing("Door", false);
                alarm = Thing("Alarm", true, typeof(AudioSource));
                lamp = Thing("Lamp", false);
                switcher = Zone(3f, LayersManager.LAYER_NAME_PLAYER,
                    Action(FxTriggerBase.ComponentType.GameObject, FxTriggerBase.ActionType.turnOn, door),
                    Action(FxTriggerBase.ComponentType.Audio, FxTriggerBase.ActionType.turnOn, alarm, 0.2f));
                // A switcher turns back once the player has been out of it for switchTime. The
                // plain zone at the same place keeps the lamp on.
                switcher.isSwitcher = true;
                switcher.switchTime = 1f;
                Zone(3f, LayersManager.LAYER_NAME_PLAYER, Action(FxTriggerBase.ComponentType.GameObject, FxTriggerBase.ActionType.turnOn, lamp));
            });

            // The player crosses the area from x 2 to 4, leaving it about two-thirds of a second
            // into the walk, and ends near x 6.
            Walk(1f);
            Host.Run(0.3f);
            Assert.True(door.activeSelf && alarm.GetComponent<AudioSource>().isPlaying);
            // Steps frame by frame, up to 120 frames, until the door goes off, so Time.time then
            // tells when the switcher turned back.
            for (int i = 0; i < 120 && door.activeSelf; i++)
                Engine.Step();

            Assert.False(door.activeSelf);
            Assert.False(alarm.GetComponent<AudioSource>().isPlaying);
            Assert.True(Shown(switcher, "off") && !Shown(switcher, "on"));
            // Leaving near Time.time 0.7 plus the one-second switch time puts the switch back at
            // about 1.7. The range allows for the start frames and the frame steps.
            Assert.InRange(Time.time, 1.7f, 2.2f);
            Assert.True(lamp.activeSelf);
        }

        [Fact]
        public void ASwitcherCountsItsSwitchTimeFromTheLastTimeThePlayerLeft()
        {
            GameObject door = null;
            StartLevel(() =>
            {
                door = Thing("Door", false);
                FxTriggerAction switcher = Zone(3f, LayersManager.LAYER_NAME_PLAYER, Action(FxTriggerBase.ComponentType.GameObject, FxTriggerBase.ActionType.turnOn, door));
                switcher.isSwitcher = true;
                switcher.switchTime = 1f;
            });
            // The player leaves the area at x 4 during the walk, then walks left for 0.5 s back to
            // about x 3, inside the area, and stands there for 1.5 s.
            Walk(1f);
            Engine.Press(KeyCode.LeftArrow);
            Host.Run(0.5f);
            Engine.Release(KeyCode.LeftArrow);
            Host.Run(1.5f);

            // The player leaves again past x 4 and stops near x 6. The door is still on 0.3 s
            // later, although well over a second has passed since the first exit. It goes off once
            // a full second has passed since this last exit.
            Walk(0.5f);
            Host.Run(0.3f);
            Assert.True(door.activeSelf);
            Host.Run(1f);
            Assert.False(door.activeSelf);
        }

        [Fact]
        public void AZoneSwitchesOnlyForTheLayersItLooksFor()
        {
            GameObject lamp = null, door = null;
            StartLevel(() =>
            {
                lamp = Thing("Lamp", false);
                door = Thing("Door", false);
                Zone(3f, LayersManager.LAYER_NAME_UNITS, Action(FxTriggerBase.ComponentType.GameObject, FxTriggerBase.ActionType.turnOn, lamp));
                Zone(3f, LayersManager.LAYER_NAME_PLAYER, Action(FxTriggerBase.ComponentType.GameObject, FxTriggerBase.ActionType.turnOn, door));
            });

            // At about x 3 the player stands in both zones, but only the zone looking for the
            // player layer switches.
            Walk(0.5f);
            Host.Run(0.2f);

            Assert.True(door.activeSelf);
            Assert.False(lamp.activeSelf);
        }

        [Fact]
        public void AZoneTurnedOffAndOnAgainStillSwitches()
        {
            GameObject door = null;
            FxTriggerAction zone = null;
            StartLevel(() =>
            {
                door = Thing("Door", false);
                zone = Zone(3f, LayersManager.LAYER_NAME_PLAYER, Action(FxTriggerBase.ComponentType.GameObject, FxTriggerBase.ActionType.turnOn, door));
            });
            Host.Run(0.3f);
            // The zone is disabled and enabled again before the player arrives, and it must still
            // react.
            zone.gameObject.SetActive(false);
            Host.Run(0.3f);
            zone.gameObject.SetActive(true);

            Walk(0.5f);
            Host.Run(0.2f);
            Assert.True(door.activeSelf);
        }

        [Fact]
        public void ATargetZoneSwitchesWhenThePlayerHasCollectedItsCoin()
        {
            GameObject door = null;
            FxTriggerTarget zone = null;
            StartLevel(() =>
            {
                door = Thing("Door", false);
                // A coin worth 5 at x 3. The zone is given it as its target, and the walk to about
                // x 4.2 picks it up.
                var coin = Scenes.Coin(new Vector2(3f, 0.8f), 5);
                zone = new GameObject("Trigger").AddComponent<FxTriggerTarget>();
                zone.target = coin.gameObject;
                zone.actives = new[] { Action(FxTriggerBase.ComponentType.GameObject, FxTriggerBase.ActionType.turnOn, door) };
            });
            Host.Run(0.3f);
            Assert.False(door.activeSelf);

            Walk(0.7f);
            Host.Run(0.2f);

            // The five coins reach the map's count, and the door turns on.
            Assert.Equal(5, MapManager.instance.currentCollectedCoins);
            Assert.True(door.activeSelf);
        }

        #endregion

        #region Effects

        private static GameObject Rock()
        {
            // Copies of this prefab are found by the name "Rock(Clone)", the name that
            // instantiating it gives.
            var rock = Engine.Prefab(new GameObject("Rock"));
            rock.AddComponent<SpriteRenderer>();
            return rock;
        }

        private static FxCloner Cloner(Vector2 position, GameObject clone)
        {
            var cloner = new GameObject("RockFall").AddComponent<FxCloner>();
            cloner.transform.position = position;
            cloner.cloneObj = new[] { clone };
            // With the offset rate at 0, the tests count on a copy every 0.5 s.
            cloner.repeatTime = 0.5f;
            cloner.repeatTimeOffsetRate = 0f;
            return cloner;
        }

        private static GameObject[] Clones()
        {
            // FindObjectsOfType skips inactive objects, so a copy that has been turned off drops
            // out of this list.
            return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name == "Rock(Clone)").Select(t => t.gameObject).ToArray();
        }

        [Fact]
        public void ThePlayerEnteringAZoneStartsAClonerThatDropsItsCountOfRocksThatLiveTheirTime()
        {
            FxCloner rocks = null;
            StartLevel(() =>
            {
                rocks = Cloner(new Vector2(9f, 5f), Rock());
                rocks.liveTime = 2f;
                rocks.maxCountClone = 3;
                // The cloner starts inactive until the zone at x 6 turns its object on.
                rocks.gameObject.SetActive(false);
                Zone(6f, LayersManager.LAYER_NAME_PLAYER, Action(FxTriggerBase.ComponentType.GameObject, FxTriggerBase.ActionType.turnOn, rocks.gameObject));
            });
            Host.Run(0.5f);
            Assert.Empty(Clones());

            Walk(1f);
            Host.Run(0.1f);
            // One copy appears right after the zone switches, placed at the cloner's own position.
            Assert.Single(Clones());
            Assert.Equal(new Vector3(9f, 5f, 0f), Clones()[0].transform.position);
            Assert.True(Clones()[0].activeSelf);

            Host.Run(1f);
            // With a copy every 0.5 s, the third comes about a second after the first. Having made
            // maxCountClone copies, the cloner turns its own object off.
            Assert.Equal(3, Clones().Length);
            Assert.False(rocks.gameObject.activeSelf);

            // Each copy lives 2 s, so 2.2 s later even the last one is gone.
            Host.Run(2.2f);
            Assert.Empty(Clones());
        }

        [Fact]
        public void AClonerHoldingItsMaxClonesClonesAgainOnlyWhenOneHasGone()
        {
            FxCloner rocks = null;
            StartLevel(() =>
            {
                rocks = Cloner(new Vector2(9f, 5f), Rock());
                // With a live time of 0 and holdMaxCount 2, the test expects the copies to stay
                // while the cloner holds two at once.
                rocks.liveTime = 0f;
                rocks.holdMaxCount = 2;
                rocks.maxCountClone = 1;
            });

            Host.Run(2f);
            Assert.Equal(2, Clones().Length);
            // The cloner stays active while it holds its maximum.
            Assert.True(rocks.gameObject.activeSelf);

            GameObject[] held = Clones();
            // Turning one held copy off frees a place, and within a second one new copy fills it.
            held[0].SetActive(false);
            Host.Run(1f);
            Assert.Equal(2, Clones().Length);
            Assert.Single(Clones().Except(held));
        }

        [Fact]
        public void AClonerWaitsItsStartDelay()
        {
            StartLevel(() =>
            {
                FxCloner rocks = Cloner(new Vector2(9f, 5f), Rock());
                rocks.startDelay = 1f;
            });

            // No copy appears before the one-second start delay, and one appears shortly after.
            Host.Run(0.9f);
            Assert.Empty(Clones());
            Host.Run(0.2f);
            Assert.Single(Clones());
        }

        [Fact]
        public void ABridgeComesAfterItsTimeWhenThePlayerHasLitBothLamps()
        {
            GameObject bridge = null;
            StartLevel(() =>
            {
                GameObject left = Thing("LampLeft", false), right = Thing("LampRight", false);
                bridge = Thing("Bridge", false);
                Zone(3f, LayersManager.LAYER_NAME_PLAYER, Action(FxTriggerBase.ComponentType.GameObject, FxTriggerBase.ActionType.turnOn, left));
                Zone(7f, LayersManager.LAYER_NAME_PLAYER, Action(FxTriggerBase.ComponentType.GameObject, FxTriggerBase.ActionType.turnOn, right));
                var all = new GameObject("BridgeSwitch").AddComponent<FxActiveWhenAllActive>();
                all.lookUnits = new[] { left, right };
                // The bridge turns on timeToActive seconds after both lamps are on.
                all.toActive = new FxActiveWhenAllActive.ToActive { unit = bridge, timeToActive = 1f };
            });

            // The walk reaches about x 3.6, which lights the left lamp only.
            Walk(0.6f);
            Host.Run(1.5f);
            Assert.False(bridge.activeSelf);

            // The second walk ends near x 7.2, in the right lamp's zone. The bridge is still off
            // 0.5 s later and on after 1.5 s.
            Walk(0.6f);
            Host.Run(0.5f);
            Assert.False(bridge.activeSelf);
            Host.Run(1f);
            Assert.True(bridge.activeSelf);
        }

        [Fact]
        public void OnlyABridgeThatCanInactiveGoesAndComesBackWithItsLamps()
        {
            GameObject bridge = null, stays = null;
            StartLevel(() =>
            {
                GameObject left = Thing("LampLeft", false), right = Thing("LampRight", false);
                bridge = Thing("Bridge", false);
                stays = Thing("Stays", false);
                foreach (GameObject lamp in new[] { left, right })
                {
                    FxTriggerAction zone = Zone(6f, LayersManager.LAYER_NAME_PLAYER, Action(FxTriggerBase.ComponentType.GameObject, FxTriggerBase.ActionType.turnOn, lamp));
                    // Both zones sit at x 6 and are switchers, so the lamps go off once the player
                    // has been away from them.
                    zone.isSwitcher = true;
                }
                foreach (GameObject unit in new[] { bridge, stays })
                {
                    var all = new GameObject("BridgeSwitch").AddComponent<FxActiveWhenAllActive>();
                    all.lookUnits = new[] { left, right };
                    // Only the bridge may turn off again; the other unit stays on once it is on.
                    all.toActive = new FxActiveWhenAllActive.ToActive { unit = unit, canInactive = unit == bridge };
                }
            });

            Walk(1f);
            Host.Run(0.4f);
            Assert.True(bridge.activeSelf && stays.activeSelf);

            // Walking on to about x 9 takes the player out of both zones. A second later the
            // bridge has gone, while the other unit is still on.
            Walk(0.5f);
            Host.Run(1f);
            Assert.False(bridge.activeSelf);
            Assert.True(stays.activeSelf);

            // Walking back to about x 6 brings the player into the zones again, and the bridge
            // comes back.
            Engine.Press(KeyCode.LeftArrow);
            Host.Run(0.5f);
            Engine.Release(KeyCode.LeftArrow);
            Host.Run(0.4f);
            Assert.True(bridge.activeSelf);
        }

        [Fact]
        public void OnlyTheGroupOfThisBuildIsTurnedOn()
        {
            GameObject pc = null, android = null, ios = null;
            StartLevel(() =>
            {
                pc = Thing("KeysHint", false);
                android = Thing("TouchHint", false);
                ios = Thing("IosHint", false);
                // In the test run the pc group is the one turned on. The null entry in the android
                // group does not stop that.
                new GameObject("BuildUnits").AddComponent<FxActiveObjectBuild>().groups = new[]
                {
                    new FxActiveObjectBuild.UnitsGroup { buildVersion = FxActiveObjectBuild.BuildVersion.pc, units = new[] { pc } },
                    new FxActiveObjectBuild.UnitsGroup { buildVersion = FxActiveObjectBuild.BuildVersion.android, units = new[] { null, android } },
                    new FxActiveObjectBuild.UnitsGroup { buildVersion = FxActiveObjectBuild.BuildVersion.ios, units = new[] { ios } }
                };
            });

            Assert.True(pc.activeSelf);
            Assert.False(android.activeSelf || ios.activeSelf);
        }

        /// <summary>The mesh of Unity's plane primitive: 11 by 11 vertices over ten units, flat.</summary>
        private static Mesh PlaneMesh()
        {
            // Vertex index is z * 11 + x, so i % 11 is the column and i / 11 the row, which the
            // border check below relies on.
            var vertices = new Vector3[121];
            for (int z = 0; z < 11; z++)
                for (int x = 0; x < 11; x++)
                    vertices[z * 11 + x] = new Vector3(x - 5f, 0f, z - 5f);
            return new Mesh { vertices = vertices };
        }

        [Fact]
        public void AWaveLiftsTheInnerVerticesOfItsPlaneByNoiseAndKeepsItsBorder()
        {
            Mesh mesh = null;
            StartLevel(() =>
            {
                var water = new GameObject("Water");
                water.transform.position = new Vector3(10f, -2f, 0f);
                water.AddComponent<MeshFilter>().mesh = mesh = PlaneMesh();
                water.AddComponent<MeshRenderer>();
                water.AddComponent<FXWave>().border = new Vector2(11f, 11f);
            });
            // Two samples half a second apart: the second is checked against the formula and
            // compared with the first.
            Host.Run(0.5f);
            Vector3[] first = mesh.vertices.ToArray();
            Host.Run(0.5f);

            // Expected heights are recomputed with the noise formula and time-based phase the test
            // expects the wave to use, with rows and columns on the border kept at 0.
            float t = Time.time * 0.7f;
            for (int i = 0; i < 121; i++)
            {
                Vector3 v = mesh.vertices[i];
                bool border = i % 11 == 0 || i % 11 == 10 || i / 11 == 0 || i / 11 == 10;
                float y = border ? 0f : Mathf.PerlinNoise(t + 0.1365143f + v.x * 0.25f, t + 1.21688f + v.z * 1.5f) * 2f;
                // Compared to four decimal places.
                Assert.Equal(y, v.y, 4);
            }
            // At least one vertex changed between the two samples, so the surface moves over time.
            Assert.Contains(Enumerable.Range(0, 121), i => first[i].y != mesh.vertices[i].y);
        }

        #endregion

        #region Ground

        private static BoxBuilder Builder(params GameObject[] boxes)
        {
            var builder = new GameObject("Grounds").AddComponent<BoxBuilder>();
            // The builder's material is expected to be the very object each box's renderer uses.
            builder.mat = new Material();
            foreach (GameObject box in boxes)
                box.transform.SetParent(builder.transform);
            return builder;
        }

        private static Vector3[] Corners(float left, float bottom, float right, float top)
        {
            // Vertex order is right-bottom, right-top, left-bottom, left-top; the triangle and uv
            // checks refer to these indices.
            return new[] { new Vector3(right, bottom, 0f), new Vector3(right, top, 0f), new Vector3(left, bottom, 0f), new Vector3(left, top, 0f) };
        }

        [Fact]
        public void TheGroundBuildsAMeshOverEachOfItsBoxes()
        {
            BoxBuilder builder = null;
            GameObject ledge = null;
            StartLevel(() =>
            {
                ledge = Scenes.Ground("Ledge", new Vector2(14f, 3.5f), new Vector2(6f, 1f));
                ledge.GetComponent<BoxCollider2D>().offset = new Vector2(0.5f, 0.25f);
                // Both boxes are parented under the builder, which gives each child box its own
                // mesh.
                builder = Builder(ground, ledge);
            });

            Mesh floor = ground.GetComponent<MeshFilter>().mesh, top = ledge.GetComponent<MeshFilter>().mesh;
            // The 40 by 1 floor gives local corners at ±20 and ±0.5.
            Assert.Equal(Corners(-20f, -0.5f, 20f, 0.5f), floor.vertices);
            // The ledge's 6 by 1 box is shifted by its offset (0.5, 0.25): left 0.5 - 3 = -2.5,
            // right 3.5, bottom 0.25 - 0.5 = -0.25, top 0.75.
            Assert.Equal(Corners(-2.5f, -0.25f, 3.5f, 0.75f), top.vertices);
            // Two triangles over that order: (left-bottom, right-top, right-bottom) and (left-top,
            // right-top, left-bottom).
            Assert.Equal(new[] { 2, 1, 0, 3, 1, 2 }, top.triangles);
            Assert.Equal(new[] { new Vector2(1, 1), new Vector2(1, 0), new Vector2(0, 1), new Vector2(0, 0) }, top.uv);
            Assert.Same(builder.mat, ledge.GetComponent<MeshRenderer>().material);
        }

        [Fact]
        public void AFlippedBoxIsBuiltByItsSizeAndAChildWithoutABoxGetsNoMesh()
        {
            GameObject ledge = null, grass = null;
            StartLevel(() =>
            {
                ledge = Scenes.Ground("Ledge", new Vector2(14f, 3.5f), new Vector2(-6f, -1f));
                grass = new GameObject("Grass");
                Builder(grass, ledge);
            });

            // After building, the collider reads back a size of (6, 1), and the mesh spans ±3 by
            // ±0.5, just as for an unflipped box.
            Assert.Equal(new Vector2(6f, 1f), ledge.GetComponent<BoxCollider2D>().size);
            Assert.Equal(Corners(-3f, -0.5f, 3f, 0.5f), ledge.GetComponent<MeshFilter>().mesh.vertices);
            // A child with no box collider is expected to have a MeshFilter that holds no mesh.
            Assert.Null(grass.GetComponent<MeshFilter>().mesh);
        }

        [Fact]
        public void ABoxBuilderIn3DAddsADeepColliderBehindEachBox()
        {
            GameObject ledge = null;
            StartLevel(() =>
            {
                ledge = Scenes.Ground("Ledge", new Vector2(14f, 3.5f), new Vector2(6f, 1f));
                ledge.GetComponent<BoxCollider2D>().offset = new Vector2(0.5f, 0.25f);
                BoxBuilder builder = Builder(ledge);
                // In 3D the builder adds a BoxCollider as a child of each box.
                builder.buildBox3D = true;
                builder.layerIndex = LayersManager.LAYER_INDEX_BACKGROUND;
                builder.zPosition = 1.5f;
                builder.zDepth = 3f;
            });

            BoxCollider box = ledge.GetComponentInChildren<BoxCollider>();
            Assert.Equal(ledge.transform, box.transform.parent);
            // The collider sits at the box centre plus its offset (14 + 0.5, 3.5 + 0.25), at
            // zPosition in depth. Its size is 6 by 1 by zDepth, on the layer given by layerIndex.
            Assert.Equal(new Vector3(14.5f, 3.75f, 1.5f), box.transform.position);
            Assert.Equal(new Vector3(6f, 1f, 3f), box.size);
            Assert.Equal(LayersManager.LAYER_INDEX_BACKGROUND, box.gameObject.layer);
        }

        #endregion
    }
}
