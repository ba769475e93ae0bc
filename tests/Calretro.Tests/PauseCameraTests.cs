/*
 * Builds a test level from ground, the objects a test passes in and a player, then checks the
 * keyboard pause, the mobile pause and the camera that follows the player. StartLevel registers
 * level_test, builds the boot scene's managers, loads the level and keeps the player in guy and
 * the MainCamera's transform in cam. The local Run steps frame by frame; while a UIPauseLevel
 * exists, it plays the pause panel's state from its animator's parameters each frame, so the panel
 * moves on without an animation controller. Press, Hold and Click step through Run too. Pause,
 * MobilePause and Camera build what the level's scene would hold.
 */
using System;
using Calretro.Game;
using Calretro.Game.Camera;
using Calretro.Game.Fx;
using Calretro.Game.Gui.MobileGUI.Level.Pause;
using Calretro.Game.Gui.SingleScene.Pause;
using Calretro.Game.Singleton;
using Calretro.Game.Unit;
using Calretro.Game.Units.Player;
using Calretro.Game.Units.Teleports;
using Calretro.Game.ZoneLimit;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Calretro.Tests
{
    /// <summary>The pause of a level and its camera, on the objects that the level's scene holds.</summary>
    public class PauseCameraTests : GameTest
    {
        /// <summary>
        /// A reset or restart destroys this player, so tests check it against null and then find
        /// the new one.
        /// </summary>
        private Guy guy;
        /// <summary>
        /// Null when no object is tagged MainCamera, as in the pause tests, which build no camera.
        /// </summary>
        private Transform cam;

        /// <summary>Loads a level holding ground, the given objects and the player at x = 0, with the boot scene's managers.</summary>
        private void StartLevel(Action objects)
        {
            // The callback runs as level_test loads: ground first, then the test's objects, then
            // the player at (0, 0.8). A teleport or trigger therefore already exists when the
            // player appears.
            Engine.RegisterScene("level_test", () =>
            {
                Scenes.Ground("Ground", new Vector2(10f, -0.5f), new Vector2(80f, 1f));
                objects();
                Scenes.Player(new Vector2(0f, 0.8f));
            });
            Engine.Build(Scenes.Boot);
            FxLoaderView.LoadScene("level_test");
            // The local Run is used so the pause panel's states play while the level settles.
            Run(0.5f);
            guy = Find<Guy>();
            GameObject main = GameObject.FindWithTag("MainCamera");
            cam = main != null ? main.transform : null;
        }

        /// <summary>Steps frames, playing the state that the pause panel's animation controller reaches from its parameters.</summary>
        private static void Run(float seconds)
        {
            // Steps about seconds / frameTime frames, counting from 0 while t < seconds. For
            // example, 0.1 s at a frameTime of 0.04 steps at t = 0, 0.04 and 0.08, which is three
            // frames.
            for (float t = 0f; t < seconds; t += Engine.frameTime)
            {
                // Looked up on each frame, because a scene load during the run can remove or
                // replace the panel.
                UIPauseLevel pause = SingleTemp<UIPauseLevel>.instance;
                if (pause != null)
                {
                    Animator anim = pause.GetComponent<Animator>();
                    // isExit wins over pause: when it is set, the panel goes to Pause_exit_end
                    // whatever pause holds. Otherwise pause true plays Pause_on and pause false
                    // plays Pause_idle.
                    anim.Play(anim.GetBool("isExit") ? "Pause_exit_end" : anim.GetBool("pause") ? "Pause_on" : "Pause_idle");
                }
                Engine.Step();
            }
        }

        private static void Press(KeyCode key)
        {
            // A tap: held for 0.1 s, then released for 0.4 s so the result shows before the test
            // checks it.
            Engine.Press(key);
            Run(0.1f);
            Engine.Release(key);
            Run(0.4f);
        }

        private static void Hold(KeyCode key, float seconds)
        {
            // Unlike Press, no run follows the release; the next run steps with the key up.
            Engine.Press(key);
            Run(seconds);
            Engine.Release(key);
        }

        #region Pause

        /// <summary>The pause as the level holds it: the units' pause manager and the pause panel (with its animator), whose
        /// stripe shows continue, exit or reset between two arrows, and asks yes or no before the exit.</summary>
        private static void Pause()
        {
            // Each component is added only after its children exist, innermost first: the yes/no
            // choice after yes, no and frame, the stripe after its arrows, its options and Choose,
            // and the panel last.
            new GameObject("UnitPauseManager").AddComponent<UnitPauseManager>();
            var panel = new GameObject("UI_Pause");
            panel.AddComponent<Animator>();
            var stripe = Scenes.Child(panel.transform, "stripe");
            Scenes.Child(stripe.transform, "L").AddComponent<Image>();
            Scenes.Child(stripe.transform, "R").AddComponent<Image>();
            Scenes.Child(stripe.transform, "continue");
            Scenes.Child(stripe.transform, "exit");
            Scenes.Child(stripe.transform, "reset");
            var choose = Scenes.Child(stripe.transform, "Choose");
            Scenes.Child(choose.transform, "yes");
            Scenes.Child(choose.transform, "no");
            Scenes.Child(choose.transform, "frame");
            choose.AddComponent<UIPauseChoose>();
            stripe.AddComponent<UIPauseStripe>();
            panel.AddComponent<UIPauseLevel>();
        }

        /// <summary>The pause of the mobile HUD: its pause button and the panel's continue, restart and menu buttons.</summary>
        private static void MobilePause()
        {
            // There is no stripe here: the four buttons call PauseUI's handlers, and Escape is
            // expected to leave the player unpaused.
            new GameObject("UnitPauseManager").AddComponent<UnitPauseManager>();
            var panel = new GameObject("UI_Pause");
            panel.AddComponent<Animator>();
            var pause = panel.AddComponent<PauseUI>();
            Scenes.AddButton(panel.transform, "Pause", pause.OnButtonPause);
            Scenes.AddButton(panel.transform, "Continue", pause.OnButtonContinue);
            Scenes.AddButton(panel.transform, "Restart", pause.OnButtonRestart);
            Scenes.AddButton(panel.transform, "Menu", pause.OnButtonMenu);
        }

        private static void Click(string button)
        {
            // The path is under UI_Pause, e.g. "UI_Pause/Restart"; the half-second run lets a
            // pause, continue or scene load take effect.
            ExecuteEvents.Execute(GameObject.Find("UI_Pause/" + button), new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            Run(0.5f);
        }

        /// <summary>The stripe's parts that show.</summary>
        private static string Shown()
        {
            // Parts are listed space-separated in a fixed order, so a shown exit with the choice
            // on no reads "exit Choose/no". activeSelf ignores the parents, so the Choose parts
            // count whether or not Choose itself is active.
            string shown = "";
            Transform stripe = GameObject.Find("UI_Pause/stripe").transform;
            foreach (string part in new[] { "continue", "exit", "reset", "Choose/yes", "Choose/no" })
                if (stripe.Find(part).gameObject.activeSelf)
                    shown += (shown == "" ? "" : " ") + part;
            return shown;
        }

        [Fact]
        public void EscapePausesThePlayerAndContinueLetsHimGoOn()
        {
            StartLevel(Pause);
            // A short jump comes first, so Escape pauses the player in the air: it stays above y =
            // 1.5 and doesn't move while left is held. After Return continues, half a second of
            // left must take the player past x = -2.
            Engine.Press(KeyCode.Z);
            Run(0.15f);
            Engine.Release(KeyCode.Z);

            Press(KeyCode.Escape);
            Assert.True(guy.pause);
            Assert.True(guy.transform.position.y > 1.5f);
            Assert.True(SingleTemp<UIPauseLevel>.instance.isPauseOn);
            Assert.Equal("continue", Shown());
            Vector3 at = guy.transform.position;
            Hold(KeyCode.LeftArrow, 1f);
            Assert.Equal(at, guy.transform.position);

            Press(KeyCode.Return);
            Assert.False(guy.pause);
            Assert.True(SingleTemp<UIPauseLevel>.instance.isIdle);
            Hold(KeyCode.LeftArrow, 0.5f);
            Assert.True(guy.transform.position.x < -2f);
        }

        [Fact]
        public void ExitAsksYesOrNoAndYesLoadsTheMenu()
        {
            StartLevel(Pause);
            // The joypad Start button opens the pause like Escape does, and right moves the stripe
            // from continue to exit.
            Engine.PressButton("Start");
            Run(0.1f);
            Engine.ReleaseButton("Start");
            Run(0.4f);
            Press(KeyCode.RightArrow);
            Assert.Equal("exit", Shown());

            // Return on exit opens the choice on no, and Return on no closes it, with the level
            // still paused in level_test. When the choice is opened again, left picks yes and
            // Return loads menu_main.
            Press(KeyCode.Return);
            Assert.Equal("exit Choose/no", Shown());
            Press(KeyCode.Return);
            Assert.Equal("exit", Shown());
            Assert.True(guy.pause);
            Assert.Equal("level_test", Application.loadedLevelName);

            Press(KeyCode.Return);
            Press(KeyCode.LeftArrow);
            Assert.Equal("exit Choose/yes", Shown());
            Press(KeyCode.Return);
            Assert.Equal("menu_main", Application.loadedLevelName);
        }

        [Fact]
        public void ResetLoadsTheLevelAgain()
        {
            StartLevel(Pause);
            // The player walks right first, so the reset must bring it back to x = 0. Two rights
            // move the stripe from continue through exit to reset.
            Hold(KeyCode.RightArrow, 0.5f);
            Press(KeyCode.Escape);
            Press(KeyCode.RightArrow);
            Press(KeyCode.RightArrow);
            Assert.Equal("reset", Shown());

            Press(KeyCode.Return);
            Guy again = Find<Guy>();
            Assert.True(guy == null);
            Assert.Equal("level_test", Application.loadedLevelName);
            Assert.Equal(0f, again.transform.position.x, 2);
            Assert.False(again.pause);
        }

        [Fact]
        public void TheMobileButtonsPauseContinueRestartAndQuit()
        {
            StartLevel(MobilePause);
            Press(KeyCode.Escape);
            // With the mobile pause, Escape leaves the player unpaused; only the Pause button
            // pauses.
            Assert.False(guy.pause);

            Click("Pause");
            Assert.True(guy.pause);
            Click("Continue");
            Assert.False(guy.pause);

            Click("Pause");
            Click("Restart");
            Assert.True(guy == null);
            Assert.Equal("level_test", Application.loadedLevelName);
            // Restart replaced the player, so it is found again before checking that it isn't
            // paused.
            guy = Find<Guy>();
            Assert.False(guy.pause);

            Click("Pause");
            Click("Menu");
            Assert.Equal("menu_main", Application.loadedLevelName);
        }

        #endregion

        #region Camera

        /// <summary>The level's camera as its scene holds it: the main camera with the "Cam In" child that shakes, the zones of
        /// the screen that keep the players in and lift the camera, and the level's zone limitation with one limit unit, whose
        /// points (clockwise from the top left) bound where the camera's centre may go: above the player's head, even when he jumps.</summary>
        private static LimitUnit Camera()
        {
            // The corner points (0, 9), (20, 9), (20, 6) and (0, 6) bound the camera's centre to x
            // 0..20 and y 6..9, the ranges TheCameraNeverLeavesItsZone asserts. (i + 1).ToString()
            // names the points "1" to "4".
            var zone = new GameObject("ZoneLimit");
            var unit = Scenes.Child(zone.transform, "limit_1");
            Vector2[] points = { new Vector2(0f, 9f), new Vector2(20f, 9f), new Vector2(20f, 6f), new Vector2(0f, 6f) };
            for (int i = 0; i < points.Length; i++)
                Scenes.Child(unit.transform, (i + 1).ToString()).transform.position = points[i];
            var limit = unit.AddComponent<LimitUnit>();

            var main = new GameObject("Main Camera");
            main.tag = "MainCamera";
            main.transform.position = new Vector3(0f, 0f, -10f);
            var inner = Scenes.Child(main.transform, "Cam In");
            inner.tag = "Cam In";
            inner.AddComponent<Shaking>();
            var look = main.AddComponent<CameraLookPlayer>();
            look.zone = zone.AddComponent<ZoneLimitation>();
            // The side zones are 1 wide and 12 high at x = -8.5 and x = 8.5, locked left and
            // right; the tighten-up zone is 16 by 1.5 at y = 4.
            look.keepZoneFirst = new CameraLookPlayer.KeepCameraZone { center = new Vector2(-8.5f, 0f), size = new Vector2(1f, 12f), dirLock = UnitBase.SideDirect.left };
            look.keepZoneSecond = new CameraLookPlayer.KeepCameraZone { center = new Vector2(8.5f, 0f), size = new Vector2(1f, 12f), dirLock = UnitBase.SideDirect.right };
            look.tightenUpZone = new CameraLookPlayer.TightenUpZone { center = new Vector2(0f, 4f), size = new Vector2(16f, 1.5f) };
            return limit;
        }

        [Fact]
        public void TheCameraFollowsThePlayerAndTheBackgroundMovesByItsFactors()
        {
            BgMove bg = null;
            StartLevel(() =>
            {
                Camera();
                bg = new GameObject("bg_mountains").AddComponent<BgMove>();
                bg.oxSpeed = 0.8f;
                // The background moves 0.8 of the camera's x move and 0.5 of its y move, so a
                // camera move of (10, 2) moves it by (8, 1).
                bg.oySpeed = 0.5f;
            });
            Vector3 camStart = cam.position, bgStart = bg.transform.position;

            Hold(KeyCode.RightArrow, 1.5f);
            Run(1f);
            // Past x = 8 the camera's x matches the player's, and its y rests at 6.5, inside 6..9,
            // while the player walks on the ground.
            Assert.True(guy.transform.position.x > 8f);
            Assert.Equal(guy.transform.position.x, cam.position.x, 1);
            Assert.Equal(6.5f, cam.position.y, 2);
            Vector3 moved = cam.position - camStart;
            Assert.Equal(moved.x * 0.8f, bg.transform.position.x - bgStart.x, 3);
            Assert.Equal(moved.y * 0.5f, bg.transform.position.y - bgStart.y, 3);
        }

        [Fact]
        public void ATeleportTakesThePlayerAndTheCameraToItsOtherPoint()
        {
            StartLevel(() =>
            {
                Camera();
                var teleport = new GameObject("Teleport").AddComponent<TeleBetweenPoints>();
                teleport.trigger = new TeleBetweenPoints.Trigger { size = new Vector2(1f, 2f), position = new Vector2(0f, 0.8f) };
                teleport.guyTeleportPosition = new Vector2(15f, 0.8f);
                teleport.cameraTeleportPosition = new Vector2(15f, 6f);
                teleport.activeTeleportKeyUp = true;
                teleport.fade = teleport.gameObject.AddComponent<Animator>();
            });

            Engine.Press(KeyCode.UpArrow);
            // Up stays held through 30 frames, each preceded by Host.PlayControllers rather than
            // the local Run; the player and the camera must both end at x = 15.
            for (int frame = 0; frame < 30; frame++)
            {
                Host.PlayControllers();
                Engine.Step();
            }

            Assert.Equal(15f, guy.transform.position.x, 1);
            Assert.Equal(15f, cam.position.x, 1);
        }

        [Fact]
        public void TheCameraNeverLeavesItsZone()
        {
            StartLevel(() => Camera());
            // MaxValue and MinValue let the first camera x set both bounds.
            float left = float.MaxValue, right = float.MinValue;
            foreach (KeyCode key in new[] { KeyCode.RightArrow, KeyCode.LeftArrow })
            {
                Engine.Press(key);
                for (int frame = 0; frame < 480; frame++)
                {
                    // Jump is pressed every 60 frames and released 20 frames later, so the player
                    // jumps as it walks. Over 480 frames each way, the camera must still come
                    // within 1 of both x bounds.
                    if (frame % 60 == 0)
                        Engine.Press(KeyCode.Z);
                    if (frame % 60 == 20)
                        Engine.Release(KeyCode.Z);
                    Run(Engine.frameTime);
                    Assert.InRange(cam.position.x, 0f, 20f);
                    Assert.InRange(cam.position.y, 6f, 9f);
                    left = Mathf.Min(left, cam.position.x);
                    right = Mathf.Max(right, cam.position.x);
                }
                Engine.Release(key);
            }
            // The walk left carries the player past x = -5, out of the camera's x range, while the
            // camera stays at x 0 or more.
            Assert.True(guy.transform.position.x < -5f);
            Assert.True(left < 1f && right > 19f);
        }

        [Fact]
        public void TheCameraStopsAcrossWhileThePlayerIsInAStopMovingZone()
        {
            StartLevel(() =>
            {
                Camera();
                var zone = new GameObject("stop_ox");
                zone.transform.position = new Vector2(10f, 1f);
                var box = zone.AddComponent<BoxCollider2D>();
                box.size = new Vector2(4f, 2f);
                box.isTrigger = true;
                zone.AddComponent<StopMovingZone>().stopOx = true;
            });
            // 1.65 s of right puts the player in the 4 × 2 stop zone at (10, 1), which covers x 8
            // to 12. There the camera's x holds and trails the player by more than 1; walking on
            // out of the zone lets the camera catch up.
            Hold(KeyCode.RightArrow, 1.65f);
            float stopped = cam.position.x;
            Run(1f);
            Assert.InRange(guy.transform.position.x, 9f, 11f);
            Assert.Equal(stopped, cam.position.x, 3);
            Assert.True(stopped < guy.transform.position.x - 1f);

            Hold(KeyCode.RightArrow, 0.5f);
            Run(1f);
            Assert.Equal(guy.transform.position.x, cam.position.x, 1);
        }

        [Fact]
        public void ADisplacementZoneMovesTheCameraAwayFromThePlayer()
        {
            // A displacementCamera of (3, 0) puts the camera 3 to the right of the player, so a
            // player at x 0 gives a camera x of 3.
            StartLevel(() => Camera().displacementCamera = new Vector2(3f, 0f));
            Run(1f);
            Assert.Equal(guy.transform.position.x + 3f, cam.position.x, 1);
        }

        [Fact]
        public void ATriggerTakesTheCameraToItsPointWhileThePlayerIsIn()
        {
            StartLevel(() =>
            {
                Camera();
                var trigger = new GameObject("camera_trigger").AddComponent<TriggerMoveCamera>();
                trigger.transform.position = new Vector2(10f, 1f);
                trigger.collideSize = new Vector2(2f, 2f);
                trigger.layers = new[] { LayersManager.LAYER_NAME_PLAYER };
                // The camera's target is the trigger's position plus cameraMovePosition: (10, 1) +
                // (4, 6) = (14, 7). While the player is in the 2 × 2 box, CameraLookPlayer is off
                // and the camera moves at speed 3; leaving the box turns the follow back on.
                trigger.cameraMovePosition = new Vector2(4f, 6f);
                trigger.moveSpeed = 3f;
            });
            Hold(KeyCode.RightArrow, 1.6f);
            Run(3f);
            Assert.InRange(guy.transform.position.x, 9f, 11f);
            Assert.False(cam.GetComponent<CameraLookPlayer>().enabled);
            Assert.Equal(14f, cam.position.x, 1);
            Assert.Equal(7f, cam.position.y, 1);

            Hold(KeyCode.LeftArrow, 0.5f);
            Assert.True(cam.GetComponent<CameraLookPlayer>().enabled);
        }

        [Fact]
        public void AnExplosionFromThePoolShakesTheCamera()
        {
            GameObject explosion = null;
            StartLevel(() =>
            {
                Camera();
                explosion = Engine.Prefab(new GameObject("fx_explosion"));
                var shake = explosion.AddComponent<ActivShake>();
                shake.time = 0.5f;
                shake.amplitude = 0.4f;
                // The pool holds one instance of the explosion prefab. Pulled at the player, its
                // ActivShake must move Cam In by between 0.05 and the amplitude 0.4 within 30
                // frames, and must have put it back at zero after the 0.5 s shake.
                new GameObject("PoolManager").AddComponent<PoolManager>().items = new[] { new PoolManager.PoolItem { prefab = explosion, count = 1 } };
            });
            Transform inner = cam.Find("Cam In");
            Assert.Equal(Vector3.zero, inner.localPosition);

            PoolManager.Instance.Pull(explosion, guy.transform.position, Quaternion.identity);
            float most = 0f;
            for (int frame = 0; frame < 30; frame++)
            {
                Run(Engine.frameTime);
                most = Mathf.Max(most, inner.localPosition.magnitude);
            }
            Assert.InRange(most, 0.05f, 0.4f);
            Run(0.5f);
            Assert.Equal(Vector3.zero, inner.localPosition);
        }

        #endregion
    }
}
