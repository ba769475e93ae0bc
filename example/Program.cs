// The start: does the engine's part where Unity would load the first scene. It registers a builder for each
// scene, loads the boot scene, steps frames, clicks the menu's buttons as a player would and prints what the game did.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Calretro.Game.Fx;
using Calretro.Game.Gui;
using Calretro.Game.Inputs;
using Calretro.Game.SaveDatas.Map;
using Calretro.Game.Units.Player;

public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        UnityEngine.Object.DontDestroyOnLoad(new GameObject("SceneLog").AddComponent<SceneLog>());
        FxLoaderView.LoadScene("boot");
        Host.Run(1.5f);
        var keyboard = InputControl.instance.keyboardFirst;
        Console.WriteLine("controls loaded: " + InputControl.instance.keyboardsCount + " keyboards, the first moves with "
            + keyboard.KeyLeft + "/" + keyboard.KeyRight + " and jumps with " + keyboard.KeyJump);

        Host.Press(KeyCode.DownArrow);
        Host.Press(KeyCode.Return);
        Host.Press(KeyCode.Escape);
        Host.Click("Campaign");
        Host.Click("Back");
        Host.Click("Options");
        Host.Click("Back");
        Host.Click("Campaign");
        Host.Click("Level 1");
        Host.Run(1.5f);

        Host.Hold(KeyCode.RightArrow, 1.2f);
        Host.Press(KeyCode.Z);
        Host.Run(1f);
        Host.Hold(KeyCode.RightArrow, 3.5f);
        Host.Run(1f);
        Console.WriteLine("result: coins " + Host.Text("Completed/cash/count") + ", blueprints " + Host.Text("Completed/blueprints/count")
            + "; saved record of level_1: " + MapManager.instance.GetLevel("level_1").coins + " coins");
        Host.Click("Continue");
        Host.Run(1f);
        Console.WriteLine("saved record of level_1: " + MapManager.instance.GetLevel("level_1").coins + " coins");

        Host.Press(KeyCode.F5);
        Host.Run(0.1f);
    }
}

/// <summary>Prints each scene that the engine loads: a persistent object of the start's own, told by the engine's message.</summary>
public class SceneLog : MonoBehaviour
{
    public void OnLevelWasLoaded(int level)
    {
        Console.WriteLine("scene loaded: " + Application.loadedLevelName);
    }
}

/// <summary>The host's side of a player: frames, animation states that the scenes' controllers would reach, clicks and keys.</summary>
public static class Host
{
    private static string shownMenu, shownClip;
    private static GameObject shownSelection;
    private static int shownCoins;

    /// <summary>Steps frames for the given seconds, printing each change of the open menu.</summary>
    public static void Run(float seconds)
    {
        for (float t = 0f; t < seconds; t += Engine.frameTime)
        {
            PlayControllers();
            Engine.Step();
            string menu = string.Join(", ", UnityEngine.Object.FindObjectsOfType<Menu>().Where(m => m.IsOpen).Select(m => m.name));
            if (menu != shownMenu && menu != "")
                Console.WriteLine("menu open: " + (shownMenu = menu));
            GameObject selected = EventSystem.current ? EventSystem.current.currentSelectedGameObject : null;
            if (selected != shownSelection && selected != null)
                Console.WriteLine("selected: " + (shownSelection = selected).name);
            Guy guy = UnityEngine.Object.FindObjectOfType<Guy>();
            if (guy != null && guy.mgAnims.CurrentClipName != shownClip)
                Console.WriteLine("clip: " + (shownClip = guy.mgAnims.CurrentClipName) + " at " + guy.transform.position);
            if (MapManager.instance != null && MapManager.instance.currentCollectedCoins != shownCoins)
                Console.WriteLine("coins: " + (shownCoins = MapManager.instance.currentCollectedCoins));
        }
    }

    /// <summary>Plays the states that the menus' animation controllers reach from their parameters.</summary>
    public static void PlayControllers()
    {
        foreach (Animator a in UnityEngine.Object.FindObjectsOfType<Animator>())
        {
            AnimatorStateInfo state = a.GetCurrentAnimatorStateInfo(0);
            if (a.GetBool("Guy_Completed"))
                a.Play("Fade_complete_wait");
            else if (a.GetBool("Guy_Into_Teleport"))
                a.Play("Fade_skip_wait");
            else if (state.IsName("Fade_complete_wait") || state.IsName("Fade_complete_out"))
                a.Play("Fade_complete_out");
            else
                a.Play(a.GetBool("start") ? "fade_in_menu_on" : a.GetBool("IsOpen") ? "Open" : "Closed");
        }
    }

    /// <summary>Clicks the button of the open menu that bears this name.</summary>
    public static void Click(string name)
    {
        Button button = UnityEngine.Object.FindObjectsOfType<Button>().First(b => b.name == name && (b.GetComponentInParent<Menu>() == null || b.GetComponentInParent<Menu>().IsOpen));
        Console.WriteLine("click " + name);
        ExecuteEvents.Execute(button.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        Run(0.5f);
    }

    /// <summary>The text shown by the object at this path.</summary>
    public static string Text(string path)
    {
        return GameObject.Find(path).GetComponent<Text>().text;
    }

    /// <summary>Holds a key down for the given seconds.</summary>
    public static void Hold(KeyCode key, float seconds)
    {
        Console.WriteLine("hold " + key);
        Engine.Press(key);
        Run(seconds);
        Engine.Release(key);
    }

    /// <summary>Presses and releases a key, then steps a little.</summary>
    public static void Press(KeyCode key)
    {
        Console.WriteLine("press " + key);
        Engine.Press(key);
        Run(0.1f);
        Engine.Release(key);
        Run(0.4f);
    }
}
