/*
 * Exercises the main menu by driving it through Play with the text commands a player's shell
 * takes, such as click, hover, press, type, slide and frames. After each step the tests check the
 * selected object, which named objects are live, the visible texts and the GameManager statics.
 * Each test starts from Play.Menu, which resets the statics to a fresh profile named Tester, loads
 * the Menu scene and runs one frame. The tests share static state, so they depend on Play turning
 * off parallel test runs for the whole assembly.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 7 to 16: the main menu.</summary>
public class MenuTests
{
    [Fact]
    public void NewGameOpensSoloAndCoop()
    {
        Play.Menu();
        // A first click opens the Solo/Coop choice and moves selection to Solo. A second click
        // closes it again and gives selection back to NewGame.
        Play.Run("click NewGame");
        Assert.Equal(("Solo", true, true), (Play.Selected, Play.Active("Solo"), Play.Active("Coop")));
        Play.Run("click NewGame");
        Assert.Equal(("NewGame", false, false), (Play.Selected, Play.Active("Solo"), Play.Active("Coop")));
        // Choosing Solo leaves GameManager.coop false and selects Easy, whose description reads
        // 100 lives.
        Play.Run("click NewGame", "click Solo", "frames 1");
        Assert.Equal(("Easy", false), (Play.Selected, GameManager.coop));
        Assert.Equal(new[] { "100 lives" }, Play.Texts("EasyDesc"));
        Play.Run("hover Hard");
        // Hovering another difficulty swaps the description: zero EasyDesc lines and exactly one
        // HardDesc line are left on screen.
        Assert.Equal((0, 1), (Play.Screen.Count(l => l.StartsWith("text EasyDesc")), Play.Screen.Count(l => l.StartsWith("text HardDesc"))));
        Play.Load("Menu");
        Play.Run("click NewGame");
        Assert.True(Play.Active("Solo"));
    }

    [Fact]
    public void CoopInputs()
    {
        // Each coop button name maps to the pair of input names expected in Player.inputs[0] and
        // Player.inputs[1].
        var choices = new Dictionary<string, (string, string)>
        {
            ["Keyboard1Keyboard2"] = ("coop keyboard 1", "coop keyboard 2"),
            ["KeyboardGamepad1"] = ("coop keyboard", "coop gamepad 1"),
            ["Gamepad1Keyboard"] = ("coop gamepad 1", "coop keyboard"),
            ["Gamepad1Gamepad2"] = ("coop gamepad 1", "coop gamepad 2"),
        };
        Play.Menu();
        foreach (var (button, inputs) in choices)
        {
            Play.Run("click NewGame", "click Coop", "click " + button);
            Assert.Equal((inputs, true, "Easy"), ((Player.inputs[0], Player.inputs[1]), GameManager.coop, Play.Selected));
            // The loop relies on Cancel returning to the main buttons, so the next iteration's
            // click NewGame finds its target.
            Play.Run("press Cancel");
        }
    }

    [Fact]
    public void LaunchAtDifficulty()
    {
        Play.Menu();
        Play.Run("click NewGame", "click Solo", "click Easy");
        // After 30 frames the scene is still Menu and LoadingSliderFake has replaced the slider
        // with a press-key prompt. Only Submit makes Game the active scene.
        Play.Shows("slider LoadingSlider 0.00");
        Play.Run("frames 30");
        Assert.Equal(("Menu", false, true), (Host.activeScene, Play.Active("LoadingSlider"), Play.Active("LoadingSliderFake")));
        Play.Shows("text PressKey: Press any key");
        Play.Run("press Submit", "frames 1");
        Assert.Equal("Game", Host.activeScene);
        Play.Shows("text Lives: 100");
    }

    [Fact]
    public void ContinueSavedLoop()
    {
        Play.Menu();
        // With savedLoop -1 from Play.Fresh, Continue can't be clicked. Run returns the shell's
        // error text instead of throwing.
        Assert.Contains("no active click target named Continue", Play.Run("click Continue"));
        Assert.False(Play.Active("PanelLoadScreen"));
        // A run saved at loop 1 with 42 lives shows loop 3 of 100, and the lives are padded to
        // three digits as 042.
        Play.Continue(1, 42);
        Play.Shows("text LoopNbr: 3 / 100");
        Play.Shows("text Lives: 042");
    }

    [Fact]
    public void NewGameAfterContinueGetsDifficultyLives()
    {
        Play.Menu();
        (GameManager.savedLoop, GameManager.savedLives) = (0, 1);
        Play.Load("Menu");
        Play.Run("click Continue", "frames 1", "press Submit", "frames 1", "hold Horizontal player solo -1", "frames 40", "hold Horizontal player solo 0");
        Play.Until(() => Play.Active("PanelGameOver"));
        Play.Run("click BackToMenu", "frames 1", "click NewGame", "click Solo", "click Easy", "frames 1", "press Submit", "frames 1");
        // The new Easy game must start at 100 lives, not at the 1 life carried over from the
        // continued run.
        Play.Shows("text Lives: 100");
    }

    /// <summary>
    /// Pattern buttons are the live Buttons whose names parse as integers, in Host.Live order.
    /// </summary>
    static string[] PatternButtons() => Host.Live<Button>().Select(b => b.name).Where(n => int.TryParse(n, out _)).ToArray();

    [Fact]
    public void Training()
    {
        Play.Menu();
        Play.Run("click Training");
        // With bestPattern -1, Training shows only the no-pattern alert, and Back is selected.
        Assert.Equal(("Back", true), (Play.Selected, Play.Active("AlerteNoPattern")));
        Play.Run("click Back");
        // As an Easy game leaves them, whose lives a practice start doesn't take.
        (GameManager.bestPattern, GameManager.difficulty) = (12, 0);
        Play.Load("Menu");
        Play.Run("click Training");
        // bestPattern 12 shows patterns ten to a page. Page one holds 1 to 10 and has only Next;
        // page two holds 11 and 12.
        Assert.Equal(Enumerable.Range(1, 10).Select(i => i.ToString()), PatternButtons());
        Assert.Equal((false, true), (Play.Active("Previous"), Play.Active("Next")));
        Play.Run("click Next");
        Assert.Equal(new[] { "11", "12" }, PatternButtons());
        Assert.Equal((true, "Next"), (Play.Active("Previous"), Play.Selected));
        GameManager.godmode = true;
        Play.Run("click Previous", "click 2", "frames 1", "press Submit", "frames 1");
        Play.Shows("text Lives: 001");
        Play.Shows("text PatternName: Fan");
        Play.Until(() => Host.activeScene == "Menu");
        GameManager.bestPattern = 100;
        Play.Load("Menu");
        // Play.Training(100) clicks Next (100 - 1) / 10 = 9 times to reach page ten, then starts
        // pattern 100.
        Play.Training(100);
        Assert.Equal(new[] { "100 / 100", "Finale" }, new[] { "LoopNbr", "PatternName" }.Select(n => Play.Texts(n).Single()));
    }

    [Fact]
    public void SettingsVolumes()
    {
        Play.Menu();
        Play.Run("click Settings");
        Assert.Equal("Master", Play.Selected);
        // Music 0.5 times master 0.5 gives 0.25, and sfx 0.4 times 0.5 gives 0.2. Moving the Sfx
        // slider plays the boss damage clip.
        Play.Run("slide Master 0.5", "slide Music 0.5", "slide Sfx 0.4");
        SoundManager sound = SoundManager.GetInstance();
        Assert.Equal((0.25f, 0.2f, "boss damage"), (sound.BGM.volume, sound.SFX.volume, sound.SFX.clip.name));
        // The sliders go back to 1 because Play.Fresh resets only kpopmode on the SoundManager,
        // and later tests share it.
        Play.Run("slide Master 1", "slide Music 1", "slide Sfx 1");
    }

    [Fact]
    public void CheatCodes()
    {
        Play.Menu();
        Play.Run("click Settings");
        Play.Shows("toggle GodMode off (not interactable)");
        Play.Run("type okhand", "click GodMode");
        Assert.True(GameManager.godmode);
        // Each kpoplul toggles the menu music, first to the kpop clip and then back.
        Play.Run("type kpoplul");
        Assert.Equal("kpop menu music", SoundManager.GetInstance().BGM.clip.name);
        Play.Run("type kpoplul");
        Assert.Equal("menu music", SoundManager.GetInstance().BGM.clip.name);

        // At difficulty 10, with the first pattern test skipped and god mode on, 360 frames leave
        // 3 lives and mark the profile as having used god mode.
        GameManager gm = Play.Game(g => (g.skipFirstPatternTest, GameManager.godmode) = (true, true), difficulty: 10);
        Play.Run("frames 360");
        Assert.Equal((3, true), (gm.lives, ProfileInfos.currentInstance.godModeUsed));
    }

    [Fact]
    public void CheatCodeBufferWithWrongSeventhLetter()
    {
        Play.Menu();
        // kpoplux has a wrong seventh letter. The buffer must still accept okhand typed right
        // after it and unlock the toggle.
        Play.Run("type kpoplux", "type okhand");
        Assert.True(Object.FindObjectOfType<Menu>().godModeToggle.interactable);
        Play.Run("click NewGame", "click Solo", "press Cancel");
        Assert.Equal(("NewGame", false), (Play.Selected, Play.Active("Solo")));
    }

    [Fact]
    public void CreditsBackAndCancel()
    {
        Play.Menu();
        Play.Run("click Credits");
        Assert.Equal(("Back", false), (Play.Selected, Play.Active("MenuGroup")));
        Play.Shows("text CreditsText: A bullet hell made with Unity");
        Play.Run("click Back");
        Assert.Equal(("NewGame", true, false), (Play.Selected, Play.Active("MenuGroup"), Play.Active("CreditsGroup")));
        // Settings is opened while the NewGame choice is open. Cancel closes both and leaves
        // NewGame selected.
        Play.Run("click NewGame", "click Settings", "press Cancel");
        Assert.Equal(("NewGame", false, false), (Play.Selected, Play.Active("SettingsGroup"), Play.Active("Solo")));
    }

    [Fact]
    public void QuitToProfiles()
    {
        Play.Menu();
        Play.Run("click Quit", "frames 1");
        // Quit writes the save file and goes to the profile screen, where Tester is in the first
        // slot.
        Assert.Equal(("ProfilesMenu", true), (Host.activeScene, File.Exists(Play.SaveFile)));
        Assert.Equal("Tester", Play.Texts("ProfileName")[0]);
    }

    [Fact]
    public void HoverSelects()
    {
        Play.Menu();
        Play.Run("hover Training");
        Assert.Equal("Training", Play.Selected);
        Play.Run("hover Credits");
        Assert.Equal("Credits", Play.Selected);
    }
}
