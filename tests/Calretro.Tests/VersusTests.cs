/*
 * Drives the versus menus and matches through Host key presses and clicks, then checks the scenes,
 * the interface objects and the saved data. The helpers build on each other: StartLobby loads the
 * lobby over the boot managers, ChoosePlayers joins and confirms two keyboards, and StartMatch
 * runs the countdown, picks versus_1 and returns the spawned Guys. The tests cover the lobby's
 * character slots and countdown, mode options stored through Modesdoc, spawning and respawning,
 * the kill count, and winners saved through Points.
 */
using System.Collections.Generic;
using System.Linq;
using Calretro.Game.ContainerMulti;
using Calretro.Game.Fx;
using Calretro.Game.Gui.Multiplayer;
using Calretro.Game.Gui.Multiplayer.ModeOptions;
using Calretro.Game.Gui.Multiplayer.ModeOptions.XML;
using Calretro.Game.Gui.Multiplayer.PointsCount;
using Calretro.Game.Gui.MultiScene;
using Calretro.Game.Hit;
using Calretro.Game.Inputs;
using Calretro.Game.Units.Player;
using UnityEngine;
using Xunit;
using Points = Calretro.Game.Gui.Multiplayer.PointsCount.XML.Points;

namespace Calretro.Tests
{
    public class VersusTests : GameTest
    {
        /// <summary>Opens the versus lobby with the persistent managers of the boot scene.</summary>
        private static void StartLobby()
        {
            Engine.Build(Scenes.Boot);
            FxLoaderView.LoadScene("menu_multiplayer");
            Engine.Step(3);
        }

        /// <summary>The first keyboard joins, picks the second character and confirms; the second keyboard joins and confirms the first one.</summary>
        private static void ChoosePlayers()
        {
            StartLobby();
            // Z joins and confirms for the first keyboard, and RightArrow moves its pick to
            // character "1". G twice joins the second keyboard and confirms its "0", as the lobby
            // test checks.
            Host.Press(KeyCode.Z);
            Host.Press(KeyCode.RightArrow);
            Host.Press(KeyCode.Z);
            Host.Press(KeyCode.G);
            Host.Press(KeyCode.G);
        }

        /// <summary>After the lobby, clicks the stage, presses its go and waits until the chosen players have come in.</summary>
        private static Guy[] StartMatch()
        {
            ChoosePlayers();
            // Allows 4 s for the countdown to load the stage menu, then picks the stage and
            // presses Z; 2.5 s later the players are in.
            Host.Run(4f);
            Host.Click("versus_1");
            Host.Press(KeyCode.Z);
            Host.Run(2.5f);
            // Sorted by id, which the spawn test expects to put "Guy 1(Clone)" first; index 0 is
            // the player the first keyboard's arrows move.
            return Object.FindObjectsOfType<Guy>().OrderBy(g => g.id).ToArray();
        }

        private static string ShownCharacter(string slot)
        {
            // Exactly one of the four character markers under choose must be active.
            // GameObject.Find returns only active objects, and Single fails on none or several.
            return new[] { "0", "1", "2", "3" }.Single(c => GameObject.Find("Versus/Players/" + slot + "/choose/" + c) != null);
        }

        private static Transform[] Explosions()
        {
            // Spawn effects are matched by name; one is expected wherever a player appeared.
            return Object.FindObjectsOfType<Transform>().Where(t => t.name == "spawn_explo").ToArray();
        }

        #region Choose players

        [Fact]
        public void PlayersJoinPickAndConfirmThenTheCountdownLoadsTheStageMenu()
        {
            ChoosePlayers();
            Assert.NotNull(GameObject.Find("Versus/Players/P1/selected/1"));
            Assert.NotNull(GameObject.Find("Versus/Players/P2/selected/0"));
            // P3 never joined, so it shows no arrow, and two confirmed players have started the
            // countdown.
            Assert.Null(GameObject.Find("Versus/Players/P3/arrowL"));
            Assert.True(Find<Countdown>().isActive);

            Host.Run(4f);
            Assert.Equal("menu_multiplayer_stage", Application.loadedLevelName);
            Assert.NotNull(ContainerMultiPlayer.instance);
        }

        [Fact]
        public void ASlotNeverOffersACharacterThatAnotherPlayerHolds()
        {
            StartLobby();
            // The first keyboard joins and confirms "0", then G joins the second.
            Host.Press(KeyCode.Z);
            Host.Press(KeyCode.Z);
            Host.Press(KeyCode.G);
            var seen = new List<string> { ShownCharacter("P2") };
            // Five looks at P2's choice across four D presses: none shows the held "0", and
            // together they cover "1", "2" and "3".
            for (int i = 0; i < 4; i++)
            {
                Host.Press(KeyCode.D);
                seen.Add(ShownCharacter("P2"));
            }
            Assert.DoesNotContain("0", seen);
            Assert.Equal(new[] { "1", "2", "3" }, seen.Distinct().OrderBy(c => c));
        }

        [Fact]
        public void TheCountdownRunsOnlyWhileTwoOrMoreJoinedPlayersHaveAllConfirmed()
        {
            StartLobby();
            Host.Press(KeyCode.Z);
            Host.Press(KeyCode.Z);
            // One player joined and confirmed is not enough, and a second who only joined still
            // leaves the countdown stopped after 4 s.
            Assert.False(Find<Countdown>().isActive);
            Host.Press(KeyCode.G);
            Host.Run(4f);
            Assert.False(Find<Countdown>().isActive);

            Host.Press(KeyCode.G);
            Assert.True(Find<Countdown>().isActive);
            // F withdraws the confirmation: the countdown stops, and 4 s later the lobby is still
            // loaded.
            Host.Press(KeyCode.F);
            Host.Run(4f);
            Assert.False(Find<Countdown>().isActive);
            Assert.Equal("menu_multiplayer", Application.loadedLevelName);

            // Confirm, withdraw, then confirm with G held for 0.1 s. After 2.8 s the countdown
            // runs with no container yet, and 0.5 s later exactly one container exists.
            Host.Press(KeyCode.G);
            Host.Press(KeyCode.F);
            Engine.Press(KeyCode.G);
            Host.Run(0.1f);
            Engine.Release(KeyCode.G);
            Host.Run(2.7f);
            Assert.True(Find<Countdown>().isActive);
            Assert.Null(Find<ContainerMultiPlayer>());
            Host.Run(0.5f);
            Assert.Single(Object.FindObjectsOfType<ContainerMultiPlayer>());
        }

        #endregion

        #region Match options

        [Fact]
        public void StageOptionsAreSavedAndTheMatchStartsOnTheStageWithThem()
        {
            ChoosePlayers();
            Host.Run(4f);
            Host.Click("versus_1");
            Host.Press(KeyCode.UpArrow);
            Host.Press(KeyCode.Z);
            Host.Press(KeyCode.UpArrow);
            Host.Press(KeyCode.Z);
            // Two Up and Z pairs on the death stage give best-of 5, no grenade and a knife, and
            // leave race at 3, all read back through Modesdoc.Load.
            Mode death = Modesdoc.Load().GetMode(MatchTypes.death);
            Assert.Equal(5, death.bestOff);
            Assert.False(death.grenade);
            Assert.True(death.knife);
            Assert.Equal(3, Modesdoc.Load().GetMode(MatchTypes.race).bestOff);

            Host.Press(KeyCode.DownArrow);
            Host.Press(KeyCode.DownArrow);
            Host.Press(KeyCode.Z);
            Host.Run(3f);
            Assert.Equal("versus_1", Application.loadedLevelName);
            // The match runs with killToWin 5, and both Guys have their grenades off and their
            // knives on.
            Assert.Equal(5, UnlockKnifeAndGrenade.instance.killToWin);
            Guy[] guys = Object.FindObjectsOfType<Guy>();
            Assert.Equal(2, guys.Length);
            Assert.All(guys, g => Assert.False(g.mgGrenade.isActive));
            Assert.All(guys, g => Assert.True(g.GetComponentInChildren<Knife>().isActive));
        }

        [Fact]
        public void OptionsSurviveANewStartOfTheStageMenu()
        {
            Engine.Build(Scenes.Boot);
            FxLoaderView.LoadScene("menu_multiplayer_stage");
            // The container and a race stage button are made here by hand instead of coming from
            // the lobby.
            new GameObject("container").AddComponent<ContainerMultiPlayer>();
            Engine.Step(2);
            var stage = new GameObject("race_1").AddComponent<UIModeStage>();
            stage.levelName = "versus_1";
            stage.type = MatchTypes.race;
            stage.OnButtonStage();
            Host.Run(0.5f);
            Host.Press(KeyCode.UpArrow);
            Host.Press(KeyCode.Z);

            FxLoaderView.LoadScene("menu_multiplayer_stage");
            Engine.Step(2);
            // After a fresh load, race shows 5 while death keeps 3, so the change was saved for
            // race only.
            Assert.Equal("5", UIModeOptions.instance.transform.Find("race/3").GetComponent<UIModeUnit>().modeValue);
            Assert.Equal("3", UIModeOptions.instance.transform.Find("death/3").GetComponent<UIModeUnit>().modeValue);
        }

        #endregion

        #region Spawn, kills and the winner

        [Fact]
        public void ChosenPlayersComeInAtRespawnPointsWithTheirControlsAndAKilledOneComesBackElsewhere()
        {
            Guy[] guys = StartMatch();
            Assert.Equal(new[] { "Guy 1(Clone)", "Guy 0(Clone)" }, guys.Select(g => g.name));
            float[] points = GameObject.Find("Respawn").transform.Cast<Transform>().Select(t => t.position.x).ToArray();
            float[] spawns = guys.Select(g => g.transform.position.x).ToArray();
            // Each Guy stands on a different Respawn child, with a spawn effect at each spot.
            Assert.All(spawns, x => Assert.Contains(x, points));
            Assert.NotEqual(spawns[0], spawns[1]);
            Assert.Equal(spawns.OrderBy(x => x), Explosions().Select(t => t.position.x).OrderBy(x => x));

            // RightArrow moves guys[0] only.
            Host.Hold(KeyCode.RightArrow, 0.3f);
            Assert.True(guys[0].transform.position.x > spawns[0]);
            Assert.Equal(spawns[1], guys[1].transform.position.x);

            // An empty HitMessage kills guys[1]. Just after dieTime he is alive at another respawn
            // point, with a spawn effect there.
            guys[1].OnHit(new HitMessage());
            Host.Run(guys[1].dieTime + 0.1f);
            float back = guys[1].transform.position.x;
            Assert.False(guys[1].isDie);
            Assert.Contains(back, points);
            Assert.DoesNotContain(back, spawns);
            Assert.Contains(back, Explosions().Select(t => t.position.x));
        }

        [Fact]
        public void EachKillCountsForTheKillerAndTheBestOfCountEndsTheMatchWithTheWinner()
        {
            Guy[] guys = StartMatch();
            Guy victim = guys[0], killer = guys[1];
            Assert.NotNull(GameObject.Find("GUI_MP/UIMP_P2"));
            Assert.Null(GameObject.Find("GUI_MP/UIMP_P3"));
            for (int kill = 1; kill <= 3; kill++)
            {
                Assert.Null(GameObject.Find("GUI_MP/UIMP_DM_End"));
                // The victim is put one Direction step in front of the killer, and F makes the
                // killer strike.
                victim.transform.position = killer.transform.position + killer.Direction;
                Host.Press(KeyCode.F);
                Assert.True(victim.isDie);
                // Each kill counts for index 1, the killer, and the P2 panel shows that number.
                Assert.Equal(kill, GUIMPManager.instance[1].killsCounter);
                Assert.NotNull(GameObject.Find("GUI_MP/UIMP_P2/kills/" + kill));
                // Waiting dieTime plus blinkTime brings the victim back before the next kill.
                Host.Run(victim.dieTime + victim.blinkTime);
            }
            Assert.Equal(0, GUIMPManager.instance[0].killsCounter);
            // After three kills the end screen names player 1, the win is saved for versus_1, and
            // control is locked.
            Assert.NotNull(GameObject.Find("GUI_MP/UIMP_DM_End/1"));
            Assert.Null(GameObject.Find("GUI_MP/UIMP_DM_End/0"));
            Assert.Equal(1, Points.Load().GetLevel("versus_1").GetPlayer(1).winners);
            Assert.True(MultiPlayerControl.isLock);

            float x = killer.transform.position.x;
            // Holding A for 0.3 s no longer moves the killer.
            Host.Hold(KeyCode.A, 0.3f);
            Assert.Equal(x, killer.transform.position.x);
        }

        [Fact]
        public void OnATieTheFirstPlayerWinsAndTheWinAddsToTheSavedOnes()
        {
            var saved = new Points();
            // Player 0 has two saved wins on versus_1 before the match.
            saved.GetLevel("versus_1").AddPlayerWinners(0, 2);
            Points.Save(saved);
            StartMatch();
            GUIMPManager mp = GUIMPManager.instance;
            mp[0].killsCounter = mp[1].killsCounter = 2;
            // At 2 kills each the first player wins. A second OnShowWinner with player 1 ahead
            // changes neither the end screen nor the saved counts, and player 0's total goes from
            // 2 to 3.
            mp.OnShowWinner();
            mp[1].killsCounter = 3;
            mp.OnShowWinner();
            Assert.NotNull(GameObject.Find("GUI_MP/UIMP_DM_End/0"));
            Assert.Null(GameObject.Find("GUI_MP/UIMP_DM_End/1"));
            Assert.Equal(3, Points.Load().GetLevel("versus_1").GetPlayer(0).winners);
            Assert.Equal(0, Points.Load().GetLevel("versus_1").GetPlayer(1).winners);
        }

        #endregion

        #region Wins per level

        [Fact]
        public void TheStageMenuShowsEachPlayersWinsOnTheChosenStage()
        {
            var saved = new Points();
            saved.GetLevel("versus_1").AddPlayerWinners(0, 1);
            saved.GetLevel("versus_1").AddPlayerWinners(1, 2);
            // Player 2's wins belong to versus_2 and must not show for versus_1.
            saved.GetLevel("versus_2").AddPlayerWinners(2, 3);
            Points.Save(saved);
            Engine.Build(Scenes.Boot);
            new GameObject("container").AddComponent<ContainerMultiPlayer>();
            FxLoaderView.LoadScene("menu_multiplayer_stage");
            Engine.Step(2);

            Host.Click("versus_1");
            Host.Run(1.5f);
            // The texts read 1, 2, 0 and 0 for players 0 to 3. The column heights come to 50 per
            // win here, so 1 gives 50, 2 gives 100 and the rest 0.
            Assert.Equal(new[] { "1", "2", "0", "0" }, Enumerable.Range(0, 4).Select(i => Host.Text("PointsOnLevel/Points/" + i)));
            float[] heights = Object.FindObjectsOfType<ColumnView>().OrderBy(c => c.playerId).Select(c => c.transform.localPosition.y).ToArray();
            Assert.Equal(new[] { 50f, 100f, 0f, 0f }, heights.Select(h => Mathf.Round(h)));
        }

        #endregion
    }
}
