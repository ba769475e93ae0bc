/*
 * Checks the options UI and audio against Preferency: volume sliders, sound effects, scene music
 * with fades, the fullscreen button and the resolution row. Helpers build the UI in code inside
 * Engine.Build and wire sliders and buttons to the components by listeners. Clicks are sent
 * through ExecuteEvents. Volumes are written to PlayerPrefs as XML, so a value set before a
 * Preferency is destroyed is read back by the next one. The resolution tests set a starting screen
 * size, step the row with arrow keys held for set times, and apply with a button.
 */
using System;
using Calretro.Game.Fx;
using Calretro.Game.Gui;
using Calretro.Game.Gui.Options;
using Calretro.Game.Gui.Units;
using Calretro.Game.Inputs;
using Calretro.Game.Inputs.MusicSound;
using Calretro.Game.Music;
using Calretro.Game.Sound;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Calretro.Tests
{
    public class SettingsTests : GameTest
    {
        /// <summary>
        /// PlayerPrefs key of the saved volumes; unlike the save tests, it carries no
        /// streaming-assets prefix.
        /// </summary>
        private const string VolumesKey = "/Data/musicsound.xml";

        private static Slider AddSlider(string name, Action onChange)
        {
            var slider = new GameObject(name).AddComponent<Slider>();
            // The slider's new value is dropped here, so the called component has to read it from
            // the slider itself.
            slider.onValueChanged.AddListener(value => onChange());
            return slider;
        }

        private static Button AddButton(string name, Action onClick)
        {
            var button = new GameObject(name).AddComponent<Button>();
            button.onClick.AddListener(onClick);
            return button;
        }

        private static void Click(Button button)
        {
            // Sends a pointer click straight to the button, which fires onClick without a raycast
            // or real input.
            ExecuteEvents.Execute(button.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        }

        private static void StartPreferency()
        {
            Engine.Build(() => new GameObject("Preferency").AddComponent<Preferency>());
            Engine.Step();
        }

        private static UIUnitLabelRes BuildResolutionRow(out UIUnitSetRes setter, out Button apply)
        {
            UIUnitLabelRes label = null;
            UIUnitSetRes set = null;
            Button button = null;
            Engine.Build(() =>
            {
                // The row is built together with an InputControl for the arrow-key taps the tests
                // make.
                new GameObject("InputControl").AddComponent<InputControl>();
                var row = new GameObject("Resolution");
                // The Text, left and right children sit under the row; the tests read the shown
                // size back from Text.
                new GameObject("Text").AddComponent<Text>().transform.SetParent(row.transform);
                new GameObject("left").AddComponent<Image>().transform.SetParent(row.transform);
                new GameObject("right").AddComponent<Image>().transform.SetParent(row.transform);
                label = row.AddComponent<UIUnitLabelRes>();
                set = row.AddComponent<UIUnitSetRes>();
                set.labelResolution = label;
                button = AddButton("Apply", () => label.ConfirmSelected());
            });
            setter = set;
            apply = button;
            // Runs 1.1 seconds before returning, so the label already shows a size when the tests
            // read it.
            Engine.Run(1.1f);
            return label;
        }

        /// <summary>
        /// Holds the key for the given time, then waits 0.3 seconds after release, so a short tap
        /// and a long hold can be compared.
        /// </summary>
        private static void Tap(KeyCode key, float seconds)
        {
            Engine.Press(key);
            Engine.Run(seconds);
            Engine.Release(key);
            Engine.Run(0.3f);
        }

        [Fact]
        public void VolumeSlidersShowTheVolumesAndSaveAChange()
        {
            StartPreferency();
            Slider music = null, sound = null;
            Engine.Build(() =>
            {
                music = AddSlider("Music", () => music.GetComponent<UIMusic>().OnChangeVolume());
                music.gameObject.AddComponent<UIMusic>();
                sound = AddSlider("Sound", () => sound.GetComponent<UISound>().OnChangeVolume());
                sound.gameObject.AddComponent<UISound>();
            });
            Engine.Step();
            // Both sliders start at 0.7, the volume shown before any change is saved.
            Assert.Equal(0.7f, music.value);
            Assert.Equal(0.7f, sound.value);

            music.value = 0.3f;
            sound.value = 0.5f;

            // Setting each value fires onValueChanged, whose handlers write the XML that now holds
            // 0.3 and 0.5.
            Assert.Contains("<volume music=\"0.3\" sound=\"0.5\" />", PlayerPrefs.GetString(VolumesKey));
        }

        [Fact]
        public void EffectsPlayAtTheSoundVolumeSavedBeforeANewStart()
        {
            StartPreferency();
            // The sound volume is set to 0.4 and the object destroyed, so the new Preferency must
            // read 0.4 back from the save.
            Preferency.instance.volumeFX = 0.4f;
            UnityEngine.Object.DestroyImmediate(Preferency.instance.gameObject);
            StartPreferency();

            var clip = new AudioClip { name = "shot" };
            AudioSource single = null, multi = null;
            Engine.Build(() =>
            {
                single = new GameObject("Explosion").AddComponent<AudioSource>();
                single.clip = clip;
                single.gameObject.AddComponent<SoundVolume>();
                multi = new GameObject("Shots").AddComponent<AudioSource>();
                var shots = multi.gameObject.AddComponent<SoundMultiAudio>();
                shots.clips = new[] { new AudioUnit { clip = clip } };
                shots.playOnEnabled = true;
            });
            // Disabling and enabling the object again runs its enable path, which must set the
            // volume and play a one-shot at 0.4.
            single.gameObject.SetActive(false);
            single.gameObject.SetActive(true);

            Assert.Equal(0.4f, single.volume);
            Assert.Same(clip, single.lastOneShot);
            Assert.Equal(0.4f, single.lastOneShotVolume);
            // The multi-clip source, which plays when enabled, must use the same saved 0.4.
            Assert.Same(clip, multi.lastOneShot);
            Assert.Equal(0.4f, multi.lastOneShotVolume);
        }

        [Fact]
        public void EachSceneStartsItsMusicWithFades()
        {
            StartGame();
            MusicUnit menu = Find<MusicUnit>();
            AudioSource menuSource = menu.GetComponent<AudioSource>();
            Assert.Equal("menu_main", menu.unitName);
            Assert.Equal("menu_main", menuSource.clip.name);
            Assert.True(menuSource.isPlaying);
            // Just after start, the menu music is mid fade-in, between 0.05 and 0.5; after 3
            // seconds it reaches the full 0.7.
            Assert.InRange(menuSource.volume, 0.05f, 0.5f);
            Host.Run(3f);
            Assert.Equal(0.7f, menuSource.volume);

            FxLoaderView.LoadScene("level_1");
            Host.Run(1f);
            // One second after the load, the old music is fading out. After 4 more seconds the old
            // unit is gone and the level's music plays at 0.7.
            Assert.InRange(menuSource.volume, 0.05f, 0.5f);
            Host.Run(4f);

            Assert.True(menu == null);
            Assert.False(menuSource.isPlaying);
            MusicUnit level = Find<MusicUnit>();
            Assert.Equal("level_1", level.unitName);
            Assert.Equal(0.7f, level.GetComponent<AudioSource>().volume);
        }

        [Fact]
        public void ASceneWithoutMusicOfItsOwnStopsTheOldMusic()
        {
            // level_2 is registered with a MusicStarter but no MusicUnit, so after 8 seconds
            // neither the old music nor a new unit remains.
            Engine.RegisterScene("level_2", () => new GameObject("Music").AddComponent<MusicStarter>());
            StartGame();
            MusicUnit menu = Find<MusicUnit>();

            FxLoaderView.LoadScene("level_2");
            Host.Run(8f);

            Assert.True(menu == null);
            Assert.Null(Find<MusicUnit>());
        }

        [Fact]
        public void FullscreenButtonTogglesTheScreenAndShowsOnOrOff()
        {
            Button button = null;
            Engine.Build(() =>
            {
                button = AddButton("Fullscreen", () => button.GetComponent<UIFullscreen>().ChangeFullScreen());
                new GameObject("Text").AddComponent<Text>().transform.SetParent(button.transform);
                button.gameObject.AddComponent<UIFullscreen>();
            });
            Engine.Run(1.1f);
            Text text = button.GetComponentInChildren<Text>();
            // The screen starts windowed, so the label reads OFF; after the click and 1.1 seconds
            // it reads ON.
            Assert.Equal("OFF", text.text);

            Click(button);
            Engine.Run(1.1f);

            Assert.True(Screen.fullScreen);
            Assert.Equal("ON", text.text);
        }

        [Fact]
        public void ResolutionRowStepsOnceAKeyPressAndAppliesTheChosenOne()
        {
            // Starts at 800x600. A 0.1-second tap before CanChangeResolution leaves the label
            // unchanged.
            Screen.SetResolution(800, 600, false);
            UIUnitSetRes setter;
            Button apply;
            UIUnitLabelRes label = BuildResolutionRow(out setter, out apply);
            Text text = label.transform.FindChild("Text").GetComponent<Text>();
            Tap(KeyCode.RightArrow, 0.1f);
            Assert.Equal("800x600", text.text);

            // Once CanChangeResolution is called, a 1-second hold still moves just one step, from
            // 800x600 to 1280x720. The screen keeps width 800 until Apply.
            setter.CanChangeResolution();
            Tap(KeyCode.RightArrow, 1f);
            Assert.Equal("1280x720", text.text);
            Assert.Equal(800, Screen.width);

            Click(apply);

            Assert.Equal(1280, Screen.currentResolution.width);
            Assert.Equal(720, Screen.currentResolution.height);
        }

        [Fact]
        public void ResolutionRowStepsFromAnUnlistedScreenSize()
        {
            // 1024x768 is not in the list but is shown as is. A left tap must move to another
            // size, which Apply then sets on the screen.
            Screen.SetResolution(1024, 768, false);
            UIUnitSetRes setter;
            Button apply;
            UIUnitLabelRes label = BuildResolutionRow(out setter, out apply);
            Text text = label.transform.FindChild("Text").GetComponent<Text>();
            Assert.Equal("1024x768", text.text);

            setter.CanChangeResolution();
            Tap(KeyCode.LeftArrow, 0.1f);
            Assert.NotEqual("1024x768", text.text);
            Click(apply);
            Assert.Equal(text.text, Screen.width + "x" + Screen.height);
        }

        [Fact]
        public void ResolutionRowStopsAtTheLastResolution()
        {
            UIUnitSetRes setter;
            Button apply;
            UIUnitLabelRes label = BuildResolutionRow(out setter, out apply);
            Text text = label.transform.FindChild("Text").GetComponent<Text>();

            setter.CanChangeResolution();
            Tap(KeyCode.RightArrow, 0.1f);
            // From the starting screen size, one right tap gives 1920x1080. A further tap does not
            // pass it, and Apply sets width 1920.
            Assert.Equal("1920x1080", text.text);
            Tap(KeyCode.RightArrow, 0.1f);
            Click(apply);

            Assert.Equal("1920x1080", text.text);
            Assert.Equal(1920, Screen.width);
        }
    }
}
