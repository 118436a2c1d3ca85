/*
 * Exercises the profile screen and the save file. Tests fill ProfilesDatas.profilesDatas slots or
 * type names into the ProfilesMenu scene through Play. They then check the names shown, the
 * GameManager statics that get loaded, and what survives a restart that reads the file again.
 * Session runs the example program as its own process with commands on standard input, so saving
 * and quitting are checked across real program starts. Each in-process test begins with
 * Play.Fresh, which clears the three slots, resets the statics and deletes the save file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 1 to 6: the profile screen and the save file.</summary>
public class ProfileTests
{
    [Fact]
    public void ListProfiles()
    {
        Play.Fresh();
        // The arguments come in the order ChooseSavedProfile reads them back: name, saved loop,
        // best pattern, saved lives, saved time, god mode used, inputs, coop.
        ProfilesDatas.profilesDatas[0] = new ProfileInfos("Ann", 1, 3, 42, 10, false, null, false);
        ProfilesDatas.profilesDatas[2] = new ProfileInfos("Bob", -1, -1, -1, 0, false, null, false);
        Play.Load("ProfilesMenu");
        Assert.Equal(new[] { "Ann", "Create Profile", "Bob" }, Play.Texts("ProfileName"));
        // Ann's best pattern 3 shows as 3 and picks the Spiral thumbnail. Bob's -1 shows as 0, and
        // the empty middle slot shows nothing.
        Assert.Equal(new[] { "3", "", "0" }, Play.Texts("BestLoop"));
        Assert.Equal("3.Spiral", Play.Find<Image>("Thumbnail").sprite.name);
    }

    [Fact]
    public void CreateProfile()
    {
        Play.Fresh();
        Play.Load("ProfilesMenu");
        // Submit on Al alone stays on the profile screen. Typing appends to the field, so ice
        // completes Alice, which is accepted.
        Play.Run("click Profile2", "type Al", "press Submit");
        Assert.Equal("ProfilesMenu", Host.activeScene);
        Play.Run("type ice", "press Submit", "frames 1");
        // Slot 2 gives profileNumber 1. A new profile has no best pattern, and Continue is shown
        // as not interactable.
        Assert.Equal(("Menu", "Alice", 1, -1), (Host.activeScene, ProfileInfos.currentInstance.profileName, GameManager.profileNumber, GameManager.bestPattern));
        Play.Shows("button Continue (not interactable)");
    }

    [Theory]
    [InlineData("Abcdefghijklmno", "Menu")]
    [InlineData("Abcdefghijklmnop", "ProfilesMenu")]
    [InlineData("Cafe\u0301", "ProfilesMenu")]
    public void CreateProfileNameRules(string name, string scene)
    {
        Play.Fresh();
        Play.Load("ProfilesMenu");
        Play.Run("click Profile1", "type " + name, "click Create");
        Assert.Equal(scene, Host.activeScene);
    }

    [Fact]
    public void ChooseSavedProfile()
    {
        Play.Fresh();
        ProfilesDatas.profilesDatas[0] = new ProfileInfos("Ann", -1, 2, -1, 0, false, null, false);
        ProfilesDatas.profilesDatas[1] = new ProfileInfos("Cid", 1, 4, 42, 30, true, new[] { "coop keyboard 1", "coop keyboard 2" }, true);
        Play.Load("ProfilesMenu");
        Play.Run("click Profile2", "click Continue");
        Assert.Equal(("Menu", 1, 4, 42, 30f), (Host.activeScene, GameManager.savedLoop, GameManager.bestPattern, GameManager.savedLives, GameManager.savedTime));
        Assert.Equal((true, true, "coop keyboard 2"), (GameManager.usedGodMode, GameManager.coop, Player.inputs[1]));
        Assert.True(Play.Active("PanelLoadScreen"));
    }

    [Fact]
    public void DeleteProfile()
    {
        Play.Fresh();
        ProfilesDatas.profilesDatas[0] = new ProfileInfos("Ann", -1, 2, -1, 0, false, null, false);
        ProfilesDatas.profilesDatas[1] = new ProfileInfos("Bob", -1, 5, -1, 0, false, null, false);
        Play.Load("ProfilesMenu");
        // Quitting the Menu returns to the profile screen, where Delete1 empties the first slot.
        Play.Run("click Profile1", "click Quit", "frames 1", "click Delete1");
        Assert.Equal(new[] { "Create Profile", "Bob", "Create Profile" }, Play.Texts("ProfileName"));
        Assert.False(Play.Active("Thumbnail") && Play.Find<Image>("Thumbnail").transform.parent.name == "Profile1");
        // Restart clears the slots in memory and reads the file again, so the deletion must have
        // been written.
        Play.Restart();
        Assert.Equal(new[] { "Create Profile", "Bob", "Create Profile" }, Play.Texts("ProfileName"));

        // An empty slot left with Back stays empty.
        Play.Run("click Profile2", "click Quit", "frames 1", "click Profile3", "click Back");
        Play.Restart();
        Assert.Equal(new[] { "Create Profile", "Bob", "Create Profile" }, Play.Texts("ProfileName"));
    }

    /// <summary>Runs the example program with typed commands; the input stays open, so only the game can end it.</summary>
    static string Session(string home, string commands)
    {
        // XDG_DATA_HOME points the program's data at a temporary home, and the save file is then
        // expected under BulletHell in it.
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll"))
        { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
        start.Environment["XDG_DATA_HOME"] = home;
        using Process program = Process.Start(start);
        // Standard error and standard output are both drained while the test waits, so a full pipe
        // can't block the program.
        program.BeginErrorReadLine();
        Task<string> output = program.StandardOutput.ReadToEndAsync();
        program.StandardInput.Write(commands);
        program.StandardInput.Flush();
        // The program gets 60 seconds. If it hasn't ended by then, it is killed before the
        // assertion fails.
        bool ended = program.WaitForExit(60000);
        if (!ended) program.Kill();
        Assert.True(ended, "the program did not end");
        return output.Result;
    }

    [Fact]
    public void QuitFromProfileScreen()
    {
        string home = Directory.CreateTempSubdirectory("bullet-hell-home-").FullName;
        // The second Quit, given on the profile screen, ends the program. A second session started
        // on the same home must then show Dana.
        Session(home, "click Profile1\ntype Dana\npress Submit\nframes 1\nclick Quit\nframes 1\nclick Quit\n");
        Assert.Contains("text ProfileName: Dana", Session(home, "show\nclick Quit\n"));
        Assert.True(File.Exists(Path.Combine(home, "BulletHell", "savedDatas.data")));
        Directory.Delete(home, true);
    }

    [Fact]
    public void SaveFile()
    {
        Play.Fresh();
        Play.Load("ProfilesMenu");
        // Creating Eve and quitting the Menu writes the file. The slots are cleared before
        // reloading, so the screen can only get Eve from the file.
        Play.Run("click Profile3", "type Eve", "press Submit", "frames 1", "click Quit", "frames 1");
        ProfilesDatas.profilesDatas = new ProfileInfos[3];
        Play.Load("ProfilesMenu");
        Assert.Equal(new[] { "Create Profile", "Create Profile", "Eve" }, Play.Texts("ProfileName"));

        // A file of another type, or an empty one, is refused and the screen starts with empty slots.
        using (FileStream file = File.Create(Play.SaveFile)) new BinaryFormatter().Serialize(file, new System.Collections.Generic.List<string> { "Mallory" });
        // The slots are cleared again, so only the file decides what the screen shows.
        ProfilesDatas.profilesDatas = new ProfileInfos[3];
        Play.Load("ProfilesMenu");
        Assert.Equal(new[] { "Create Profile", "Create Profile", "Create Profile" }, Play.Texts("ProfileName"));
        File.Create(Play.SaveFile).Dispose();
        Play.Load("ProfilesMenu");
        Assert.Equal(new[] { "Create Profile", "Create Profile", "Create Profile" }, Play.Texts("ProfileName"));
    }
}
