/*
 * Tests the game's behavior trees in two ways: through whole walking enemies in a small simulated
 * level, and through tiny XML trees whose leaves log each property read and method call.
 * EnemyPrefabs builds each enemy with its body, feet, saw triggers, clips and tree path. Level
 * then places it beside the ground and the guy inside Engine.Build. RunUntil advances the engine
 * frame by frame until a condition holds or a time limit passes, so the enemy tests assert on clip
 * names, positions and flags over simulated seconds. The rule tests parse XML with Tree, which
 * binds every leaf to one Leaves component made on first use. Tick returns each Behave result
 * together with the log, so an expected string checks both the results and the order in which the
 * leaves were touched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Calretro.Game;
using Calretro.Game.Anim;
using Calretro.Game.Behavior;
using Calretro.Game.Inputs.MusicSound;
using Calretro.Game.Units.Enemys;
using Calretro.Game.Units.Enemys.Thug;
using Calretro.Game.Units.Player;
using UnityEngine;
using Xunit;

namespace Calretro.Tests
{
    public class BehaviorTests : GameTest
    {
        /// <summary>The walking enemies as their prefabs hold them: body, feet, sprite, clips, saws, and the tree that drives them.</summary>
        private static class EnemyPrefabs
        {
            public static EnemyWalkChainsaw Chainsaw(Vector2 position)
            {
                var enemy = Walker<EnemyWalkChainsaw>("Chainsaw", position, "Data/Behavior/chainsaw",
                    ShooterPrefabs.Clip("idle", true), ShooterPrefabs.Clip("walk", true), ShooterPrefabs.Clip("walk_slow", true),
                    ShooterPrefabs.Clip("fall", true), ShooterPrefabs.Clip("attack", true));
                // Both areas are centered 2.6 above the enemy; their half-widths are 0.8 and 1.5,
                // and the chase test's 1.2 limit is 80% of the wider one's 1.5.
                enemy.aboveArea = new EnemyWalkAndAbove.AboveArea { center = new Vector2(0f, 2.6f), size = new Vector2(1.6f, 1.6f) };
                enemy.aboveAreaSecond = new EnemyWalkAndAbove.AboveArea { center = new Vector2(0f, 2.6f), size = new Vector2(3f, 1.6f) };
                return enemy;
            }

            /// <summary>The thug's saw shows and hides by the messages of its attack clip; its jump eye looks for room above what is ahead.</summary>
            public static EnemyThug Thug(Vector2 position)
            {
                var thug = Walker<EnemyThug>("Thug", position, "Data/Behavior/thug",
                    ShooterPrefabs.Clip("idle", true), ShooterPrefabs.Clip("walk", true), ShooterPrefabs.Clip("walk_slow", true),
                    ShooterPrefabs.Clip("fall", true), ShooterPrefabs.Clip("jump", true), ShooterPrefabs.Clip("wait_little", true),
                    ShooterPrefabs.Clip("attack", false, null, "OnShowSaw", null, "OnHideSaw"));
                // The thug starts as a chainsaw walker, and these values adjust it. The jump speed
                // of 7 is what lets it clear the 1-high wall in the thug test.
                thug.areaCenter = new Vector2(0f, 0.8f);
                thug.width = 2f;
                thug.jumpVerticalSpeed = 7f;
                // The eye sits at the thug's origin and counts only the ground layer; its two
                // zones are placed 1.2 to either side.
                var eye = Scenes.Child(thug.transform, "jump_eye", Vector2.zero).AddComponent<JumpEye>();
                eye.jumpLayers = new[] { LayersManager.LAYER_NAME_GROUND };
                foreach (float side in new[] { -1f, 1f })
                {
                    var zone = Scenes.Child(eye.transform, side < 0f ? "left" : "right", new Vector2(1.2f * side, 0f)).AddComponent<JumpEyeZone>();
                    zone.area = new JumpEyeZone.JumpArea { center = new Vector2(0f, 1.2f), size = new Vector2(0.8f, 0.6f) };
                }
                return thug;
            }

            /// <summary>
            /// The constraint to EnemyWalkChainsaw lets the thug, which must derive from it, share
            /// this assembly.
            /// </summary>
            private static T Walker<T>(string name, Vector2 position, string tree, params AnimSprite.Clip[] clips) where T : EnemyWalkChainsaw
            {
                var go = new GameObject(name);
                go.layer = LayersManager.LAYER_INDEX_ENEMY;
                go.transform.position = position;
                go.AddComponent<SpriteRenderer>();
                go.AddComponent<Rigidbody2D>();
                // The 1 by 1.6 body box has a half-height of 0.8, so a walker placed at y 0.8
                // rests with its bottom on the level ground's top at y 0.
                go.AddComponent<BoxCollider2D>().size = new Vector2(1f, 1.6f);
                go.AddComponent<AnimSprite>().clips = clips;
                Scenes.Child(go.transform, "sprite", Vector2.zero);
                Scenes.Child(go.transform, "footLeft", new Vector2(-0.3f, -0.3f));
                Scenes.Child(go.transform, "footRight", new Vector2(0.3f, -0.3f));
                foreach (float side in new[] { -1f, 1f })
                {
                    // Each saw is centered 1 to its side with a half-width of 0.7, so it reaches
                    // from 0.3 to 1.7 away from the enemy's center.
                    var saw = Scenes.Child(go.transform, side < 0f ? "sawLeft" : "sawRight", new Vector2(1f * side, 0.6f));
                    saw.layer = LayersManager.LAYER_INDEX_ENEMY;
                    var box = saw.AddComponent<BoxCollider2D>();
                    box.isTrigger = true;
                    box.size = new Vector2(1.4f, 1.6f);
                    saw.AddComponent<EnemyStatic>();
                }
                var enemy = go.AddComponent<T>();
                enemy.moveSpeed = 2f;
                go.AddComponent<BehaviorTree>().tree = tree;
                return enemy;
            }

        }

        /// <summary>A level with ground, a pool, the guy and what else the builder adds.</summary>
        private static Guy Level(Vector2 guyAt, Action more)
        {
            // guy is set inside the builder callback, so it is only non-null here if Engine.Build
            // has run the callback before it returns.
            Guy guy = null;
            Engine.Build(() =>
            {
                new GameObject("Preferency").AddComponent<Preferency>();
                new GameObject("PoolManager").AddComponent<PoolManager>().items = new PoolManager.PoolItem[0];
                // The ground is 40 wide and 1 thick, centered at y -0.5, so its top is y 0 and it
                // spans x -20 to 20.
                Scenes.Ground("Ground", new Vector2(0f, -0.5f), new Vector2(40f, 1f));
                guy = Scenes.Player(guyAt);
                more();
            });
            return guy;
        }

        /// <summary>
        /// A condition that already holds means no step is taken. The final done() check makes a
        /// condition met on the last step count. With a frame time of 0.02, a limit of 0.5 allows
        /// about 25 steps.
        /// </summary>
        private static bool RunUntil(Func<bool> done, float seconds)
        {
            for (float t = 0f; t < seconds && !done(); t += Engine.frameTime)
                Engine.Step();
            return done();
        }

        private static string Clip(Component unit)
        {
            return unit.GetComponent<AnimSprite>().CurrentClipName;
        }

        [Fact]
        public void TheTreeThatShipsWithTheGameDrivesTheEnemy()
        {
            EnemyWalkChainsaw enemy = null;
            Level(new Vector2(20f, 0.8f), () =>
            {
                // The wall spans x -1.75 to -1.25 and y 0 to 2, left of the enemy, while the guy
                // is far right at x 20. The test expects the enemy to head right once it lands.
                Scenes.Ground("Wall", new Vector2(-1.5f, 1f), new Vector2(0.5f, 2f));
                enemy = EnemyPrefabs.Chainsaw(new Vector2(0f, 2f));
            });

            // Spawned at y 2 with its bottom at 1.2 above the ground, the enemy is still in the
            // air after five steps.
            Engine.Step(5);
            Assert.Equal("fall", Clip(enemy));

            Engine.Run(1f);
            Assert.True(enemy.IsGrounded);
            Assert.True(enemy.Direction.x > 0f);
            Assert.NotEqual("fall", Clip(enemy));
        }

        [Fact]
        public void ChainsawChasesTheGuyAndSawsHimAbove()
        {
            EnemyWalkChainsaw enemy = null;
            Guy guy = Level(new Vector2(0f, 0.8f), () =>
            {
                // The platform's top is at y 1.9, and it spans x -3 to 5 above the enemy's path.
                Scenes.Ground("Platform", new Vector2(1f, 1.8f), new Vector2(8f, 0.2f));
                enemy = EnemyPrefabs.Chainsaw(new Vector2(-4f, 0.8f));
            });

            Engine.Run(0.6f);
            Assert.True(enemy.Direction.x > 0f);
            Assert.True(enemy.transform.position.x > -3.5f);
            Assert.Equal("walk", Clip(enemy));

            // Places the guy on the platform 1.5 ahead of the enemy. Zeroing his velocity stops
            // any motion he had before the move.
            guy.transform.position = new Vector3(enemy.transform.position.x + 1.5f, 2.7f, 0f);
            guy.body.velocity = Vector2.zero;
            Assert.True(RunUntil(() => enemy.isGuyInAboveArea, 0.5f));
            // One more step lets the clip follow the flag; the test expects walk_slow only after
            // it.
            Engine.Step();
            Assert.Equal("walk_slow", Clip(enemy));

            Assert.True(RunUntil(() => guy.isDie, 3f));
            Assert.Equal("attack", Clip(enemy));
            Assert.True(enemy.transform.Find("sawRight").gameObject.activeSelf);
            // it stops under him: within 80% of the half of the above area that holds him
            Assert.True(guy.transform.position.x - enemy.transform.position.x < 1.2f);
        }

        [Fact]
        public void ThugJumpsTheWallChasesTheGuyAndSawsHim()
        {
            EnemyThug thug = null;
            Guy guy = Level(new Vector2(6f, 0.8f), () =>
            {
                // The wall spans x 1.25 to 2.75 and is 1 high, between the thug at -2 and the guy
                // at 6.
                Scenes.Ground("Wall", new Vector2(2f, 0.5f), new Vector2(1.5f, 1f));
                thug = EnemyPrefabs.Thug(new Vector2(-2f, 0.8f));
            });

            Assert.True(RunUntil(() => thug.transform.position.y > 2f, 3f));
            Assert.Equal("jump", Clip(thug));

            Assert.True(RunUntil(() => guy.isDie, 5f));
            // 2.75 is the wall's right edge, so the thug must have crossed the wall to reach the
            // guy.
            Assert.True(thug.transform.position.x > 2.75f);
            Assert.Equal("attack", Clip(thug));
            Assert.True(thug.transform.Find("sawRight").gameObject.activeSelf);
        }

        #region rules

        /// <summary>The unit that the leaves of a test tree read and call: each read and call is logged.</summary>
        private class Leaves : MonoBehaviour
        {
            /// <summary>
            /// yes and no log each read, so an expected log shows which conditions were evaluated
            /// and which were skipped.
            /// </summary>
            public readonly List<string> log = new List<string>();
            public bool yes { get { log.Add("yes"); return true; } }
            public bool no { get { log.Add("no"); return false; } }
            public int number { get; set; }
            public float time { get; set; }

            public void A()
            {
                log.Add("A");
            }

            public void B()
            {
                log.Add("B");
            }

            /// <summary>
            /// "twice" is logged once per run. The routine test expects four ticks to give Running
            /// Running Success Running with it logged twice, so a finished routine starts a fresh
            /// run.
            /// </summary>
            public IEnumerator<ReturnCode> Twice()
            {
                log.Add("twice");
                yield return ReturnCode.Running;
                yield return ReturnCode.Running;
                yield return ReturnCode.Success;
            }
        }

        /// <summary>
        /// Made on first use by Tree and shared by every tree of one test; xUnit makes a new class
        /// instance for each test, so tests do not share it.
        /// </summary>
        private Leaves leaves;

        private BComponent Tree(string xml)
        {
            if (leaves == null)
                leaves = new GameObject("Unit").AddComponent<Leaves>();
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            return BComponent.GetComponent(doc, leaves);
        }

        /// <summary>Ticks the tree and gives each result and what the leaves did.</summary>
        private string Tick(BComponent tree, int ticks = 1)
        {
            // Cleared first, so the log holds only the leaf activity of these ticks.
            leaves.log.Clear();
            var results = new List<string>();
            for (int i = 0; i < ticks; i++)
                results.Add(tree.Behave().ToString());
            return string.Join(" ", results) + ": " + string.Join(" ", leaves.log);
        }

        [Fact]
        public void CompositesGiveTheirResults()
        {
            // selector: the first child that does not fail decides; all failing fail; a running child is ticked again
            Assert.Equal("Success: no A", Tick(Tree("<selector><condition property='no'/><action method='A'/><action method='B'/></selector>")));
            Assert.Equal("Failure: no no", Tick(Tree("<selector><condition property='no'/><condition property='no'/></selector>")));
            // no is read once and not again: the running routine is resumed on later ticks, not
            // the selector's earlier children.
            Assert.Equal("Running Running Success: no twice", Tick(Tree("<selector><condition property='no'/><routine method='Twice'/></selector>"), 3));

            // sequence: all succeeding succeed; the first failure fails; a running child is ticked again
            Assert.Equal("Success: yes A", Tick(Tree("<sequence><condition property='yes'/><action method='A'/></sequence>")));
            Assert.Equal("Failure: no", Tick(Tree("<sequence><condition property='no'/><action method='A'/></sequence>")));
            // A is logged once over three ticks, so the sequence resumes at the running routine
            // and runs B in the same tick the routine succeeds.
            Assert.Equal("Running Running Success: A twice B", Tick(Tree("<sequence><action method='A'/><routine method='Twice'/><action method='B'/></sequence>"), 3));

            // root: always running; a failing child hands over to the next, round
            Assert.Equal("Running Running Running: no A A", Tick(Tree("<root><condition property='no'/><action method='A'/></root>"), 3));

            // random selector: the child at the unit's number, kept for the unit's time, the number clamped
            BComponent random = Tree("<randomSelector numberBehaviour='number' timeStayOnBehaviour='time'><action method='A'/><action method='B'/></randomSelector>");
            // number 1 picks B. The later ticks are at 0.5 s (still B, since the 1 s stay has not
            // passed), 1.1 s (now A) and then number 5, which is clamped to the last index and
            // gives B again.
            leaves.number = 1;
            leaves.time = 1f;
            Engine.Step();
            Assert.Equal("Success: B", Tick(random));
            leaves.number = 0;
            Engine.Run(0.5f);
            Assert.Equal("Success: B", Tick(random));
            Engine.Run(0.6f);
            Assert.Equal("Success: A", Tick(random));
            leaves.number = 5;
            Engine.Run(1.1f);
            Assert.Equal("Success: B", Tick(random));
        }

        [Fact]
        public void DecoratorsAndLeavesGiveTheirResults()
        {
            Assert.Equal("Failure: yes", Tick(Tree("<inverter><condition property='yes'/></inverter>")));
            Assert.Equal("Success: no", Tick(Tree("<inverter><condition property='no'/></inverter>")));
            // The inverter passes Running through unchanged and swaps only Success and Failure.
            Assert.Equal("Running: twice", Tick(Tree("<inverter><routine method='Twice'/></inverter>")));

            // until true finishes when its child succeeds, until false when its child fails; else they run on
            Assert.Equal("Success: yes", Tick(Tree("<untilTrue><condition property='yes'/></untilTrue>")));
            // A failing child makes untilTrue report Running rather than Failure, and untilFalse
            // does the mirror of this.
            Assert.Equal("Running: no", Tick(Tree("<untilTrue><condition property='no'/></untilTrue>")));
            Assert.Equal("Success: no", Tick(Tree("<untilFalse><condition property='no'/></untilFalse>")));
            Assert.Equal("Running: yes", Tick(Tree("<untilFalse><condition property='yes'/></untilFalse>")));

            // a routine runs until it yields a result, then starts again
            Assert.Equal("Running Running Success Running: twice twice", Tick(Tree("<routine method='Twice'/>"), 4));
        }

        #endregion
    }
}
