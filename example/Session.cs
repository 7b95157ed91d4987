using System;
using System.Globalization;
using UnityEngine;

// The host: owns the scene on screen, runs its frames at a fixed step and turns typed commands into the player's
// input and the scene buttons' presses, as Unity's player would.
public class Session
{
    public const float FrameTime = 1f / 30;
    public const float Settle = 1.5f;

    public GameScene Game { get; private set; }
    public DnsScene Dns { get; private set; }

    public Session(string dataPath)
    {
        if (dataPath != null) Application.persistentDataPath = dataPath;
    }

    public void Frames(int count)
    {
        for (int i = 0; i < count; i++) Engine.Step(FrameTime);
    }

    public void Wait(float seconds) => Frames((int)Math.Round(seconds / FrameTime));

    /// <summary>Puts the mouse over a world point for the next frame, its button held or not.</summary>
    public void Mouse(Vector3 world, bool held)
    {
        Input.mousePosition = Camera.main.WorldToScreenPoint(world);
        Input.SetMouseButton(held);
    }

    /// <summary>Presses and releases the mouse over a world point.</summary>
    public void Click(Vector3 world)
    {
        Mouse(world, true);
        Frames(1);
        Mouse(world, false);
        Frames(1);
    }

    public static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    // The commands that take arguments, in their forms from the README.
    static readonly string[] Forms = { "wait S", "click N (N: a grid of the board on screen)", "pole N (N: a grid of the board on screen)",
        "sky [N]", "gems N", "attack X Y", "fire2 N", "prefab N", "contact X Y Z" };

    /// <summary>Runs one command and answers what the screen shows after it.</summary>
    public string Run(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return Screen();
        try { return Command(words, line); }
        catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentException || e is IndexOutOfRangeException)
        {
            string form = Array.Find(Forms, f => f.StartsWith(words[0] + " "));
            if (form == null) throw;
            return "expects: " + form;
        }
    }

    string Command(string[] words, string line)
    {
        switch (words[0])
        {
            case "scene":
                Engine.Reset();
                Game = null;
                Dns = null;
                if (words.Length > 1 && words[1] == "game") Game = GameScene.Build();
                else if (words.Length > 1 && (words[1] == "dns" || words[1] == "dns-old")) Dns = DnsScene.Build(words[1] == "dns-old");
                else return "scenes: game, dns, dns-old";
                Wait(Settle);
                break;
            case "wait":
                Wait(words.Length > 1 ? Number(words[1]) : Settle);
                break;
            case "show":
                break;
            case "quit":
                Engine.Reset();
                Game = null;
                Dns = null;
                return "closed";
            default:
                bool known = Game != null ? Game.Command(this, words) : Dns != null && Dns.Command(this, words);
                if (!known) return "unknown command: " + line.Trim();
                break;
        }
        return Screen();
    }

    public string Screen() => Game != null ? Game.Screen() : Dns != null ? Dns.Screen() : "no scene";
}
