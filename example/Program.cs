using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The start: registers the scenes, loads "menu", and runs one frame of the engine after each command
/// typed on standard input (see README). Debug output goes to standard output as it happens.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        Engine.LoadScene("menu");
        Engine.Frame();
        string line;
        while ((line = Console.ReadLine()) != null && Run(line.Trim()))
        {
            Engine.Frame();
        }
    }

    public static bool Run(string line)
    {
        string[] words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string arg = words.Length > 1 ? words[1] : string.Empty;
        string[] args = arg.Split(' ');
        try
        {
            switch (words.Length == 0 ? string.Empty : words[0])
            {
                case "": break;
                case "quit": return false;
                case "click": Click(args[0], args.Length > 1 ? arg.Substring(args[0].Length + 1) : null); break;
                case "key": Input.Press(Key(arg)); break;
                case "hold":
                    Input.Hold(Key(args[0]), true);
                    Engine.Run(Float(args[1]));
                    Input.Hold(Key(args[0]), false);
                    break;
                case "mouse": Input.SetMouse(new Vector3(Float(args[0]), Float(args[1]), 0f)); break;
                case "mousedown": Input.SetMouseButton(0, true); break;
                case "mouseup": Input.SetMouseButton(0, false); break;
                case "type": Object.FindObjectsOfType<InputField>().First().text = arg; break;
                case "slide": Object.FindObjectsOfType<Slider>().First().value = Float(arg); break;
                case "wait": Engine.Run(Float(arg)); break;
                case "join": Join(arg); break;
                case "hit": Hit(args[0], int.Parse(args[1])); break;
                case "leave": PhotonNetwork.LeaveOther(PhotonNetwork.PlayerList.First(p => p.NickName == arg)); break;
                case "show": Show(); break;
                default: Console.WriteLine("Unknown command: " + line); break;
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("Can't run \"" + line + "\": " + e.Message);
        }
        return true;
    }

    // Calls a public method on the n-th active component of that type, as a button's click does.
    static void Click(string target, string arg)
    {
        int dot = target.LastIndexOf('.'), hash = target.IndexOf('#');
        string typeName = target.Substring(0, hash >= 0 ? hash : dot);
        int n = hash >= 0 ? int.Parse(target.Substring(hash + 1, dot - hash - 1)) : 0;
        Component component = Object.FindObjectsOfType<Component>()
            .Where(c => c.GetType().Name == typeName && (!(c is Behaviour b) || b.enabled)).ElementAt(n);
        MethodInfo method = component.GetType().GetMethods().First(m => m.Name == target.Substring(dot + 1) && m.GetParameters().Length == (arg == null ? 0 : 1));
        object[] parameters = arg == null ? null : new object[] { method.GetParameters()[0].ParameterType == typeof(int) ? int.Parse(arg) : arg };
        Engine.Call(() => method.Invoke(component, parameters));
    }

    // Another player joins the room and, as its own client would, spawns its character with the
    // saved look, in its team by join order, at its team's spawn point.
    public static Player Join(string name)
    {
        Player player = PhotonNetwork.JoinOther(name);
        if (player == null) return null;
        int group = (PhotonNetwork.CurrentRoom.PlayerCount - 1) % 2;
        player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "group", group } });
        Transform point = UnitManager.instance.GetPoint(group);
        PhotonNetwork.InstantiateAs(player, "ModularCharacters", point.position - Vector3.up, point.rotation, new string[] { PlayerPrefs.GetString("unit_info1", null), group.ToString() });
        return player;
    }

    // That player's character hits yours, as its UnitController does on a hit: its PhotonView sends
    // the "Damage" RPC to the local player with the damage, its NickName and its UserId.
    static void Hit(string name, int damage)
    {
        Player player = PhotonNetwork.PlayerList.First(p => p.NickName == name);
        PhotonView view = UnitManager.instance.units.First(u => u.GetPlayer() == player).photonView;
        view.RPC("Damage", PhotonNetwork.LocalPlayer, damage, player.NickName, player.UserId);
    }

    static void Show()
    {
        foreach (Text text in Object.FindObjectsOfType<Text>().Where(t => t.enabled))
        {
            Console.WriteLine(text.transform.parent.name + "/" + text.name + ": " + text.text);
        }
        var panels = Object.FindObjectsOfType<Transform>().Select(t => t.name).Where(n => n.StartsWith("panel") || n.StartsWith("page"));
        Console.WriteLine("Panels: " + string.Join(", ", panels));
    }

    static KeyCode Key(string name) { return Enum.Parse<KeyCode>(name, true); }
    static float Float(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
}
