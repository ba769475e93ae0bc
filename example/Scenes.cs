// The scenes of the start, built in code as the scene files would hold them: the boot scene with the persistent
// managers, the main menu and a level.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Calretro.Game.Fx;
using Calretro.Game.Gui;
using Calretro.Game.Gui.MobileGUI.MainMenu.CentralOptions;
using Calretro.Game.Gui.MobileGUI.MainMenu.Options;
using Calretro.Game.Gui.MobileGUI.MainMenu.StateSelected;
using Calretro.Game.Inputs;
using Calretro.Game.Inputs.VControl;
using Calretro.Game.Inputs.MusicSound;
using Calretro.Game.Music;
using Calretro.Game;
using Calretro.Game.Anim;
using Calretro.Game.SaveDatas.Map;
using Calretro.Game.SaveDatas.Shop;
using Calretro.Game.Units.CollectGift;
using Calretro.Game.Units.Player;
using Calretro.Game.Units.Player.Climb;
using Calretro.Game.Units.Player.Guns;
using Calretro.Game.Units.Teleports;
using Calretro.Game.Gui.MobileGUI.Level.Completed;
using Calretro.Game.Gui.SingleScene.LevelCompleted;
using Calretro.Game.Gui.Multiplayer;
using Calretro.Game.Gui.Multiplayer.ModeOptions;
using Calretro.Game.Gui.Multiplayer.ModeOptions.XML;
using Calretro.Game.Gui.Multiplayer.PointsCount;
using Calretro.Game.Gui.MultiScene;
using Calretro.Game.Gui.MultiScene.Winner;
using Calretro.Game.Respawn;
using Calretro.Game.Gui.CoOp;
using Calretro.Game.Units.Boxs;
using Calretro.Game.Units.Player.Resurrect;

/// <summary>
/// Builds each scene of the start in code and registers each builder under the name the game loads
/// it by. Builders usually create named children first and add the components that read them
/// afterwards. Small helpers are shared between builders: Ground, Coin, Hud, Label, Child, AddMenu
/// and AddButton. Equipment supplies the player's gear and each level's pool. Scene names also
/// chain the flow: boot moves to the main menu, each level's exit names the next scene, and the two
/// co-op levels lead into each other.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        // Program starts the game by loading "boot", so this name must match.
        Engine.RegisterScene("boot", Boot);
        Engine.RegisterScene("menu_main", MainMenu);
        // The lambdas bind each level's next scene: level_1 exits to level_2, and level_2 exits
        // back to menu_main.
        Engine.RegisterScene("level_1", () => Level("level_2"));
        Engine.RegisterScene("level_2", () => Level("menu_main"));
        Engine.RegisterScene("menu_multiplayer", MultiplayerMenu);
        Engine.RegisterScene("menu_multiplayer_stage", MultiplayerStage);
        Engine.RegisterScene("versus_1", Versus);
        Engine.RegisterScene("menu_coop", CoOpMenu);
        // coop_1 uses the quiet exit into coop_2, and coop_2 uses the other exit back to coop_1,
        // so the two alternate.
        Engine.RegisterScene("coop_1", () => CoOpLevel("coop_2", true));
        Engine.RegisterScene("coop_2", () => CoOpLevel("coop_1", false));
    }

    /// <summary>The first scene: the managers that live through every scene, and a splash that moves on to the menu.</summary>
    public static void Boot()
    {
        new GameObject("InputControl").AddComponent<InputControl>();
        new GameObject("Preferency").AddComponent<Preferency>();
        new GameObject("MapManager").AddComponent<MapManager>();
        new GameObject("ShopManager").AddComponent<ShopManager>();
        var music = new GameObject("MusicManager").AddComponent<MusicManager>();
        // There are music units only for the names menu_main and level_1.
        music.units = new[] { MusicUnit("menu_main"), MusicUnit("level_1") };
        // The splash names menu_main as its next scene, with a time of 1.
        var splash = new GameObject("Splash").AddComponent<FxChoiceSceneLoad>();
        splash.sceneName = "menu_main";
        splash.time = 1f;
    }

    private static MusicManager.Unit MusicUnit(string scene)
    {
        // Each unit fades over 1, and its clip takes the scene's name.
        return new MusicManager.Unit { name = scene, fadeTime = 1f, music = new AudioClip { name = scene } };
    }

    /// <summary>The main menu: the central menu, the options and the zone selection, with their buttons.</summary>
    public static void MainMenu()
    {
        var events = new GameObject("EventSystem");
        events.AddComponent<EventSystem>();
        // KeyboardInputMode shares the EventSystem's object; its menuManager is set at the end,
        // once the MenuManager exists.
        var keys = events.AddComponent<KeyboardInputMode>();
        new GameObject("Music").AddComponent<MusicStarter>();

        var manager = new GameObject("MenuManager");
        // The fade object becomes the MenuManager's first child, which is why GetChild(0) reaches
        // it.
        new GameObject("FADE_IN_menu").transform.SetParent(manager.transform);
        manager.transform.GetChild(0).gameObject.AddComponent<Animator>();

        Menu central = AddMenu("Central");
        Menu options = AddMenu("Options");
        Menu state = AddMenu("StateSelected");

        var centralOptions = central.gameObject.AddComponent<CentralOptions>();
        // Campaign opens the StateSelected menu; its button is also the first selection given to
        // the MenuManager below.
        Button campaign = AddButton(central.transform, "Campaign", () => centralOptions.OnButtonStartCampain(state));
        AddButton(central.transform, "Options", () => centralOptions.OnButtonOptions(options));
        AddButton(central.transform, "Exit", centralOptions.OnButtonExit);

        var optionsMenu = options.gameObject.AddComponent<Options>();
        AddButton(options.transform, "Back", optionsMenu.OnButtonBack);
        AddControls(options.transform);

        var stateSelected = state.gameObject.AddComponent<StateSelected>();
        // The zone is created first and then put under the StateSelected menu.
        var zone = new GameObject("Zone 1").AddComponent<Zone>();
        zone.transform.SetParent(state.transform);
        AddButton(zone.transform, "Level 1", () => zone.OnButtonLevel("level_1"));
        stateSelected.zones = new[] { zone };
        // The Left and Right buttons are stored on StateSelected, which has only this one zone to
        // move through.
        stateSelected.buttonLeft = AddButton(state.transform, "Left", stateSelected.OnButtonZoneLeft);
        stateSelected.buttonRight = AddButton(state.transform, "Right", stateSelected.OnButtonZoneRight);
        AddButton(state.transform, "Back", stateSelected.OnButtonBack);

        // MenuManager is added last, after every menu and button exists, and it starts on the
        // central menu.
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
        // Panel P1 holds three joypad buttons, and P2 to P5 hold seven keyboard keys each: 31
        // buttons in all.
        for (int i = 1; i <= 5; i++)
        {
            var canvas = new GameObject("P" + i + "_Input").transform;
            canvas.SetParent(panel);
            // Panels are spaced 200 apart along x, starting at 200.
            canvas.localPosition = new Vector3(i * 200f, 0f, 0f);
            foreach (string input in i == 1 ? joy : key)
            {
                // The button is made without a listener; StartInputKey is hooked up below, once
                // the input component exists.
                Button button = AddButton(canvas, input, null);
                // Both component types are held as UIInputBase so one line can add the listener.
                UIInputBase ui = i == 1 ? button.gameObject.AddComponent<UIManagerInputJoy>() : button.gameObject.AddComponent<UIManagerInputKey>();
                button.onClick.AddListener(ui.StartInputKey);
                new GameObject("Text").AddComponent<Text>().transform.SetParent(button.transform);
                // Each button also gets a Text child and an "insert" child that starts inactive.
                var insert = new GameObject("insert");
                insert.transform.SetParent(button.transform);
                insert.SetActive(false);
            }
        }
        // UIManagerInput is added after all five panels are built.
        controls.AddComponent<UIManagerInput>();
    }

    /// <summary>A level: ground with a ledge, coins, the HUD, the pool, its music, the developer key that reloads it, and the player.</summary>
    public static void Level(string nextLevel)
    {
        // Pool builds the equipment prefabs on its first call; the player built later reuses the
        // same cached objects, so its guns reference exactly what the pool holds.
        new GameObject("PoolManager").AddComponent<PoolManager>().items = Equipment.Pool();
        new GameObject("Music").AddComponent<MusicStarter>();
        new GameObject("ReloadLevel").AddComponent<ReloadLevel>();
        Hud();
        TouchControls();
        // The ground, 40 × 1 centred at (10, −0.5), spans x −10 to 30 with its top at y 0. The
        // ledge spans x 11 to 17 and y 3 to 4.
        Ground("Ground", new Vector2(10f, -0.5f), new Vector2(40f, 1f));
        Ground("Ledge", new Vector2(14f, 3.5f), new Vector2(6f, 1f));
        // The two coins are worth 1 and 2, so a full run collects 3.
        Coin(new Vector2(3f, 0.8f), 1);
        Coin(new Vector2(5f, 0.8f), 2);
        // The result screen is built here, and its Animator becomes the exit's fade.
        Exit(new Vector2(24f, 0.8f), nextLevel, Completed());
        // The collider is 1.6 high, so at y 0.8 the player's bottom rests on the ground's top at
        // 0.
        Player(new Vector2(0f, 0.8f));
    }

    /// <summary>The exit of a level, which ends the level when the player walks in.</summary>
    public static TeleBetweenLevels Exit(Vector2 position, string nextLevel, Animator fade)
    {
        var exit = new GameObject("Exit").AddComponent<TeleBetweenLevels>();
        exit.transform.position = position;
        // The exit's area is 1 wide and 2 high.
        exit.area = new Vector2(1f, 2f);
        exit.nextSceneName = nextLevel;
        exit.fade = fade;
        return exit;
    }

    /// <summary>The result screen of a level: coins, the gun found and the blueprint parts of this run, with its Menu and Continue buttons.</summary>
    public static Animator Completed()
    {
        var screen = new GameObject("Completed");
        screen.AddComponent<RectTransform>();
        // This Animator is returned and used as the exit's fade.
        var fade = screen.AddComponent<Animator>();
        var completed = screen.AddComponent<CompletedUI>();
        // Label returns the Text on "count", whose parent "cash" gets UICompleteCash; Host.Text
        // reads the path "Completed/cash/count".
        Label(screen.transform, "cash").transform.parent.gameObject.AddComponent<UICompleteCash>();
        var weapons = new GameObject("weapons");
        weapons.transform.SetParent(screen.transform);
        weapons.AddComponent<Animator>();
        // One inactive child per GunsList name, added before UICompleteWeapons.
        foreach (string gun in Enum.GetNames(typeof(GunsList)))
        {
            var view = new GameObject(gun);
            view.transform.SetParent(weapons.transform);
            view.SetActive(false);
        }
        weapons.AddComponent<UICompleteWeapons>();
        Label(screen.transform, "blueprints").transform.parent.gameObject.AddComponent<UICompleteBlueprints>();
        AddButton(screen.transform, "Menu", completed.OnButtonMenu);
        AddButton(screen.transform, "Continue", completed.OnButtonContinue);
        return fade;
    }

    public static GameObject Ground(string name, Vector2 position, Vector2 size)
    {
        var ground = new GameObject(name);
        // The ground layer is also what SafeClimbJump and the bullets' Targets name.
        ground.layer = LayersManager.LAYER_INDEX_GROUND;
        ground.transform.position = position;
        ground.AddComponent<BoxCollider2D>().size = size;
        return ground;
    }

    public static CoinGift Coin(Vector2 position, int value)
    {
        var coin = new GameObject("Coin").AddComponent<CoinGift>();
        coin.transform.position = position;
        // Because from and to are equal, each coin always gives exactly its value.
        coin.value = new CoinGift.CoinValue { from = value, to = value };
        coin.radius = 0.5f;
        return coin;
    }

    /// <summary>The in-level HUD: coins, shoes' jumps, grenades and fuel.</summary>
    public static GUIManager Hud()
    {
        var hud = new GameObject("GUI");
        // Label names this panel's child "_count", where other panels get "count".
        Label(hud.transform, "UI_Cash");
        // The boots points are named "1" to "10"; the grenade and fuel points are named "f1" to
        // "f10".
        Points(hud.transform, "UI_Boots", "_jumps", "");
        Points(hud.transform, "UI_Grenade", "_granade", "f");
        Points(hud.transform, "UI_Fuel", "_fuel", "f");
        return hud.AddComponent<GUIManager>();
    }

    /// <summary>A HUD panel with ten points named prefix1 to prefix10, shown one for each unit counted.</summary>
    private static void Points(Transform parent, string name, string pointsName, string prefix)
    {
        var panel = new GameObject(name);
        panel.transform.SetParent(parent);
        panel.AddComponent<Animator>();
        var points = new GameObject(pointsName).transform;
        points.SetParent(panel.transform);
        for (int i = 1; i <= 10; i++)
            new GameObject(prefix + i).transform.SetParent(points);
    }

    /// <summary>The on-screen buttons of the touch controls, on a canvas that touches reach.</summary>
    public static VControl TouchControls()
    {
        // The level gets its own EventSystem, and the GraphicRaycaster on the canvas lets touches
        // reach the buttons.
        new GameObject("EventSystem").AddComponent<EventSystem>();
        var canvas = new GameObject("Canvas");
        canvas.AddComponent<GraphicRaycaster>();
        var control = new GameObject("VControl");
        control.transform.SetParent(canvas.transform);
        var types = new[] { VButton.TypesButton.left, VButton.TypesButton.right, VButton.TypesButton.jump, VButton.TypesButton.fire, VButton.TypesButton.throwGun };
        for (int i = 0; i < types.Length; i++)
        {
            var button = new GameObject("V_" + types[i]);
            button.AddComponent<RectTransform>().sizeDelta = new Vector2(100f, 100f);
            button.transform.SetParent(control.transform);
            // Buttons are 150 apart: x 100, 250, 400, 550 and 700, all at y 100.
            button.transform.position = new Vector3(100f + 150f * i, 100f, 0f);
            button.AddComponent<Image>();
            button.AddComponent<VButton>().type = types[i];
        }
        // VControl is added after all five buttons exist.
        return control.AddComponent<VControl>();
    }

    private static Text Label(Transform parent, string name)
    {
        var panel = new GameObject(name);
        panel.transform.SetParent(parent);
        // Only UI_Cash gets a child named "_count"; every other panel gets "count".
        var count = new GameObject(name == "UI_Cash" ? "_count" : "count");
        count.transform.SetParent(panel.transform);
        return count.AddComponent<Text>();
    }

    /// <summary>The player as its level prefab holds it: body, feet, animation clips, sounds and the hands that grip ledges.</summary>
    public static Guy Player(Vector2 position)
    {
        var go = new GameObject("Guy");
        // Gets the "Player" tag and the player layer.
        go.tag = "Player";
        go.layer = LayersManager.LAYER_INDEX_PLAYER;
        go.transform.position = position;
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<AudioSource>();
        // Gravity is tripled; the collider is 0.8 wide and 1.6 high.
        go.AddComponent<Rigidbody2D>().gravityScale = 3f;
        go.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 1.6f);
        var anim = go.AddComponent<GuyAnim>();
        // Nine looping clips and six one-shot ones, fifteen in all; Equipment.Add later copies
        // them for the helmets.
        anim.clips = new[] { "idle", "idle_gun", "move", "move_gun", "fall", "fall_gun", "jump", "jump_gun", "edge" }
            .Select(n => Clip(n, true))
            .Concat(new[] { "idle_fall", "idle_gun_fall", "move_fall", "move_gun_fall", "attack", "guy_granade" }.Select(n => Clip(n, false)))
            .ToArray();
        // Four sound units, each with pinchMin and pinchMax of 1 and a clip named after its type.
        go.AddComponent<GuySoundsFx>().soundUnits = new[] { GuySoundsFx.SoundType.jump, GuySoundsFx.SoundType.jumpWithGun, GuySoundsFx.SoundType.fall, GuySoundsFx.SoundType.fallWithGun }
            .Select(t => new GuySoundsFx.AudioUnitGuy { type = t, clip = new AudioClip { name = t.ToString() }, pinchMin = 1f, pinchMax = 1f }).ToArray();
        var guy = go.AddComponent<Guy>();
        // Feet gets two points at y −0.5 that are 0.6 apart, and 0.3.
        guy.feet = new Feet(new Vector2(-0.3f, -0.5f), new Vector2(0.3f, -0.5f), 0.3f);
        // Must come after GuyAnim is added, because Add reads its clips.
        Equipment.Add(go);

        var climb = new GameObject("climb");
        // Passing false keeps the climb object's local place at the Guy's origin.
        climb.transform.SetParent(go.transform, false);
        foreach (float side in new[] { -1f, 1f })
        {
            // Both hand triggers sit on the same "climb" object, at x ±0.5 and 0.8 up, with radius
            // 0.2.
            var hand = climb.AddComponent<CircleCollider2D>();
            hand.isTrigger = true;
            hand.offset = new Vector2(0.5f * side, 0.8f);
            hand.radius = 0.2f;
            var head = new GameObject(side < 0f ? "left" : "right");
            head.transform.SetParent(climb.transform, false);
            // The left and right heads sit 1.3 up, 0.5 above the hands.
            head.transform.localPosition = new Vector3(0.5f * side, 1.3f, 0f);
            var safe = head.AddComponent<SafeClimbJump>();
            // Each head is given the ground layer and a colliRay of 0.2.
            safe.colliLayers = new[] { LayersManager.LAYER_NAME_GROUND };
            safe.colliRay = 0.2f;
        }
        return guy;
    }

    #region Versus

    /// <summary>The versus lobby: four slots that players join with their jump key, each picking one of four characters, and the countdown.</summary>
    public static void MultiplayerMenu()
    {
        var manager = new GameObject("MenuManager");
        // As in the main menu, a FADE_IN_menu child with an Animator sits under the MenuManager.
        Child(manager.transform, "FADE_IN_menu").AddComponent<Animator>();
        Menu versus = AddMenu("Versus");
        GameObject counter = Child(Child(versus.transform, "a2_back_down").transform, "counter");
        // The counter gets children "0", "1" and "2" before Countdown is added.
        for (int i = 0; i < 3; i++)
            Child(counter.transform, i.ToString());
        counter.AddComponent<Countdown>();
        GameObject players = Child(versus.transform, "Players");
        for (int p = 0; p < 4; p++)
        {
            // Slots P1 to P4 carry a zero-based playerIndex, 0 to 3; their "choose" and "selected"
            // parts each hold children "0" to "3", and the selected ones start inactive.
            Transform slot = Child(players.transform, "P" + (p + 1)).transform;
            Transform choose = Child(slot, "choose").transform, selected = Child(slot, "selected").transform;
            for (int c = 0; c < 4; c++)
            {
                Child(choose, c.ToString());
                Child(selected, c.ToString()).SetActive(false);
            }
            Child(slot, "arrowL").AddComponent<Image>();
            Child(slot, "arrowR").AddComponent<Image>();
            slot.gameObject.AddComponent<UIPlayerChoose>().playerIndex = p;
        }
        // panelMenu is the Animator that AddMenu put on the Versus menu.
        players.AddComponent<UIPlayersManager>().panelMenu = versus.GetComponent<Animator>();
        manager.AddComponent<MenuManager>().currentMenu = versus;
    }

    /// <summary>The versus stage menu: the wins of each player on a stage, the options of deathmatch and race, and the stage's button.</summary>
    public static void MultiplayerStage()
    {
        // Unlike the menus, this fade is a top-level object and no MenuManager is built.
        new GameObject("FADE_IN_menu").AddComponent<Animator>();
        var options = new GameObject("Mode_Options");
        options.AddComponent<Animator>();
        foreach (MatchTypes type in new[] { MatchTypes.death, MatchTypes.race })
        {
            Transform match = Child(options.transform, type.ToString()).transform;
            // Both death and race get units "1", "2", "3" and "go"; each unit's values become its
            // child names.
            ModeUnit(match, "1", Mode.PROP_NAME_KNIFE, "True", "False");
            ModeUnit(match, "2", Mode.PROP_NAME_GRENADE, "True", "False");
            ModeUnit(match, "3", Mode.PROP_NAME_BEST_OFF, "3", "5", "10");
            ModeUnit(match, "go", "go", "go");
            match.gameObject.AddComponent<UIModeMatch>().type = type;
        }
        options.AddComponent<UIModeOptions>();

        var wins = new GameObject("PointsOnLevel");
        // The top border is placed at y 100, and the bottom one stays at the origin.
        Child(wins.transform, "border top").transform.localPosition = new Vector3(0f, 100f, 0f);
        Child(wins.transform, "border down");
        Transform texts = Child(wins.transform, "Points").transform;
        for (int p = 0; p < 4; p++)
        {
            // Columns 0 to 3 carry playerId 0 to 3 and line up with the Text children "0" to "3"
            // under Points.
            Child(wins.transform, "column " + p).AddComponent<ColumnView>().playerId = p;
            Child(texts, p.ToString()).AddComponent<Text>();
        }
        wins.AddComponent<PointsOnLevel>();
        // the stage's button: the stage to load, its wins and the options of its match
        Button button = AddButton(new GameObject("Stages").transform, "versus_1", null);
        var stage = button.gameObject.AddComponent<UIModeStage>();
        stage.levelName = "versus_1";
        stage.type = MatchTypes.death;
        // The listener is added here because the button is made without one, and UIModeStage must
        // exist first.
        button.onClick.AddListener(stage.OnButtonStage);
    }

    private static void ModeUnit(Transform match, string name, string mode, params string[] values)
    {
        GameObject unit = Child(match, name);
        unit.AddComponent<Image>();
        // One child per value, named by the value, for example "3", "5" and "10" for the best-of
        // unit.
        foreach (string value in values)
            Child(unit.transform, value);
        unit.AddComponent<UIModeUnit>().nameMode = mode;
    }

    /// <summary>A deathmatch stage: ground, five respawn points with the prefab of each character, the match options, the HUD and each player's kills.</summary>
    public static void Versus()
    {
        // The spawn effect prefab is shared by the pool, which holds 4 of it, and by each
        // character's RespawnPlayerShow.
        GameObject explo = Engine.Prefab(new GameObject("spawn_explo"));
        new GameObject("PoolManager").AddComponent<PoolManager>().items = Equipment.Pool().Concat(new[] { new PoolManager.PoolItem { prefab = explo, count = 4 } }).ToArray();
        Hud();
        new GameObject("Modes").AddComponent<UnlockKnifeAndGrenade>().type = MatchTypes.death;
        // This ground spans x −20 to 20.
        Ground("Ground", new Vector2(0f, -0.5f), new Vector2(40f, 1f));
        var respawn = new GameObject("Respawn");
        // The points are named "1", "2", "3", "-4" and "-5" and placed at x −16, −8, 0, 8 and 16.
        string[] points = { "1", "2", "3", "-4", "-5" };
        for (int i = 0; i < points.Length; i++)
            Child(respawn.transform, points[i]).transform.position = new Vector3(-16f + 8f * i, 0.8f, 0f);
        // Four character prefabs, built with ids 0 to 3.
        respawn.AddComponent<Respawn>().multiPlayers = Enumerable.Range(0, 4).Select(i => VersusPlayer(i, explo)).ToArray();

        var hud = new GameObject("GUI_MP");
        for (int p = 1; p <= 4; p++)
        {
            // Panels UIMP_P1 to UIMP_P4 each get kill marks "1" to "10", followed by KillsCounter
            // and GUIMPlayer.
            GameObject panel = Child(hud.transform, "UIMP_P" + p), kills = Child(panel.transform, "kills");
            for (int k = 1; k <= 10; k++)
                Child(kills.transform, k.ToString());
            kills.AddComponent<KillsCounter>();
            panel.AddComponent<GUIMPlayer>();
        }
        GameObject end = Child(hud.transform, "UIMP_DM_End");
        for (int p = 0; p < 4; p++)
            Child(end.transform, p.ToString()).SetActive(false);
        end.AddComponent<GUIMPWinner>();
        hud.AddComponent<GUIMPManager>();
    }

    /// <summary>A character of versus as its prefab holds it: the player, whose knife hits players, with its spawn effect.</summary>
    private static GameObject VersusPlayer(int id, GameObject explo)
    {
        // Player builds a full Guy in the scene at the origin; it is made into a prefab only after
        // the changes below.
        Guy guy = Player(Vector2.zero);
        guy.name = "Guy " + id;
        // Replaces the Units layers that Equipment gave the knife, so in versus the knife hits
        // players.
        guy.GetComponentInChildren<Knife>().layersHit = new[] { LayersManager.LAYER_NAME_PLAYER };
        guy.gameObject.AddComponent<RespawnPlayerShow>().explo = explo;
        return Engine.Prefab(guy.gameObject);
    }

    /// <summary>A child object at a local place.</summary>
    public static GameObject Child(Transform parent, string name, Vector3 localPosition = default(Vector3))
    {
        var go = new GameObject(name);
        // Passing false keeps local values, and the local position is then set directly; the
        // default puts the child at the parent's origin.
        go.transform.SetParent(parent, false);
        go.transform.localPosition = localPosition;
        return go;
    }

    #endregion

    #region Co-op

    /// <summary>The main menu with a Co-op button that opens the co-op menu: four slots that players join with their jump key, and the co-op levels.</summary>
    public static void CoOpMenu()
    {
        // The main menu is built first, so "Central" exists for Find and a MenuManager exists; the
        // lambda reads MenuManager.instance only when the button is clicked.
        MainMenu();
        Menu coop = AddMenu("CoOp");
        // Central already holds three buttons, so Co-op becomes its fourth child at y −200.
        AddButton(GameObject.Find("Central").transform, "Co-op", () => MenuManager.instance.ShowMenu(coop));
        Transform panel = Child(coop.transform, "Panel").transform;
        GameObject players = Child(panel, "Players");
        CoOpPlayerSelected[] slots = Enumerable.Range(1, 4).Select(p => Child(players.transform, "P" + p).AddComponent<CoOpPlayerSelected>()).ToArray();
        for (int p = 0; p < 4; p++)
        {
            for (int c = 0; c < 4; c++)
                Child(slots[p].transform, c.ToString()).SetActive(false);
            slots[p].playerNumber = p + 1;
            // nextSelect chains P1 to P2 to P3 to P4, and P4's is null.
            slots[p].nextSelect = p < 3 ? slots[p + 1] : null;
        }
        players.AddComponent<CoOpPlayers>();
        GameObject levels = Child(panel, "Levels"), scrolled = Child(levels.transform, "scrolled");
        CoOpLevelSelect up = null;
        foreach (string level in new[] { "coop_1", "coop_2" })
        {
            var entry = Child(scrolled.transform, level).AddComponent<CoOpLevelSelect>();
            Child(entry.transform, "selected").SetActive(false);
            entry.levelName = level;
            // The assignment sets upSelect before the test: coop_1 gets none, and coop_2 gets
            // coop_1, which in turn gets coop_2 as its downSelect.
            if ((entry.upSelect = up) != null)
                up.downSelect = entry;
            up = entry;
        }
        levels.AddComponent<CoOpLevels>();
    }

    /// <summary>A co-op level: ground, coins, a revive box, the co-op HUD, the respawn points where the party spawns (a prefab for each
    /// character, with its cloner) and the exit: the quiet one keeps the loot for the next level, the other saves the run.</summary>
    public static void CoOpLevel(string nextLevel, bool quiet)
    {
        // The cloner prefab gets its SpriteRenderer after Engine.Prefab; the pool holds 2 of it.
        GameObject cloner = Engine.Prefab(new GameObject("cloner"));
        cloner.AddComponent<SpriteRenderer>();
        new GameObject("PoolManager").AddComponent<PoolManager>().items = Equipment.Pool().Concat(new[] { new PoolManager.PoolItem { prefab = cloner, count = 2 } }).ToArray();
        var hud = new GameObject("GUI");
        Label(hud.transform, "UI_Cash");
        for (int p = 1; p <= 4; p++)
        {
            // HUD entries "1" to "4" each get a "cloner" child and a "die" child, both starting
            // inactive.
            GameObject player = Child(hud.transform, p.ToString());
            Child(player.transform, "cloner").SetActive(false);
            Child(player.transform, "die").SetActive(false);
        }
        // Written out in full to pick the co-op GameUI type, not the UIPlayersManager used in
        // MultiplayerMenu.
        hud.AddComponent<Calretro.Game.Gui.CoOp.GameUI.UIPlayersManager>();
        Ground("Ground", new Vector2(10f, -0.5f), new Vector2(40f, 1f));
        Coin(new Vector2(3f, 0.8f), 1);
        Coin(new Vector2(5f, 0.8f), 2);
        Equipment.Pickup<BoxResurrection>(new Vector2(2f, 0.8f));
        var respawn = new GameObject("Respawn");
        for (int i = 1; i <= 4; i++)
            Child(respawn.transform, i.ToString()).transform.position = new Vector3(2f * i - 8f, 0.8f, 0f);
        var r = respawn.AddComponent<Respawn>();
        r.isCoOp = true;
        r.multiPlayers = Enumerable.Range(0, 4).Select(i => CoOpPlayer(i, cloner)).ToArray();
        // AddComponent with a Type returns a Component, and the cast needs both exit types to be
        // TeleBetweenLevels.
        var exit = (TeleBetweenLevels)new GameObject("Exit").AddComponent(quiet ? typeof(TeleBtwQuietCoOp) : typeof(TeleBetweenLevelsCoOp));
        exit.transform.position = new Vector2(24f, 0.8f);
        exit.area = new Vector2(1f, 2f);
        exit.nextSceneName = nextLevel;
        // The fade is an Animator on the exit itself, where Level uses the result screen's.
        exit.fade = exit.gameObject.AddComponent<Animator>();
    }

    /// <summary>A character of co-op as its prefab holds it: the player with the cloner that revives a dead one of the party.</summary>
    private static GameObject CoOpPlayer(int id, GameObject cloner)
    {
        Guy guy = Player(Vector2.zero);
        guy.name = "Guy " + id;
        // The resurrector's "views" child holds "loaded" and "used", both starting inactive.
        GameObject resurrector = Child(guy.transform, "resurrector"), views = Child(resurrector.transform, "views");
        Child(views.transform, "loaded").SetActive(false);
        Child(views.transform, "used").SetActive(false);
        resurrector.AddComponent<Resurrector>().clonerUnit = cloner;
        return Engine.Prefab(guy.gameObject);
    }

    #endregion

    /// <summary>A clip of four blank frames: the art is missing.</summary>
    private static AnimSprite.Clip Clip(string name, bool loop)
    {
        // frameTime is left at its default.
        return new AnimSprite.Clip { name = name, loop = loop, frames = Enumerable.Range(0, 4).Select(i => new AnimSprite.Frame()).ToArray() };
    }

    public static Menu AddMenu(string name)
    {
        var go = new GameObject(name);
        // The Animator and CanvasGroup are added before Menu.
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
        // childCount already counts the new button, so the first child lands at −50, the second at
        // −100, and so on.
        go.transform.localPosition = new Vector3(0f, -50f * parent.childCount, 0f);
        go.AddComponent<Image>();
        var button = go.AddComponent<Button>();
        // With a null action no listener is added; callers hook theirs up afterwards.
        if (onClick != null)
            button.onClick.AddListener(onClick);
        return button;
    }
}
