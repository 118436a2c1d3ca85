/*
 * xUnit tests that start the game through the Play helper (Game, Continue, Menu or Training),
 * drive it with scripted commands given to Play.Run or with Play.Until, then check positions,
 * headings, pools, HUD texts, sounds and saved profiles. Setup lambdas receive the GameManager and
 * also set statics such as GameManager.godmode, GameManager.coop, Player.inputs and
 * ProfileInfos.currentInstance fields, so outcomes depend on that shared state when each game
 * begins. Timing checks count frames and fit 60 frames per second. Yaw and Colour turn transforms
 * and zones into comparable numbers.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 17 to 30: the game.</summary>
public class GameTests
{
    /// <summary>
    /// Heading on the ground plane, clockwise from +z toward +x, kept in [0, 360): atan2(x, z)
    /// gives -90° for (-1, 0, 0), and adding 360 before the modulo makes it 270°.
    /// </summary>
    static float Yaw(Vector3 d) => (MathF.Atan2(d.x, d.z) * 180 / MathF.PI + 360) % 360;
    static float Yaw(Transform t) => Yaw(t.forward);
    /// <summary>
    /// The shield tests watch this material colour change from grey to green.
    /// </summary>
    static Color Colour(TriggerZone zone) => zone.GetComponent<Renderer>().material.color;

    [Fact]
    public void Move()
    {
        GameManager gm = Play.Game(g => GameManager.godmode = true);
        Transform one = gm.player[0];
        Assert.False(gm.player[1].gameObject.activeSelf);
        // A Horizontal value of 0.3 held for 10 frames must leave x at exactly 0, so an axis that
        // small gives no movement.
        Play.Run("hold Horizontal player solo 0.3", "frames 10");
        Assert.Equal(0, one.position.x);
        Play.Run("hold Horizontal player solo 1", "hold Vertical player solo 1", "frames 30");
        // With both axes at 1, 30 frames take x from 0 to 2.83.
        Assert.Equal((2.83f, -3.17f), (MathF.Round(one.position.x, 2), MathF.Round(one.position.z, 2)));
        // With Focus held and only Horizontal at 1, the next 30 frames add just 1.60 to x (2.83 to
        // 4.43).
        Play.Run("hold Vertical player solo 0", "hold Focus player solo 1", "frames 30", "hold Focus player solo 0");
        Assert.Equal(4.43f, one.position.x, 2);
        // At 2.83 per 30 frames, 300 frames would add about 28 to x, so ending between 15 and 15.5
        // (z between 8.5 and 9) means the player is stopped at an edge.
        Play.Run("hold Vertical player solo 1", "frames 300");
        Assert.InRange(one.position.x, 15, 15.5f);
        Assert.InRange(one.position.z, 8.5f, 9);

        gm = Play.Game(g => (GameManager.godmode, GameManager.coop, Player.inputs) = (true, true, new[] { "coop keyboard 1", "coop keyboard 2" }));
        // Only the second keyboard's axis is held, so player 0 must stay at x -2 while player 1
        // alone moves.
        Play.Run("hold Horizontal player coop keyboard 2 1", "frames 30");
        Assert.Equal((-2f, 6f), (gm.player[0].position.x, MathF.Round(gm.player[1].position.x, 2)));
    }

    [Fact]
    public void ShieldsPhase()
    {
        GameManager gm = Play.Game(g => (GameManager.godmode, GameManager.coop, Player.inputs) = (true, true, new[] { "coop keyboard 1", "coop keyboard 2" }));
        TriggerZone[] shields = gm.loops[0].triggers;
        Play.Run("hold Vertical player coop keyboard 1 1", "hold Vertical player coop keyboard 2 1", "frames 15",
            "hold Vertical player coop keyboard 1 0", "hold Vertical player coop keyboard 2 0",
            "hold Horizontal player coop keyboard 1 -1", "hold Horizontal player coop keyboard 2 -1", "frames 30",
            "hold Horizontal player coop keyboard 1 0", "frames 30", "hold Horizontal player coop keyboard 2 0");
        Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 0.1f), Colour(shields[0]));
        Play.Run("frames 200");
        // After 200 more frames the green channel is only 0.5 to 0.7 and the counter still reads 0
        // / 2, and 30 frames later the zone is full green and reads 1 / 2. Filling is therefore
        // gradual and counts only when complete.
        Assert.InRange(Colour(shields[0]).g, 0.5f, 0.7f);
        Play.Shows("text ShieldsNbr: 0 / 2");
        Play.Run("frames 30");
        Assert.Equal(new Color(0, 1, 0, 0.1f), Colour(shields[0]));
        Play.Shows("text ShieldsNbr: 1 / 2");
        Play.Run("hold Horizontal player coop keyboard 1 1", "hold Horizontal player coop keyboard 2 1", "frames 90",
            "hold Horizontal player coop keyboard 1 0", "hold Horizontal player coop keyboard 2 0", "frames 70");
        // With both zones filled the shield counter gives way to the remaining time and no bullets
        // exist yet. They must appear within the next 125 frames.
        Assert.Equal((false, true, 0), (Play.Active("ShieldsNbr"), Play.Active("RemainingTime"), Host.Live<Bullet>().Count()));
        Play.Run("frames 125");
        Assert.NotEmpty(Host.Live<Bullet>());

        gm = Play.Game(g => (g.currLoop, GameManager.godmode) = (1, true));
        Transform moving = gm.loops[1].triggers[0].transform;
        Play.Run("frames 160");
        // With precision 0 xUnit rounds x to a whole number, so the moving zone need only be
        // within about half a unit of 0 at both checks, 320 frames apart.
        Assert.Equal(0, moving.position.x, 0);
        Play.Run("frames 320");
        Assert.Equal(0, moving.position.x, 0);
    }

    [Fact]
    public void TimedPattern()
    {
        GameManager gm = Play.Game(g => (g.skipFirstPatternTest, GameManager.godmode) = (true, true));
        Play.Run("frames 60");
        float remaining = gm.rmngTime.value;
        Play.Run("frames 60");
        // 60 frames take one off the remaining time, which is why frames are read as sixtieths of
        // a second.
        Assert.Equal(remaining - 1, gm.rmngTime.value, 2);
        Play.Run("frames 365");
        // When the timer runs out its display hides, the boss-damage sound plays and the boss
        // leaves (0, 0, 7). 130 frames later loop 3, Spiral, has begun with the boss back.
        Assert.Equal((false, "boss damage"), (Play.Active("RemainingTime"), SoundManager.GetInstance().SFX.clip.name));
        Assert.NotEqual(new Vector3(0, 0, 7).ToString(), gm.Boss.position.ToString());
        Play.Run("frames 130");
        Play.Shows("text LoopNbr: 3 / 100");
        Play.Shows("text PatternName: Spiral");
        Assert.Equal(new Vector3(0, 0, 7).ToString(), gm.Boss.position.ToString());
    }

    [Fact]
    public void Emitters()
    {
        GameManager gm = Play.Game(g => (GameManager.godmode, g.loops[0].pattern.sources[0].moreInstantiations) = (true, new() { Vector3.zero, new Vector3(0, 0, 1) }));
        Bullet[] ring = Host.Live<Bullet>().ToArray();
        // Two instantiation points give 16 bullets but only 8 distinct headings, 22.5° and then
        // every 45° up to 22.5 + 45 × 7 = 337.5°.
        Assert.Equal(16, ring.Length);
        Assert.Equal(Enumerable.Range(0, 8).Select(i => 22.5f + 45 * i), ring.Select(b => MathF.Round(Yaw(b.transform), 1)).Distinct().OrderBy(a => a));
        Assert.Equal(("Base", new Color(1, 0.3f, 0.3f, 1)), (ring[0].sprite.sprite.name, ring[0].sprite.color));
        Play.Run("frames 88");
        int before = Host.Live<Bullet>().Count();
        Play.Run("frames 4");
        // Volleys 1.5 s apart are 90 frames, so the second volley of 16 must arrive in the 4
        // frames after frame 88.
        Assert.Equal(before + 16, Host.Live<Bullet>().Count());
        // Turned off and on again mid-wait, the emitter keeps one volley every 1.5 s.
        Play.Run("frames 45");
        gm.loops[0].pattern.sources[0].TurnOff();
        gm.loops[0].pattern.sources[0].TurnOn();
        float turnedOn = Time.time;
        Play.Run("frames 80");
        // Both pools are searched so that bullets already returned still count. 80 frames is under
        // one 90-frame period, so 16 means exactly one volley after TurnOn.
        Assert.Equal(16, gm.bulletPool.Concat(gm.bulletPoolActive).Count(b => b.GetComponent<Bullet>().creationTime >= turnedOn));

        gm = Play.Game(g => (g.currLoop, g.skipFirstPatternTest, GameManager.godmode) = (1, true, true));
        Play.Run("frames 122");
        Bullet[] arms = Host.Live<Bullet>().ToArray();
        Assert.Equal(4, arms.Length);
        // Differences between consecutive headings are taken modulo 360, and all three pairs must
        // be 90°. Headings 10, 100, 190 and 280 pass, but only if Host.Live lists them in that
        // order.
        Assert.Equal(3, arms.Select(b => Yaw(b.transform)).Zip(arms.Skip(1).Select(b => Yaw(b.transform)), (a, b) => MathF.Round((b - a + 360) % 360)).Count(d => d == 90));
        Assert.All(arms, b => Assert.IsType<PatternCreatorBurst>(b.GetComponent<PatternCreator>()));
        Play.Run("frames 40");
        Assert.Contains(Host.Live<Bullet>(), b => b.sprite.sprite.name == "Round2");
    }

    [Fact]
    public void BulletsMoveTurnScaleHomeStopAndEnd()
    {
        GameManager gm = Play.Continue(49, 100);
        // The bullet heading closest to 120° is followed through its whole life.
        Bullet bullet = Host.Live<Bullet>().OrderBy(b => MathF.Abs(Yaw(b.transform) - 120)).First();
        Play.Run("frames 30");
        // Thirty frames later it still heads 120° and lies 2.25 from (0, 0, 7), where TimedPattern
        // expects the boss to rest.
        Assert.Equal((120f, 2.25f), (MathF.Round(Yaw(bullet.transform)), MathF.Round((bullet.transform.position - new Vector3(0, 0, 7)).magnitude, 2)));
        Assert.InRange(bullet.transform.localScale.x, 0.3f, 0.35f);
        Play.Run("frames 35");
        Vector3 toPlayer = gm.player[0].position - bullet.transform.position;
        // Headings are compared in whole degrees, so after 35 more frames the bullet must point at
        // player 0.
        Assert.Equal(MathF.Round(Yaw(toPlayer)), MathF.Round(Yaw(bullet.transform)), 0);
        Play.Run("frames 100");
        Vector3 stopped = bullet.transform.position;
        Play.Run("frames 10");
        // Exact equality over 10 frames means the bullet has stopped, not merely slowed.
        Assert.Equal(stopped, bullet.transform.position);
        Play.Run("frames 140");
        Assert.False(bullet.gameObject.activeSelf);
        // Single with a predicate demands exactly one pool entry for this object, so an ended
        // bullet is returned once, never twice.
        Assert.Single(gm.bulletPool, b => b == bullet.gameObject);
    }

    [Fact]
    public void PoolStaysWholeWhenLifetimeEndsOffCamera()
    {
        GameManager gm = Play.Game(g => GameManager.godmode = true);
        GameObject go = gm.bulletPoolActive[0];
        go.GetComponent<Bullet>().lifetime = 0;
        // Lifetime 0, a spot 0.01 inside the right bound and a heading along +x make the bullet
        // expire and leave the bounds in the same frame, and the pool must still hold it exactly
        // once.
        go.transform.position = new Vector3(gm.boundRU.x - 0.01f, 0, 0);
        go.transform.rotation = Quaternion.Euler(0, 90, 0);
        Play.Run("frames 1");
        Assert.Single(gm.bulletPool, b => b == go);
    }

    [Fact]
    public void Lasers()
    {
        GameManager gm = Play.Game(g => (g.currLoop, GameManager.godmode) = (1, true));
        Play.Until(() => Host.Live<Laser>().Any(), 70);
        Laser laser = Host.Live<Laser>().First();
        LineRenderer caution = laser.GetComponent<LineRenderer>();
        FieldInfo progression = typeof(Laser).GetField("progression", BindingFlags.NonPublic | BindingFlags.Instance);
        Play.Run("frames 10");
        // progression is private and is read through reflection. Ten frames on it must lie between
        // 7 and 10.
        Assert.InRange((float)progression.GetValue(laser), 7, 10);
        Assert.Equal((0.15f, 0f), (caution.widthMultiplier, laser.collisionRay.widthMultiplier));
        Play.Run("frames 30");
        // Stepping Host.Frame twenty times and keeping the distinct caution widths shows them
        // switching between 0 and 0.15 and nothing else.
        var widths = Enumerable.Range(0, 20).Select(_ => { Host.Frame(); return caution.widthMultiplier; }).Distinct().OrderBy(w => w);
        Assert.Equal(new[] { 0f, 0.15f }, widths);
        Play.Run("frames 50");
        // Fifty frames later the caution line is 0.8 wide and the collision ray about 0.64. After
        // another 80 frames the laser is inactive and back in laserPool.
        Assert.Equal((0.8f, 0.64f), (caution.widthMultiplier, MathF.Round(laser.collisionRay.widthMultiplier, 2)));
        Play.Run("frames 80");
        Assert.False(laser.gameObject.activeSelf);
        Assert.Contains(laser.gameObject, gm.laserPool);
    }

    [Fact]
    public async Task ResetPatternEndsWithLiveLaser()
    {
        GameManager gm = Play.Game(g => (g.currLoop, g.loops[1].pattern.sources) = (1, new[] { g.loops[1].pattern.sources[1] }));
        Task play = Task.Run(() => Play.Until(() => gm.lives < 100));
        // WhenAny returns whichever task finishes first, so if no hit comes within 20 s of real
        // time the delay wins and Assert.Same fails instead of the test hanging.
        Assert.Same(play, await Task.WhenAny(play, Task.Delay(20000)));
        // Awaiting the finished task rethrows any exception from Play.Until.
        await play;
        // After the hit no laser stays active and three particle systems are live. Two frames on,
        // every live laser's ray has width 0.
        Assert.Equal((0, 3), (gm.laserPoolActive.Count, Host.Live<ParticleSystem>().Count()));
        Play.Run("frames 2");
        Assert.All(Host.Live<Laser>(), l => Assert.Equal(0, l.collisionRay.widthMultiplier));
    }

    [Fact]
    public void Hit()
    {
        GameManager gm = Play.Game(g => g.skipFirstPatternTest = true);
        Play.Until(() => gm.lives < 100);
        Assert.Equal((99, 0, false, "boom"), (gm.lives, gm.bulletPoolActive.Count, gm.player[0].gameObject.activeSelf, SoundManager.GetInstance().SFX.clip.name));
        Assert.NotEmpty(Host.Live<ParticleSystem>());
        Play.Shows("text Lives: 099");
        Play.Run("frames 31");
        // Thirty-one frames after the hit player 0 is active again at z -6 and the scene is still
        // Game.
        Assert.Equal((true, -6f, "Game"), (gm.player[0].gameObject.activeSelf, gm.player[0].position.z, Host.activeScene));
    }

    [Fact]
    public void GameOver()
    {
        GameManager gm = Play.Game(g => (g.skipFirstPatternTest, g.lives, ProfileInfos.currentInstance.currLoop) = (true, 1, 1), difficulty: 10);
        Play.Until(() => Play.Active("PanelGameOver"));
        // Game over selects TryAgain, records best pattern 2 in both the static and the profile,
        // and clears the profile's current loop to -1.
        Assert.Equal(("TryAgain", 2, 2, -1), (Play.Selected, GameManager.bestPattern, ProfileInfos.currentInstance.bestPattern, ProfileInfos.currentInstance.currLoop));
        Play.Run("frames 300");
        Assert.Equal(0.5f, SoundManager.GetInstance().BGM.pitch, 2);
        Play.Shows("text Lives: 000");
        Host.Quit();
        SaveLoad.Load();
        // After quitting and loading, the saved current loop and lives are both -1, so a lost game
        // leaves nothing to continue.
        Assert.Equal((-1, -1), (ProfilesDatas.profilesDatas[0].currLoop, ProfilesDatas.profilesDatas[0].lives));
        Play.Run("click TryAgain");
        GameManager again = GameManager.GetInstance();
        Assert.NotSame(gm, again);
        (again.skipFirstPatternTest, again.lives) = (true, 1);
        Play.Run("frames 1");
        Assert.False(Play.Active("PanelGameOver"));
        Play.Until(() => Play.Active("PanelGameOver"));
        Play.Run("click BackToMenu");
        Assert.Equal("Menu", Host.activeScene);
    }

    [Fact]
    public void FinalLoopAndVictory()
    {
        Play.Menu();
        (GameManager.bestPattern, GameManager.difficulty, GameManager.godmode, ProfileInfos.currentInstance.currLoop) = (100, 0, true, 5);
        Play.Load("Menu");
        GameManager gm = Play.Training(100);
        Play.Run("frames 200");
        Assert.Equal((true, false), (Play.Active("Storm"), Play.Active("Finale")));
        Play.Run("frames 200");
        Assert.Equal((false, true), (Play.Active("Storm"), Play.Active("Finale")));
        // In the finale some live bullet is outside bulletPoolActive.
        Assert.Contains(Host.Live<Bullet>(), b => !gm.bulletPoolActive.Contains(b.gameObject));
        Play.Run("frames 220");
        Assert.Equal(("BackVictory", 100, 100, -1), (Play.Selected, GameManager.bestPattern, ProfileInfos.currentInstance.bestPattern, ProfileInfos.currentInstance.currLoop));
        // 0h 0m 10s fits the 620 frames run since Training, about 10.3 s at 60 frames per second.
        Assert.Equal(new[] { "Easy", "0h 0m 10s", "1", "God mode was used" }, new[] { "DifficultyText", "TimeText", "LivesText", "GodModeText" }.Select(n => Play.Texts(n).Single()));
        string boss = gm.Boss.position.ToString();
        Play.Run("frames 60");
        Assert.NotEqual(boss, gm.Boss.position.ToString());
        Play.Restart();
        // Restarting saves current loop -1 and best pattern 100.
        Assert.Equal((-1, 100), (ProfilesDatas.profilesDatas[0].currLoop, ProfilesDatas.profilesDatas[0].bestPattern));
    }

    [Fact]
    public void ReloadSavesProgress()
    {
        Play.Game();
        Play.Run("frames 60", "press Reload", "frames 1");
        ProfileInfos profile = ProfileInfos.currentInstance;
        Assert.Equal(("Menu", 0, 100, 1), (Host.activeScene, profile.currLoop, profile.lives, profile.bestPattern));
        // Sixty frames make one second, and the range up to 1.1 leaves room for the extra frames.
        Assert.InRange(profile.time, 1, 1.1f);
        Play.Shows("button Continue");

        Play.Game(g => GameManager.loadPatternStart = 2);
        Play.Run("press Reload", "frames 1");
        Assert.Equal((-1, -1), (GameManager.savedLoop, ProfileInfos.currentInstance.currLoop));

        // After game over or victory there is nothing to continue either.
        Play.Game(g => (g.skipFirstPatternTest, g.lives) = (true, 1), difficulty: 10);
        Play.Until(() => Play.Active("PanelGameOver"));
        Play.Run("press Reload", "frames 1");
        Assert.Equal(("Menu", -1, -1), (Host.activeScene, GameManager.savedLoop, ProfileInfos.currentInstance.currLoop));
        Play.Game(g => (g.currLoop, g.skipFirstPatternTest, GameManager.godmode) = (49, true, true));
        Play.Until(() => Play.Active("VictoryPanel"), 700);
        Play.Run("press Reload", "frames 1");
        Assert.Equal(("Menu", -1, -1), (Host.activeScene, GameManager.savedLoop, ProfileInfos.currentInstance.currLoop));
    }

    [Fact]
    public void QuitDuringGameNeverLowersBestPattern()
    {
        Play.Game(g => (GameManager.loadPatternStart, GameManager.bestPattern, ProfileInfos.currentInstance.bestPattern, ProfileInfos.currentInstance.currLoop) = (1, 6, 6, 3));
        Play.Restart();
        // Quitting a game started at pattern 1 keeps the higher best of 6 in the menu, and the
        // saved loop and lives read -1.
        Assert.Equal(("6", -1, -1), (Play.Texts("BestLoop")[0], ProfilesDatas.profilesDatas[0].currLoop, ProfilesDatas.profilesDatas[0].lives));

        Play.Game(g => g.skipFirstPatternTest = true);
        Play.Restart();
        Assert.Equal("2", Play.Texts("BestLoop")[0]);
    }

    [Fact]
    public void MovingArena()
    {
        GameManager gm = Play.Game(g => (g.currLoop, g.skipFirstPatternTest, GameManager.godmode) = (1, true, true));
        Transform left = Play.Find<Transform>("LeftWall");
        Play.Run("hold Horizontal player solo -1", "frames 300");
        // Held left for 300 frames, the player stays right of the wall at about -10.5. After 200
        // more frames the wall stops at -15.5, with the player within half a unit of it.
        Assert.Equal(-10.5f, left.position.x, 1);
        Assert.True(gm.player[0].position.x >= left.position.x);
        Play.Run("frames 200");
        Assert.Equal(-15.5f, left.position.x);
        Assert.InRange(gm.player[0].position.x, -15.5f, -15);
    }

    [Fact]
    public void Hud()
    {
        GameManager gm = Play.Game(g => GameManager.godmode = true);
        Play.Shows("text Lives: 100");
        Play.Run("hold Horizontal player solo -1", "hold Vertical player solo 1", "frames 200");
        // After 200 frames up and to the left every CanvasRenderer is nearly transparent, and 80
        // frames back restore full alpha.
        Assert.All(Host.Live<CanvasRenderer>(), c => Assert.True(c.GetAlpha() < 0.01f));
        Play.Run("hold Horizontal player solo 1", "hold Vertical player solo -1", "frames 80");
        Assert.All(Host.Live<CanvasRenderer>(), c => Assert.True(c.GetAlpha() > 0.99f));
        var frame = (Texture2D)Play.Find<Image>("Frame").mainTexture;
        // Alphas at columns 79, 80, 239 and 240 of row 90 are 1, 0, 0, 1, so the frame is clear
        // from x 80 to 239 (160 pixels) and opaque beside it.
        Assert.Equal(new[] { 1f, 0, 0, 1 }, new[] { 79, 80, 239, 240 }.Select(x => frame.GetPixel(x, 90).a));
        // 16.7 ms is 1000 / 60, one frame at 60 frames per second.
        Assert.Contains("fps 16.7 ms (60 fps)", Play.Screen);
    }

    [Fact]
    public void LivesTextHasThreeDigits()
    {
        Play.Game(g => g.lives = 7, difficulty: 10);
        // Lives are padded to three digits: 7 reads 007 and 42 reads 042.
        Play.Shows("text Lives: 007");
        Play.Game(g => g.lives = 42, difficulty: 10);
        Play.Shows("text Lives: 042");
    }

    [Fact]
    public void LivesByDifficultyAndHardBonus()
    {
        Play.Game(difficulty: 1);
        Play.Shows("text Lives: 005");
        Play.Continue(4, 5, difficulty: 1);
        Play.Run("hold Vertical player solo 1", "frames 15", "hold Vertical player solo 0", "hold Horizontal player solo -1", "frames 45",
            "hold Horizontal player solo 0", "frames 330", "hold Horizontal player solo 1", "frames 90", "hold Horizontal player solo 0");
        // Once the loop counter reads 11 / 100, lives must read 006, one more than the 005 a new
        // difficulty-1 game shows.
        Play.Until(() => Play.Texts("LoopNbr").Single() == "11 / 100", 1200);
        Play.Shows("text Lives: 006");
    }

    [Fact]
    public void GlobalPatternNumberGivesLoop()
    {
        Play.Game(g => GameManager.loadPatternStart = 3, difficulty: 10);
        // Global pattern 3 opens loop 3, Spiral, with one life at difficulty 10, and pattern 6
        // opens Fan.
        Assert.Equal(new[] { "3 / 100", "Spiral", "001" }, new[] { "LoopNbr", "PatternName", "Lives" }.Select(n => Play.Texts(n).Single()));
        Play.Game(g => GameManager.loadPatternStart = 6, difficulty: 10);
        Assert.Equal(new[] { "6 / 100", "Fan" }, new[] { "LoopNbr", "PatternName" }.Select(n => Play.Texts(n).Single()));
    }

    [Fact]
    public void MusicAndSounds()
    {
        Play.Menu();
        SoundManager sound = SoundManager.GetInstance();
        Play.Run("click NewGame");
        Assert.Equal(("menu music", "click"), (sound.BGM.clip.name, sound.SFX.clip.name));
        Play.Run("type kpoplul", "click Solo", "click Easy", "frames 1", "press Submit", "frames 1");
        // The name typed here leads to the kpop game track, playing once the Game scene opens,
        // while a later plain Play.Game gets the ordinary game music.
        Assert.Equal(("Game", "kpop game music", true), (Host.activeScene, sound.BGM.clip.name, sound.BGM.isPlaying));
        Play.Game();
        Assert.Equal("game music", sound.BGM.clip.name);
    }
}
