using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the example's scenes in the stand-in host the way a player does.</summary>
static class Play
{
    public static readonly string Data = Directory.CreateTempSubdirectory("bullet-hell-").FullName + "/";
    public static string SaveFile => Data + "savedDatas.data";

    static Play()
    {
        Application.persistentDataPath = Data;
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Scenes.Register();
    }

    /// <summary>The statics a fresh start has: no profile, nothing saved, no cheat, solo, no input held.</summary>
    public static void Fresh()
    {
        (GameManager.difficulty, GameManager.savedLoop, GameManager.savedLives, GameManager.bestPattern) = (10, -1, -1, -1);
        (GameManager.loadPatternStart, GameManager.profileNumber, GameManager.savedTime) = (-1, -1, 0);
        (GameManager.godmode, GameManager.coop, GameManager.loadGame, GameManager.skipFirstPattern, GameManager.usedGodMode) = (false, false, false, false, false);
        Player.inputs = new string[2];
        ProfilesDatas.profilesDatas = new ProfileInfos[3];
        ProfileInfos.currentInstance = null;
        typeof(Menu).GetField("page", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 1);
        if (SoundManager.GetInstance()) SoundManager.GetInstance().kpopmode = false;
        foreach (string who in new[] { "solo", "coop keyboard 1", "coop keyboard 2" })
            foreach (string axis in new[] { "Horizontal", "Vertical", "Focus" }) Host.Hold(axis + " player " + who, 0);
        File.Delete(SaveFile);
    }

    public static void Load(string scene)
    {
        Host.Load(scene);
        Host.Frame();
    }

    /// <summary>Fresh statics with the profile "Tester" chosen in slot 1, as the profile screen leaves them.</summary>
    public static void Profile()
    {
        Fresh();
        GameManager.profileNumber = 0;
        ProfileInfos.currentInstance = ProfileInfos.blankProfile("Tester");
        ProfileInfos.currentInstance.LoadProfile();
    }

    /// <summary>Quits, forgets the profiles held in memory and starts again at the profile screen, which reads the save file.</summary>
    public static void Restart()
    {
        Host.Quit();
        ProfilesDatas.profilesDatas = new ProfileInfos[3];
        Load("ProfilesMenu");
    }

    public static void Menu()
    {
        Profile();
        Load("Menu");
    }

    /// <summary>Loads the Game; setup runs after Awake and before Start, where the scene's inspector values and the menu's statics are read.</summary>
    public static GameManager Game(Action<GameManager> setup = null, int difficulty = 0)
    {
        Profile();
        GameManager.difficulty = difficulty;
        Host.Load("Game");
        GameManager gm = GameManager.GetInstance();
        setup?.Invoke(gm);
        Host.Frame();
        return gm;
    }

    /// <summary>Continues, from the Menu, a run saved at that loop, with god mode on.</summary>
    public static GameManager Continue(int loop, int lives, int difficulty = 0)
    {
        Profile();
        (ProfileInfos.currentInstance.currLoop, ProfileInfos.currentInstance.lives) = (loop, lives);
        ProfileInfos.currentInstance.LoadProfile();
        (GameManager.difficulty, GameManager.godmode) = (difficulty, true);
        Load("Menu");
        Run("click Continue", "frames 1", "press Submit", "frames 1");
        return GameManager.GetInstance();
    }

    /// <summary>Starts a training pattern from the Menu, turning its pages.</summary>
    public static GameManager Training(int pattern)
    {
        Run("click Training");
        for (int page = 1; page <= (pattern - 1) / 10; page++) Run("click Next");
        Run("click " + pattern, "frames 1", "press Submit", "frames 1");
        return GameManager.GetInstance();
    }

    public static string Run(params string[] lines)
    {
        var output = new StringWriter();
        foreach (string line in lines) Shell.Run(line, output);
        return output.ToString();
    }

    public static string[] Screen => Run("show").Split('\n');
    public static void Shows(string line) => Assert.Contains(line, Screen);
    public static string Selected => EventSystem.current.currentSelectedGameObject?.name;
    public static bool Active(string name) => Host.Live<Transform>().Any(t => t.name == name);
    public static string[] Texts(string name) => Host.Live<Text>().Where(t => t.enabled && t.name == name).Select(t => t.text).ToArray();
    public static T Find<T>(string name) where T : Component => Host.Live<T>().Single(c => c.name == name);

    /// <summary>Runs frames until the condition holds, at most a limit.</summary>
    public static void Until(Func<bool> condition, int limit = 600)
    {
        for (int i = 0; i < limit && !condition(); i++) Host.Frame();
        Assert.True(condition());
    }
}
