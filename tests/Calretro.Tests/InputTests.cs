/*
 * Drives the main menu and the controls panel with keys, joypad axes and buttons, checking the
 * event system's selection, the open menus and the input singleton. Binding tests click Options
 * first so the panel exists before Input looks under it. A binding is then checked in the panel's
 * text, in the PlayerPrefs string under InputControl.DATA_MAP and in the singleton, even after the
 * singleton is rebuilt.
 */
using System.Linq;
using Calretro.Game.Gui;
using Calretro.Game.Inputs;
using Calretro.Game.Singleton;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Calretro.Tests
{
    public class InputTests : GameTest
    {
        private static string Selected()
        {
            // With nothing selected, reading the name throws, which fails the test.
            return EventSystem.current.currentSelectedGameObject.name;
        }

        private static string OpenMenus()
        {
            return string.Join(",", Object.FindObjectsOfType<Menu>().Where(m => m.IsOpen).Select(m => m.name));
        }

        private static Transform Input(string path)
        {
            // Paths are relative to the UIManagerInput's "Panel" child, e.g.
            // "P2_Input/Input_JUMP/Text".
            return Find<UIManagerInput>().transform.Find("Panel/" + path);
        }

        /// <summary>Chooses an input of the options' controls panel, and presses the key to bind to it.</summary>
        private static void Rebind(string path, KeyCode key)
        {
            // Return goes to the selected input, so the input must be selected first; the key
            // pressed after Return is the one the test expects bound.
            EventSystem.current.SetSelectedGameObject(Input(path).gameObject);
            Host.Press(KeyCode.Return);
            Host.Press(key);
            Host.Run(1.5f);
        }

        [Fact]
        public void KeysMoveTheSelectionSubmitAndCancel()
        {
            StartGame();

            // Down is held for a second and then released, and must move the selection from
            // Campaign to Options.
            Engine.Press(KeyCode.DownArrow);
            Host.Run(1f);
            Engine.Release(KeyCode.DownArrow);
            Host.Run(0.2f);
            Assert.Equal("Options", Selected());

            Host.Press(KeyCode.Return);
            Assert.Equal("Options", OpenMenus());
            Host.Press(KeyCode.Escape);
            Assert.Equal("Central", OpenMenus());
            Assert.Equal("Options", Selected());
        }

        [Fact]
        public void TheJoypadMovesTheSelectionAndSubmits()
        {
            StartGame();

            // Vertical at -1 and then 0 moves the selection down like the arrow key does; button A
            // then submits it.
            Engine.SetAxis("Vertical", -1f);
            Host.Run(0.2f);
            Engine.SetAxis("Vertical", 0f);
            Host.Run(0.2f);
            Engine.PressButton("A");
            Host.Run(0.2f);

            Assert.Equal("Options", OpenMenus());
        }

        [Fact]
        public void TheDefaultBindingsLoadAndShowWhenNoneIsSaved()
        {
            StartGame();
            Host.Click("Options");

            InputControl controls = SingleDontDestroy<InputControl>.instance;
            // P2_Input shows keyboard 0 (jump Z) and P3_Input shows keyboard 1 (up W), the pairing
            // the swap test reads through Keyboard(0) and Keyboard(1).
            Assert.Equal(4, controls.keyboardsCount);
            Assert.Equal("A", controls.joypad.JoyJump);
            Assert.Equal(KeyCode.Z, controls.keyboardFirst.KeyJump);
            Assert.Equal("Z", Input("P2_Input/Input_JUMP/Text").GetComponent<Text>().text);
            Assert.Equal("W", Input("P3_Input/Input_UP/Text").GetComponent<Text>().text);
        }

        [Fact]
        public void AReboundKeyIsSavedAndUsed()
        {
            StartGame();
            Host.Click("Options");

            Rebind("P2_Input/Input_JUMP", KeyCode.Q);

            Assert.Equal("Q", Input("P2_Input/Input_JUMP/Text").GetComponent<Text>().text);
            Assert.Contains("<key type=\"jump\" keyValue=\"Q\" />", PlayerPrefs.GetString(InputControl.DATA_MAP));
            Host.Press(KeyCode.Escape);
            Assert.Equal("Campaign", Selected());
            // The new jump key Q submits the selected Campaign, which opens StateSelected.
            Host.Press(KeyCode.Q);
            Assert.Equal("StateSelected", OpenMenus());
        }

        [Fact]
        public void AKeyBoundTwiceSwapsWithItsOtherInput()
        {
            StartGame();
            Host.Click("Options");

            Rebind("P2_Input/Input_JUMP", KeyCode.W);

            InputControl controls = SingleDontDestroy<InputControl>.instance;
            // W was keyboard 1's up key, so it moves to keyboard 0's jump and keyboard 1's up
            // takes the old jump key Z, rather than W being bound twice.
            Assert.Equal(KeyCode.W, controls.Keyboard(0).KeyJump);
            Assert.Equal(KeyCode.Z, controls.Keyboard(1).KeyUp);
        }

        [Fact]
        public void ASavedBindingSurvivesANewInputControl()
        {
            StartGame();
            Host.Click("Options");
            Rebind("P2_Input/Input_JUMP", KeyCode.Q);

            // The step between lets the old singleton go before the new one is added, and the new
            // one must read Q back from PlayerPrefs.
            SingleDontDestroy<InputControl>.instance.DestroySingleton();
            Engine.Step();
            new GameObject("InputControl").AddComponent<InputControl>();

            Assert.Equal(KeyCode.Q, SingleDontDestroy<InputControl>.instance.keyboardFirst.KeyJump);
        }
    }
}
