/*
 * Drives co-op mode end to end through the test host. The helpers boot to the co-op lobby, join
 * players by pressing their jump keys, start a level, and walk the rightmost player until another
 * level loads. The tests then read the lobby slots, the spawned party, the carried coins and the
 * revive state. Lobby, StartCoOp and ToSecondLevel build on one another, so each test starts from
 * the furthest state it needs. Slots and Party are looked up afresh on every read, because a new
 * level or a respawn brings new player objects.
 */
using System.Linq;
using Calretro.Game.ContainerMulti;
using Calretro.Game.Fx;
using Calretro.Game.Gui;
using Calretro.Game.Gui.CoOp;
using Calretro.Game.Hit;
using Calretro.Game.SaveDatas.Map;
using Calretro.Game.Units.Player;
using UnityEngine;
using Xunit;

namespace Calretro.Tests
{
    public class CoOpTests : GameTest
    {
        /// <summary>
        /// Path prefix of the level entries in the lobby panel. An entry is highlighted when it has
        /// a "selected" child, which the lobby test looks up by name.
        /// </summary>
        private const string Levels = "CoOp/Panel/Levels/scrolled/";

        private static CoOpPlayerSelected[] Slots { get { return Find<CoOpPlayers>().players.ToArray(); } }

        /// <summary>
        /// Sorted by id, so index 0 is player 1 and the assertions can compare whole sequences in a
        /// fixed order.
        /// </summary>
        private static Guy[] Party { get { return Object.FindObjectsOfType<Guy>().OrderBy(g => g.id).ToArray(); } }

        /// <summary>Opens the co-op menu of the start's co-op menu scene.</summary>
        private static void Lobby()
        {
            Engine.Build(Scenes.Boot);
            FxLoaderView.LoadScene("menu_coop");
            // Half a second lets the loaded menu start before its Co-op button is clicked.
            Host.Run(0.5f);
            Host.Click("Co-op");
        }

        /// <summary>The player furthest right, that no one stands in the way of, walks right until a level loads.</summary>
        private static Guy Walk(float seconds)
        {
            Guy guy = Party.OrderBy(g => g.transform.position.x).Last();
            // Remembered so the loop below stops on the first frame that a different level is
            // current, instead of walking on into the next level.
            string level = FxLoaderView.currentLevelName;
            Engine.Press(guy.mgMultiContainer.control.KeyRight.Value);
            for (float t = 0f; t < seconds && FxLoaderView.currentLevelName == level; t += Engine.frameTime)
                Host.Run(Engine.frameTime);
            // Released whether or not a level loaded, so the key is not still held during the
            // caller's next steps.
            Engine.Release(guy.mgMultiContainer.control.KeyRight.Value);
            return guy;
        }

        /// <summary>Two players join with their jump keys and the first starts the first co-op level.</summary>
        private static void StartCoOp()
        {
            Lobby();
            Host.Press(KeyCode.Z);
            Host.Press(KeyCode.G);
            // The second Z is the first player's jump key again, which starts the highlighted
            // first level. The two seconds cover its loading.
            Host.Press(KeyCode.Z);
            Host.Run(2f);
        }

        /// <summary>The first player walks the first level over its coins to its quiet exit, and the party comes to the second.</summary>
        private static void ToSecondLevel()
        {
            StartCoOp();
            Walk(6f);
            Host.Run(3f);
        }

        #region Lobby and level choice

        [Fact]
        public void PlayersJoinWithTheirKeysChooseALevelAndThePartySpawnsThere()
        {
            Lobby();
            Host.Press(KeyCode.Z);
            Host.Press(KeyCode.G);
            CoOpPlayerSelected[] slots = Slots;
            // Two jump keys fill the first two slots in join order and leave the third empty.
            Assert.True(slots[0].isReady && slots[1].isReady && slots[2].isEmpty);
            // Kept to check that each spawned player is a clone of the character its slot showed.
            int[] characters = { slots[0].instanceID, slots[1].instanceID };
            Assert.NotNull(GameObject.Find(Levels + "coop_1/selected"));

            // Down moves the highlight from coop_1 to coop_2, and Z then starts that level.
            Host.Press(KeyCode.DownArrow);
            Assert.Null(GameObject.Find(Levels + "coop_1/selected"));
            Assert.NotNull(GameObject.Find(Levels + "coop_2/selected"));
            Host.Press(KeyCode.Z);
            Host.Run(2f);

            Assert.Equal("coop_2", FxLoaderView.currentLevelName);
            Guy[] party = Party;
            Assert.Equal(new[] { 1, 2 }, party.Select(g => g.id));
            // Each player keeps the jump key it joined with, in join order: Z for player 1 and G
            // for player 2.
            Assert.Equal(new[] { KeyCode.Z, KeyCode.G }, party.Select(g => g.mgMultiContainer.control.KeyJump.Value));
            Assert.Equal(characters.Select(c => "Guy " + c + "(Clone)"), party.Select(g => g.name));
        }

        [Fact]
        public void BackEmptiesTheLobbyAndNoTwoPlayersGetTheSameCharacter()
        {
            Lobby();
            Host.Press(KeyCode.Z);
            Host.Press(KeyCode.G);
            Host.Press(KeyCode.Escape);
            Assert.True(Slots.All(s => s.isEmpty));
            Assert.True(GameObject.Find("Central").GetComponent<Menu>().IsOpen);

            Host.Click("Co-op");
            foreach (KeyCode jump in new[] { KeyCode.Z, KeyCode.G, KeyCode.P, KeyCode.Keypad0 })
                Host.Press(jump);
            // Four joins giving four different instance ids shows that no character was handed out
            // twice.
            Assert.Equal(4, Slots.Select(s => s.instanceID).Distinct().Count());
        }

        #endregion

        #region Next level keeping the loot

        [Fact]
        public void AtTheQuietExitThePartyGoesOnToTheNextLevelWithItsLoot()
        {
            ToSecondLevel();

            Assert.Equal("coop_2", FxLoaderView.currentLevelName);
            Assert.Equal(2, Party.Length);
            // The three coins of the first level are carried into the second, shown in the HUD
            // cash count and held in the shared container. No record is expected yet for coop_1.
            Assert.Equal(3, MapManager.instance.currentCollectedCoins);
            Assert.Equal("3", Host.Text("GUI/UI_Cash/_count"));
            Assert.Equal(3, ContainerMultiPlayer.instance.container);
            Assert.Null(MapManager.instance.GetLevel("coop_1"));
        }

        [Fact]
        public void TheLootOfOneLevelDoesNotLeakIntoAnother()
        {
            ToSecondLevel();
            // A gun is picked up and then the whole party is killed. After two seconds both
            // players are alive again with the three carried coins and no weapons, so the gun of
            // the failed attempt is dropped.
            MapManager.instance.OnCollectGun("uzi_gun");
            foreach (Guy guy in Party)
                guy.OnHit(new HitMessage());
            Host.Run(2f);
            Assert.Equal(2, Party.Count(g => !g.isDie));
            Assert.Equal(3, MapManager.instance.currentCollectedCoins);
            Assert.Empty(MapManager.instance.currentCollectedWeapons);

            // Reaching the exit of coop_2 leads to coop_1 with the coin count back at 0, while the
            // record for coop_2 holds 6 coins.
            Walk(6f);
            Host.Run(1f);
            Assert.Equal("coop_1", FxLoaderView.currentLevelName);
            Assert.Equal(2, Party.Length);
            Assert.Equal(0, MapManager.instance.currentCollectedCoins);
            Assert.Equal(6, MapManager.instance.GetLevel("coop_2").coins);
        }

        #endregion

        #region Revive

        [Fact]
        public void ALivingPlayerHoldingDownWithItsClonerRevivesADeadOne()
        {
            StartCoOp();
            // A walk of 1.5 seconds lets the rightmost player pick up a cloner, and its HUD shows
            // a cloner icon.
            Guy reviver = Walk(1.5f), dead = Party.First(g => g != reviver);
            Assert.True(reviver.mgResurrect.isLoaded);
            Assert.NotNull(GameObject.Find("GUI/" + reviver.id + "/cloner"));

            dead.OnHit(new HitMessage());
            Host.Run(2f);
            Assert.True(dead.isDie);
            Assert.NotNull(GameObject.Find("GUI/" + dead.id + "/die"));

            // Holding down for 2.2 seconds with a loaded cloner revives the dead player within one
            // unit of the reviver and clears its die icon. Afterwards the cloner is no longer
            // active.
            Host.Hold(reviver.mgMultiContainer.control.KeyDown.Value, 2.2f);
            Host.Run(1.2f);
            Assert.False(dead.isDie);
            Assert.InRange(dead.transform.position.x - reviver.transform.position.x, -1f, 1f);
            Assert.Null(GameObject.Find("GUI/" + dead.id + "/die"));
            Assert.False(reviver.mgResurrect.isActive);
        }

        [Fact]
        public void AReviveNeedsADeadPlayerAndALivingOne()
        {
            StartCoOp();
            Guy holder = Walk(1.5f), other = Party.First(g => g != holder);
            KeyCode down = holder.mgMultiContainer.control.KeyDown.Value;
            // With no one dead, holding down does not spend the cloner.
            Host.Hold(down, 3f);
            Assert.True(holder.mgResurrect.isLoaded);

            holder.OnHit(new HitMessage());
            // A dead holder cannot use its own cloner either.
            Host.Hold(down, 4f);
            Assert.True(holder.isDie);
            Assert.True(holder.mgResurrect.isLoaded);

            // Once both players are dead, the party is spawned again as two living players, and
            // the old holder object is not among them.
            other.OnHit(new HitMessage());
            Host.Run(2f);
            Guy[] again = Party;
            Assert.Equal(2, again.Count(g => !g.isDie));
            Assert.DoesNotContain(holder, again);
        }

        #endregion
    }
}
