using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts as the start does, on a fresh engine with empty saved data: the menu scene
/// loaded, then typed commands, each followed by a frame.
/// </summary>
public abstract class Play
{
    protected Play()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId + ".json"));
        Environment.SetEnvironmentVariable("PLAYFAB_TITLE_DATA", null);
        Environment.SetEnvironmentVariable("UNITY_PLATFORM", null);
        Engine.Reset();
        PlayerPrefs.DeleteAll();
        Restart();
    }

    // A new run of the start on the same saved data.
    protected static void Restart()
    {
        Engine.Reset();
        Scenes.Register();
        Engine.LoadScene("menu");
        Engine.Frame();
    }

    // Runs the commands and answers what was logged meanwhile.
    protected static string Do(params string[] commands)
    {
        TextWriter console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            foreach (string command in commands)
            {
                Program.Run(command);
                Engine.Frame();
            }
        }
        finally
        {
            Console.SetOut(console);
        }
        return log.ToString();
    }

    protected static T One<T>(int n = 0) where T : Object { return Object.FindObjectsOfType<T>()[n]; }
    protected static string Text(string name) { return Object.FindObjectsOfType<Text>().First(t => t.name == name).text; }
    protected static bool Shown(string name) { return GameObject.Find(name) != null; }

    // From the look wizard to the gear panel, as a male.
    protected static void ToGear() { Do(Enumerable.Repeat("click UIPanelSkin.OnNext", 5).ToArray()); }

    // Picks the item with that catalogue index in the group's tab, buying it when not bought.
    protected static string Equip(string group, int index)
    {
        int tab = ItemInfo.instance.groups.FindIndex(g => g.id == group);
        Do("click UIItemGroup#" + tab + ".OnClick");
        int cell = Array.FindIndex(Object.FindObjectsOfType<UIItem>(), c => c.textCount.text == index.ToString());
        bool buy = !ItemInfo.instance.groups[tab].items[index].isBuy;
        return Do("click UIItem#" + cell + ".OnClick", buy ? "click UIPanelBuy.OnBuy" : "");
    }

    // Equips the gear (the owned sword by default) and starts the game, alone in a new room.
    protected static void StartGame(params string[] gear)
    {
        PlayerPrefs.SetInt("money", 1000);
        ToGear();
        Equip("weapon", 0);
        foreach (string g in gear) Equip(g.Split(' ')[0], int.Parse(g.Split(' ')[1]));
        Do("type Ann", "click MenuScene.OnStart", "wait 0.2");
    }
}
