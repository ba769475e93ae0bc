// The scenes of the start, built in code as the scene files would hold them: the boot scene with the persistent
// managers, the main menu and a level.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Calretro.Game.Fx;
using Calretro.Game.Gui;
using Calretro.Game.Gui.MobileGUI.MainMenu.CentralOptions;
using Calretro.Game.Gui.MobileGUI.MainMenu.Options;
using Calretro.Game.Gui.MobileGUI.MainMenu.StateSelected;
using Calretro.Game.Inputs;
using Calretro.Game.Inputs.MusicSound;
using Calretro.Game.Music;
using Calretro.Game.SaveDatas.Shop;

public static class Scenes
{
    public static void Register()
    {
        Engine.RegisterScene("boot", Boot);
        Engine.RegisterScene("menu_main", MainMenu);
        Engine.RegisterScene("level_1", Level);
    }

    /// <summary>The first scene: the managers that live through every scene, and a splash that moves on to the menu.</summary>
    public static void Boot()
    {
        new GameObject("InputControl").AddComponent<InputControl>();
        new GameObject("Preferency").AddComponent<Preferency>();
        new GameObject("ShopManager").AddComponent<ShopManager>();
        var music = new GameObject("MusicManager").AddComponent<MusicManager>();
        music.units = new[] { MusicUnit("menu_main"), MusicUnit("level_1") };
        var splash = new GameObject("Splash").AddComponent<FxChoiceSceneLoad>();
        splash.sceneName = "menu_main";
        splash.time = 1f;
    }

    private static MusicManager.Unit MusicUnit(string scene)
    {
        return new MusicManager.Unit { name = scene, fadeTime = 1f, music = new AudioClip { name = scene } };
    }

    /// <summary>The main menu: the central menu, the options and the zone selection, with their buttons.</summary>
    public static void MainMenu()
    {
        var events = new GameObject("EventSystem");
        events.AddComponent<EventSystem>();
        var keys = events.AddComponent<KeyboardInputMode>();
        new GameObject("Music").AddComponent<MusicStarter>();

        var manager = new GameObject("MenuManager");
        new GameObject("FADE_IN_menu").transform.SetParent(manager.transform);
        manager.transform.GetChild(0).gameObject.AddComponent<Animator>();

        Menu central = AddMenu("Central");
        Menu options = AddMenu("Options");
        Menu state = AddMenu("StateSelected");

        var centralOptions = central.gameObject.AddComponent<CentralOptions>();
        Button campaign = AddButton(central.transform, "Campaign", () => centralOptions.OnButtonStartCampain(state));
        AddButton(central.transform, "Options", () => centralOptions.OnButtonOptions(options));
        AddButton(central.transform, "Exit", centralOptions.OnButtonExit);

        var optionsMenu = options.gameObject.AddComponent<Options>();
        AddButton(options.transform, "Back", optionsMenu.OnButtonBack);
        AddControls(options.transform);

        var stateSelected = state.gameObject.AddComponent<StateSelected>();
        var zone = new GameObject("Zone 1").AddComponent<Zone>();
        zone.transform.SetParent(state.transform);
        AddButton(zone.transform, "Level 1", () => zone.OnButtonLevel("level_1"));
        stateSelected.zones = new[] { zone };
        stateSelected.buttonLeft = AddButton(state.transform, "Left", stateSelected.OnButtonZoneLeft);
        stateSelected.buttonRight = AddButton(state.transform, "Right", stateSelected.OnButtonZoneRight);
        AddButton(state.transform, "Back", stateSelected.OnButtonBack);

        var menuManager = manager.AddComponent<MenuManager>();
        menuManager.currentMenu = central;
        menuManager.firstSelected = campaign.gameObject;
        keys.menuManager = menuManager;
    }

    /// <summary>The controls panel of the options: the joypad's buttons and the keys of four keyboards, each rebound when chosen.</summary>
    private static void AddControls(Transform options)
    {
        var controls = new GameObject("Controls");
        controls.transform.SetParent(options);
        var panel = new GameObject("Panel").transform;
        panel.SetParent(controls.transform);
        string[] joy = { "Input_SHOOT", "Input_JUMP", "Input_THROW" };
        string[] key = { "Input_UP", "Input_DOWN", "Input_LEFT", "Input_RIGHT", "Input_SHOOT", "Input_JUMP", "Input_THROW" };
        for (int i = 1; i <= 5; i++)
        {
            var canvas = new GameObject("P" + i + "_Input").transform;
            canvas.SetParent(panel);
            canvas.localPosition = new Vector3(i * 200f, 0f, 0f);
            foreach (string input in i == 1 ? joy : key)
            {
                Button button = AddButton(canvas, input, null);
                UIInputBase ui = i == 1 ? (UIInputBase)button.gameObject.AddComponent<UIManagerInputJoy>() : button.gameObject.AddComponent<UIManagerInputKey>();
                button.onClick.AddListener(ui.StartInputKey);
                new GameObject("Text").AddComponent<Text>().transform.SetParent(button.transform);
                var insert = new GameObject("insert");
                insert.transform.SetParent(button.transform);
                insert.SetActive(false);
            }
        }
        controls.AddComponent<UIManagerInput>();
    }

    /// <summary>A level: its music, and the developer key that reloads it.</summary>
    public static void Level()
    {
        new GameObject("Music").AddComponent<MusicStarter>();
        new GameObject("Spadowa").AddComponent<Spadowa>();
    }

    public static Menu AddMenu(string name)
    {
        var go = new GameObject(name);
        go.AddComponent<RectTransform>();
        go.AddComponent<Animator>();
        go.AddComponent<CanvasGroup>();
        return go.AddComponent<Menu>();
    }

    public static Button AddButton(Transform parent, string name, Action onClick)
    {
        var go = new GameObject(name);
        go.AddComponent<RectTransform>();
        go.transform.SetParent(parent);
        go.transform.localPosition = new Vector3(0f, -50f * parent.childCount, 0f);
        go.AddComponent<Image>();
        var button = go.AddComponent<Button>();
        if (onClick != null)
            button.onClick.AddListener(onClick);
        return button;
    }
}
