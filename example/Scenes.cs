/*
 * Register gives the host one builder per scene name, and every builder starts with Common, which
 * adds the sound manager and event system each scene needs. Builders create objects through small
 * helpers that parent, place and activate them. They then assign those objects straight into the
 * public fields of the scene's script component (ProfilesMenu, Menu or GameManager) and hook UI
 * callbacks to its methods. The Game builder also makes two cameras split by layer, the player
 * pair, four walls, the particle, bullet and laser prefabs, the HUD and end panels. It also makes
 * the fifty LoopManager objects that LoopOne, LoopTwo and LoopThree assemble from PatternManager
 * and emitter components. The layer numbers and the Hazard colour tie hitboxes, walls and cameras
 * together, so they change together.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds in code the objects that the game's three Unity scenes hold, with every field the scripts
/// read, and wires each button, toggle and slider to the method the scene calls. Design values
/// (speeds, timers, curves, positions) are this example's own.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Layer numbers, not masks: masks are built by shifting 1 by them, so ObstacleLayer 8 gives
    /// mask 256 and CollisionLayer 9 gives 512. Physics.Raycast tests a box's layer the same way.
    /// </summary>
    public const int ObstacleLayer = 8, CollisionLayer = 9;
    /// <summary>
    /// Colour of everything drawn on CollisionLayer: the bullet hitbox material and both ends of
    /// the laser's collision-ray gradient. It is yellow with an alpha of 0.
    /// </summary>
    static readonly Color Hazard = new Color(1, 1, 0, 0);

    /// <summary>
    /// Each name is the key later scene loads use. Program.cs starts with
    /// Host.Load("ProfilesMenu"), so renaming a scene here means renaming every such string too.
    /// </summary>
    public static void Register()
    {
        Host.RegisterScene("ProfilesMenu", ProfilesMenuScene);
        Host.RegisterScene("Menu", MenuScene);
        Host.RegisterScene("Game", GameScene);
    }

    // ----- Helpers ----- //

    static GameObject Obj(string name, Component parent = null, bool active = true)
    {
        var go = new GameObject(name);
        // Unity's bool conversion of a Component is false for null, so a missing parent leaves the
        // object at the scene root. Any Component can serve as parent because only its transform
        // is used.
        if (parent) go.transform.parent = parent.transform;
        // Activity is set last, after parenting, so an inactive group still exists and can be
        // stored in a script field.
        go.SetActive(active);
        return go;
    }

    static GameObject At(string name, Component parent, float x, float z, bool active = true)
    {
        GameObject go = Obj(name, parent, active);
        // Sets the world position after parenting, so a child ends up at (x, 0, z) wherever its
        // parent stands. y is always 0.
        go.transform.position = new Vector3(x, 0, z);
        return go;
    }

    static Text Label(string name, Component parent, string text = "", bool active = true)
    {
        Text label = Obj(name, parent, active).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static Button Btn(string name, Component parent, UnityAction onClick, bool active = true)
    {
        Button button = Obj(name, parent, active).AddComponent<Button>();
        // Every button gets a ButtonScript beside its Button, the hundred pattern buttons
        // included.
        button.gameObject.AddComponent<ButtonScript>();
        button.onClick.AddListener(onClick);
        return button;
    }

    static Slider NewSlider(string name, Component parent, bool active = true)
    {
        return Obj(name, parent, active).AddComponent<Slider>();
    }

    /// <summary>
    /// Reads the arguments as time, value pairs, and integer division drops an odd trailing number.
    /// Curve(0, 0, 3, 5, 6, 0) gives keys (0, 0), (3, 5) and (6, 0).
    /// </summary>
    static AnimationCurve Curve(params float[] timesAndValues) =>
        new AnimationCurve(Enumerable.Range(0, timesAndValues.Length / 2).Select(i => new Keyframe(timesAndValues[2 * i], timesAndValues[2 * i + 1])).ToArray());

    /// <summary>
    /// A single key at time 0. Each call makes a new curve, so emitters built with it never share a
    /// curve object.
    /// </summary>
    static AnimationCurve Constant(float value) => Curve(0, value);

    /// <summary>
    /// Two colour keys only, from at time 0 and to at time 1; no alpha keys are set.
    /// </summary>
    static Gradient Gradient(Color from, Color to) =>
        new Gradient { colorKeys = new[] { new GradientColorKey(from, 0), new GradientColorKey(to, 1) } };

    /// <summary>
    /// Called first by each of the three scene builders, so every scene gets a SoundManager with
    /// two AudioSources on its own object, and an EventSystem.
    /// </summary>
    static void Common()
    {
        GameObject sound = Obj("SoundManager");
        sound.AddComponent<AudioSource>();
        sound.AddComponent<AudioSource>();
        SoundManager manager = sound.AddComponent<SoundManager>();
        // Clips carry only a name and no audio data. The name is what Shell prints for the playing
        // music and effect.
        List<AudioClip> Clips(params string[] names) => names.Select(n => new AudioClip { name = n }).ToList();
        // Both music lists keep the same order, menu track first and game track second.
        manager.musics = Clips("menu music", "game music");
        manager.kpopMusics = Clips("kpop menu music", "kpop game music");
        manager.sfxs = Clips("boss damage", "click", "boom");
        // Shell's show command finds the selected object through EventSystem.current.
        Obj("EventSystem").AddComponent<EventSystem>();
    }

    /// <summary>
    /// Shared by both menus: the out parameters let one builder fill the same-named fields of
    /// ProfilesMenu and of Menu, which are different classes.
    /// </summary>
    static void LoadingScreen(Component parent, out GameObject panel, out Slider slider, out Slider fake, out Text pressKey, out Text loading)
    {
        // The panel starts hidden. Inside it the real slider and the Loading label start active,
        // while the fake slider (already full at 1) and the press-key label start hidden.
        panel = Obj("PanelLoadScreen", parent, false);
        slider = NewSlider("LoadingSlider", panel.transform);
        fake = NewSlider("LoadingSliderFake", panel.transform, false);
        fake.value = 1;
        pressKey = Label("PressKey", panel.transform, "Press any key", false);
        loading = Label("Loading", panel.transform, "Loading");
    }

    // ----- ProfilesMenu ----- //

    static void ProfilesMenuScene()
    {
        Common();
        ProfilesMenu menu = Obj("ProfilesMenu").AddComponent<ProfilesMenu>();
        GameObject canvas = Obj("Canvas");
        menu.MenuGroup = Obj("MenuGroup", canvas.transform);
        // Three profile slots, matching the loop below; slot i is stored at profiles[i].
        menu.profiles = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            // A fresh copy per pass: the lambdas capture slot, whereas capturing i would give
            // every Profile and Delete button the value 3 left after the loop.
            int slot = i;
            Button profile = Btn("Profile" + (i + 1), menu.MenuGroup.transform, () => menu.ProfileOnClick(slot));
            Label("ProfileName", profile);
            Label("BestLoop", profile);
            Obj("Thumbnail", profile, false).AddComponent<Image>();
            menu.profiles[i] = profile.gameObject;
            // Delete buttons are siblings of the profile buttons inside MenuGroup, not their
            // children.
            Btn("Delete" + (i + 1), menu.MenuGroup.transform, () => menu.DeleteProfile(slot));
        }
        Btn("Quit", menu.MenuGroup.transform, menu.QuitGame);

        // Hidden group holding the name field and its Create and Back buttons.
        menu.CreateProfileGroup = Obj("CreateProfileGroup", canvas.transform, false);
        menu.inputField = Obj("Name", menu.CreateProfileGroup.transform).AddComponent<InputField>();
        menu.inputFieldText = Label("NameText", menu.inputField);
        // The same Text is both the stored inputFieldText and the field's display component.
        menu.inputField.textComponent = menu.inputFieldText;
        Btn("Create", menu.CreateProfileGroup.transform, menu.CreateProfile);
        Btn("Back", menu.CreateProfileGroup.transform, menu.Back);

        LoadingScreen(canvas.transform, out menu.PanelLoadScreen, out menu.LoadingSlider, out menu.LoadingSliderFake, out menu.PressKey, out menu.Loading);
    }

    // ----- Menu ----- //

    static void MenuScene()
    {
        Common();
        Menu menu = Obj("Menu").AddComponent<Menu>();
        GameObject canvas = Obj("Canvas");

        menu.MenuGroup = Obj("MenuGroup", canvas.transform);
        Transform main = menu.MenuGroup.transform;
        // Continue is created not interactable; nothing here enables it.
        Button resume = Btn("Continue", main, menu.LoadGame);
        resume.interactable = false;
        menu.ContinueButton = resume.gameObject;
        menu.NewGameButton = Btn("NewGame", main, menu.NewGame).gameObject;
        // Solo and Coop start hidden inside the visible MenuGroup.
        menu.SoloButton = Btn("Solo", main, menu.Solo, false).gameObject;
        menu.CoopButton = Btn("Coop", main, menu.Coop, false).gameObject;
        Btn("Training", main, () => menu.LoadPattern());
        Btn("Settings", main, menu.Settings);
        Btn("Credits", main, menu.Credits);
        Btn("Quit", main, menu.Quit);

        menu.CoopInputsGroup = Obj("CoopInputsGroup", canvas.transform, false);
        // Button i calls setCoopInputs(i), so this order fixes the choice numbers, 0 for
        // Keyboard1Keyboard2 through 3 for Gamepad1Gamepad2.
        string[] inputs = { "Keyboard1Keyboard2", "KeyboardGamepad1", "Gamepad1Keyboard", "Gamepad1Gamepad2" };
        for (int i = 0; i < 4; i++)
        {
            int choice = i;
            Button b = Btn(inputs[i], menu.CoopInputsGroup.transform, () => menu.setCoopInputs(choice));
            if (i == 0) menu.firstInput = b;
        }
        Btn("Back", menu.CoopInputsGroup.transform, menu.Back);

        menu.NewGameGroup = Obj("NewGameGroup", canvas.transform, false);
        menu.Easy = Btn("Easy", menu.NewGameGroup.transform, () => menu.LaunchGame(0));
        menu.Hard = Btn("Hard", menu.NewGameGroup.transform, () => menu.LaunchGame(1));
        menu.EasyDesc = Label("EasyDesc", menu.NewGameGroup.transform, "100 lives");
        menu.HardDesc = Label("HardDesc", menu.NewGameGroup.transform, "5 lives, one more every fifth loop");
        Btn("Back", menu.NewGameGroup.transform, menu.Back);

        menu.SettingsGroup = Obj("SettingsGroup", canvas.transform, false);
        // Each volume slider drops its new value and calls an update method with no argument. That
        // method can learn the value only through the slider field assigned below.
        Slider Volume(string name, UnityAction update)
        {
            Slider s = NewSlider(name, menu.SettingsGroup.transform);
            // Set before the listener exists, so this start value triggers no update.
            s.value = 1;
            s.onValueChanged.AddListener(_ => update());
            return s;
        }
        menu.masterVolume = Volume("Master", menu.UpdateMasterVolume);
        menu.musicVolume = Volume("Music", menu.UpdateMusicVolume);
        menu.sfxVolume = Volume("Sfx", menu.UpdateSfxVolume);
        menu.godModeToggle = Obj("GodMode", menu.SettingsGroup.transform).AddComponent<Toggle>();
        // The god-mode toggle starts not interactable, and its listener ignores the new bool, so
        // ActivateGodMode gets no value passed in.
        menu.godModeToggle.interactable = false;
        menu.godModeToggle.onValueChanged.AddListener(_ => menu.ActivateGodMode());
        Btn("Back", menu.SettingsGroup.transform, menu.Back);

        menu.CreditsGroup = Obj("CreditsGroup", canvas.transform, false);
        Label("CreditsText", menu.CreditsGroup.transform, "A bullet hell made with Unity");
        menu.backCredits = Btn("Back", menu.CreditsGroup.transform, menu.Back);

        menu.PatternsGroup = Obj("PatternsGroup", canvas.transform, false);
        // One hidden button per pattern, 100 in all, named 1 to 100 and labelled Pattern 1 to
        // Pattern 100. Every one calls LaunchPattern with no argument.
        menu.patterns = new GameObject[100];
        for (int i = 0; i < 100; i++)
        {
            Button pattern = Btn((i + 1).ToString(), menu.PatternsGroup.transform, menu.LaunchPattern, false);
            Label("Number", pattern, "Pattern " + (i + 1));
            Obj("Thumbnail", pattern).AddComponent<Image>();
            menu.patterns[i] = pattern.gameObject;
        }
        // The paging buttons and the no-pattern notice start hidden.
        menu.PreviousPatternsButton = Btn("Previous", menu.PatternsGroup.transform, menu.PreviousPatterns, false).gameObject;
        menu.NextPatternsButton = Btn("Next", menu.PatternsGroup.transform, menu.NextPatterns, false).gameObject;
        menu.AlerteNoPattern = Label("AlerteNoPattern", menu.PatternsGroup.transform, "No pattern unlocked yet", false).gameObject;
        menu.backTraining = Btn("Back", menu.PatternsGroup.transform, menu.Back);

        LoadingScreen(canvas.transform, out menu.PanelLoadScreen, out menu.LoadingSlider, out menu.LoadingSliderFake, out menu.PressKey, out menu.Loading);
    }

    // ----- Game ----- //

    static void GameScene()
    {
        Common();
        Camera gameCamera = Obj("GameCamera").AddComponent<Camera>();
        Camera collisionCamera = Obj("CollisionCamera").AddComponent<Camera>();
        // Both cameras share position (0, 20, 0) and orthographic size 10.
        foreach (Camera cam in new[] { gameCamera, collisionCamera })
        {
            cam.transform.position = new Vector3(0, 20, 0);
            cam.orthographicSize = 10;
        }
        // ~(1 << 9) keeps every layer but 9, so the game camera never draws hitboxes. The
        // collision camera draws only them, at depth 1, over an opaque black background.
        gameCamera.cullingMask = ~(1 << CollisionLayer);
        collisionCamera.depth = 1;
        collisionCamera.cullingMask = 1 << CollisionLayer;
        collisionCamera.backgroundColor = new Color(0, 0, 0, 1);
        collisionCamera.gameObject.AddComponent<CollisionDetection>();

        // Players come first, so that their Start (the co-op spread) runs before GameManager's.
        var players = new Transform[2];
        for (int i = 0; i < 2; i++)
        {
            // Both players start at (0, -6) at the scene root.
            GameObject go = At("Player" + (i + 1), null, 0, -6);
            go.AddComponent<SpriteRenderer>().color = i == 0 ? new Color(0.3f, 0.6f, 1, 1) : new Color(0.3f, 1, 0.6f, 1);
            go.AddComponent<BoxCollider>().size = new Vector3(0.5f, 1, 0.5f);
            Player player = go.AddComponent<Player>();
            player.playerNbr = i + 1;
            player.speed = 8;
            player.factorSlow = 0.4f;
            // Mask 256 from layer 8; the walls below sit on that layer, so a raycast with this
            // mask can hit them.
            player.obstacleLayer = 1 << ObstacleLayer;
            player.attachedPatterns = Obj("AttachedPatterns", go.transform);
            players[i] = go.transform;
        }

        // Each wall stands on its inner face, where the moving arena holds players, and its box lies
        // outward from there.
        Transform Wall(string name, float x, float z, float width, float depth, float outX, float outZ)
        {
            // Worked example: LeftWall stands at x -15.5 with width 1 and center -0.5, so its box
            // spans x -16.5 to -15.5 and its inner face is the stored position. TopWall likewise
            // spans z 9 to 10.
            GameObject wall = At(name, null, x, z);
            wall.layer = ObstacleLayer;
            BoxCollider box = wall.AddComponent<BoxCollider>();
            (box.size, box.center) = (new Vector3(width, 2, depth), new Vector3(outX, 0, outZ));
            return wall.transform;
        }
        Transform left = Wall("LeftWall", -15.5f, 0, 1, 22, -0.5f, 0), right = Wall("RightWall", 15.5f, 0, 1, 22, 0.5f, 0);
        Transform top = Wall("TopWall", 0, 9, 34, 1, 0, 0.5f), bottom = Wall("BottomWall", 0, -9, 34, 1, 0, -0.5f);

        // One particle prefab serves as despawnParticle for both bullets and lasers.
        ParticleSystem particle = Host.Prefab(Obj("Particle")).AddComponent<ParticleSystem>();
        GameObject bulletPrefab = Obj("Bullet");
        bulletPrefab.transform.localScale = new Vector3(0.25f, 0.25f, 0.5f);
        Bullet bullet = bulletPrefab.AddComponent<Bullet>();
        bullet.lifetime = 10;
        bullet.boundToCamera = true;
        bullet.despawnParticle = particle;
        bullet.sprite = Obj("Sprite", bulletPrefab.transform).AddComponent<SpriteRenderer>();
        // The Hitbox child goes on CollisionLayer with the Hazard material, so only the collision
        // camera draws it. The Sprite child stays on the game camera's layers.
        GameObject hitbox = Obj("Hitbox", bulletPrefab.transform);
        hitbox.layer = CollisionLayer;
        hitbox.AddComponent<MeshRenderer>().material = new Material { color = Hazard };
        // Registered as a prefab only after all its children and fields are set.
        Host.Prefab(bulletPrefab);

        GameObject laserPrefab = Obj("Laser");
        laserPrefab.AddComponent<LineRenderer>();
        Laser laser = laserPrefab.AddComponent<Laser>();
        laser.despawnParticle = particle;
        GameObject ray = Obj("Hitbox", laserPrefab.transform);
        ray.layer = CollisionLayer;
        // As with bullets, the laser's collision ray is a separate LineRenderer on a
        // CollisionLayer child, Hazard at both gradient ends. The parent's own LineRenderer stays
        // visible to the game camera.
        laser.collisionRay = ray.AddComponent<LineRenderer>();
        laser.collisionRay.colorGradient = Gradient(Hazard, Hazard);
        Host.Prefab(laserPrefab);

        GameManager gm = Obj("GameManager").AddComponent<GameManager>();
        gm.gameCamera = gameCamera;
        gm.cameraColl = collisionCamera;
        gm.player = players;
        gm.lives = 3;
        // The boss stands at (0, 7), the same point where Emitter places every pattern emitter.
        gm.Boss = At("Boss", null, 0, 7).transform;
        gm.bulletPrefab = bulletPrefab;
        gm.laserPrefab = laserPrefab;
        (gm.bulletPool, gm.bulletPoolActive, gm.laserPool, gm.laserPoolActive) = (new List<GameObject>(), new List<GameObject>(), new List<GameObject>(), new List<GameObject>());
        (gm.PSPool, gm.PSPoolLaser) = (new List<ParticleSystem>(), new List<ParticleSystem>());

        GameObject canvas = Obj("Canvas");
        GameObject hud = Obj("HUD", canvas.transform);
        // Anchors from (0, 0.8) to (0.35, 1) pin the HUD to the left 35% of the canvas width and
        // the top 20% of its height.
        RectTransform rect = hud.AddComponent<RectTransform>();
        rect.anchorMin = new Vector2(0, 0.8f);
        rect.anchorMax = new Vector2(0.35f, 1);
        // TransparentUI is given only the first player.
        hud.AddComponent<TransparentUI>().player = players[0];
        Text Hud(string name)
        {
            Text text = Label(name, hud.transform);
            // HUD texts get a CanvasRenderer, which lets Shell report their alpha once it drops
            // below 0.99.
            text.gameObject.AddComponent<CanvasRenderer>();
            return text;
        }
        gm.livesText = Hud("Lives");
        gm.patternText = Hud("PatternName");
        gm.LoopNbr = Hud("LoopNbr");
        gm.ShieldsNbr = Hud("ShieldsNbr");
        gm.rmngTime = NewSlider("RemainingTime", hud.transform);

        // Both end panels are created active, unlike the menu groups.
        gm.PanelGameOver = Obj("PanelGameOver", canvas.transform);
        Label("GameOverText", gm.PanelGameOver.transform, "Game Over");
        gm.tryAgainButton = Btn("TryAgain", gm.PanelGameOver.transform, gm.TryAgain);
        Btn("BackToMenu", gm.PanelGameOver.transform, gm.BackToMenu);

        gm.VictoryPanel = Obj("VictoryPanel", canvas.transform);
        Label("VictoryText", gm.VictoryPanel.transform, "Victory!");
        gm.DifficultyText = Label("DifficultyText", gm.VictoryPanel.transform);
        gm.TimeText = Label("TimeText", gm.VictoryPanel.transform);
        gm.LivesText = Label("LivesText", gm.VictoryPanel.transform);
        gm.godmodeText = Label("GodModeText", gm.VictoryPanel.transform, "God mode was used", false).gameObject;
        gm.backVictory = Btn("BackVictory", gm.VictoryPanel.transform, gm.BackToMenu);

        // Screen size is read once, when the scene is built. At 320 by 180 the frame texture gets
        // 57,600 opaque black pixels.
        int w = Screen.width, h = Screen.height;
        var frameTexture = new Texture2D(w, h);
        frameTexture.SetPixels(0, 0, w, h, Enumerable.Repeat(new Color(0, 0, 0, 1), w * h).ToArray());
        Image frame = Obj("Frame", canvas.transform).AddComponent<Image>();
        frame.sprite = new Sprite { name = "Frame", texture = frameTexture };
        HoleInImage hole = frame.gameObject.AddComponent<HoleInImage>();
        hole.image = frame;
        hole.cameraGame = gameCamera;
        Obj("FPS", canvas.transform).AddComponent<FPSDisplay>();

        // Fifty loops, a hundred patterns: the first 49 take the two loop designs in turn, the last is
        // the final loop.
        gm.loops = Enumerable.Range(1, 49).Select(n => n % 2 == 1 ? LoopOne(n) : LoopTwo(n, left, right, top, bottom)).Append(LoopThree(50, bulletPrefab)).ToArray();
    }

    /// <summary>
    /// Puts a T at world (0, 7) under the given parent and gives every curve its own Constant
    /// curve, a lifetime of 6 and a red colour. Callers then override only what differs through
    /// tuple assignments.
    /// </summary>
    static T Emitter<T>(Component parent, string name) where T : PatternCreator
    {
        T e = At(name, parent, 0, 7).AddComponent<T>();
        // Starts as an empty list rather than null.
        e.moreInstantiations = new List<Vector3>();
        (e.timer, e.iterRay, e.rotOvrLifetime, e.spdOvrLifetime) = (Constant(1), Constant(0), Constant(0), Constant(1));
        (e.offsetX, e.offsetZ, e.timeToStop) = (Constant(0), Constant(0), Constant(0));
        e.lifetime = 6;
        e.color = new Color(1, 0.3f, 0.3f, 1);
        return e;
    }

    static PatternManager Pattern(string name, Component loop)
    {
        // Patterns start inactive under their loop.
        PatternManager pattern = Obj(name, loop, false).AddComponent<PatternManager>();
        pattern.name = name;
        return pattern;
    }

    static TriggerZone Shield(Component loop, string name, float x, float z)
    {
        // Hidden at first. The default 1 by 1 by 1 box times scale (3, 1, 3) gives a 3 by 1 by 3
        // trigger in world space.
        GameObject go = At(name, loop, x, z, false);
        go.transform.localScale = new Vector3(3, 1, 3);
        go.AddComponent<MeshRenderer>();
        // As a trigger it is skipped by Physics.Raycast, so a shield never blocks a raycast.
        go.AddComponent<BoxCollider>().isTrigger = true;
        TriggerZone zone = go.AddComponent<TriggerZone>();
        zone.timeNecessary = 2;
        zone.Waypoints = new List<Vector3>();
        return zone;
    }

    static LoopManager Loop(string name)
    {
        // Loops are created active at the scene root, unlike their patterns. Their final lists
        // start empty, and only LoopThree fills them.
        LoopManager loop = Obj(name).AddComponent<LoopManager>();
        (loop.finalPatterns, loop.finalTimers) = (new List<PatternManager>(), new List<float>());
        return loop;
    }

    /// <summary>Odd loops: rings of bullets around two shields, then a fan aimed at the player.</summary>
    static LoopManager LoopOne(int number)
    {
        LoopManager loop = Loop("Loop" + number);
        loop.pattern = Pattern("Rings", loop);
        var rings = Emitter<PatternCreatorBurst>(loop.pattern, "RingEmitter");
        (rings.nbBullets, rings.rotSpawner, rings.timer, rings.spdOvrLifetime) = (8, Constant(22.5f), Constant(1.5f), Constant(0.6f));
        loop.pattern.sources = new PatternCreator[] { rings };
        // Two hidden shields at (-6, -4) and (6, -4), mirror images across x = 0.
        loop.triggers = new[] { Shield(loop, "Shield1", -6, -4), Shield(loop, "Shield2", 6, -4) };

        loop.endPattern = Pattern("Fan", loop);
        var fan = Emitter<PatternCreatorLine>(loop.endPattern, "FanEmitter");
        (fan.focusPlayer, fan.maxRay, fan.numberBullets, fan.rotSpawner) = (true, 60, 5, Constant(0));
        (fan.timer, fan.spdOvrLifetime, fan.bulletsSprite) = (Constant(0.8f), Constant(1.2f), PatternCreator.BulletSprites.Large);
        loop.endPattern.sources = new PatternCreator[] { fan };
        // Both alternating designs set timer 8; the final loop uses 10.
        loop.timer = 8;
        return loop;
    }

    /// <summary>Even loops: a spiral and laser fans around a moving shield, then a flower whose
    /// bullets fire their own rings while the walls close in.</summary>
    static LoopManager LoopTwo(int number, Transform left, Transform right, Transform top, Transform bottom)
    {
        LoopManager loop = Loop("Loop" + number);
        loop.pattern = Pattern("Spiral", loop);
        var spiral = Emitter<PatternCreatorProg>(loop.pattern, "SpiralEmitter");
        (spiral.iterRay, spiral.timer, spiral.spdOvrLifetime, spiral.bulletsSprite) = (Constant(17), Constant(0.15f), Constant(0.8f), PatternCreator.BulletSprites.Round);
        var lasers = Emitter<LaserCreator>(loop.pattern, "LaserEmitter");
        (lasers.focusPlayer, lasers.maxRay, lasers.numberBullets, lasers.rotSpawner, lasers.timer, lasers.delay) = (true, 40, 3, Constant(0), Constant(3), 1);
        (lasers.lengthLaser, lasers.widthLaser, lasers.chargeTimeLaser, lasers.uptimeLaser, lasers.growingSpeedLaser) = (25, 0.8f, 1, 1, 3);
        lasers.gradientCaution = Gradient(new Color(1, 0, 0, 0.5f), new Color(1, 0.5f, 0, 0.5f));
        lasers.gradientAttack = Gradient(new Color(1, 1, 1, 1), new Color(1, 0.8f, 0.8f, 1));
        loop.pattern.sources = new PatternCreator[] { spiral, lasers };
        // Starts at (-8, -4); its waypoints go to (8, -4) and back to the start.
        TriggerZone moving = Shield(loop, "MovingShield", -8, -4);
        (moving.moving, moving.speed, moving.Waypoints) = (true, 0.05f, new List<Vector3> { new Vector3(8, 0, -4), new Vector3(-8, 0, -4) });
        loop.triggers = new[] { moving };

        loop.endPattern = Pattern("Flower", loop);
        // The petal emitter lives under a hidden PetalTemplate child of the loop and is in no
        // sources array. The flower reaches it only through patternBullets.
        var petal = Emitter<PatternCreatorBurst>(Obj("PetalTemplate", loop, false).transform, "Petal");
        (petal.delay, petal.nbBullets, petal.rotSpawner, petal.spdOvrLifetime, petal.lifetime) = (0.5f, 4, Constant(45), Constant(0.5f), 3);
        (petal.bulletsSprite, petal.color) = (PatternCreator.BulletSprites.Round2, new Color(1, 0.8f, 0.2f, 1));
        var flower = Emitter<PatternCreatorUltimate>(loop.endPattern, "FlowerEmitter");
        (flower.numberOfRays, flower.iterRay, flower.timer, flower.spdOvrLifetime, flower.lifetime) = (4, Constant(11), Constant(0.3f), Constant(0.7f), 4);
        (flower.patternBulletsBool, flower.patternBullets) = (true, petal);
        loop.endPattern.sources = new PatternCreator[] { flower };
        PatternManager arena = loop.endPattern;
        // At time 3 each wall offset peaks with opposite signs on each pair: left +5 and right -5,
        // top -2 and bottom +2. All return to 0 at time 6.
        arena.changingCamera = true;
        (arena.leftBorder, arena.rightBorder, arena.topBorder, arena.bottomBorder) = (left, right, top, bottom);
        (arena.leftOffset, arena.rightOffset) = (Curve(0, 0, 3, 5, 6, 0), Curve(0, 0, 3, -5, 6, 0));
        (arena.topOffset, arena.bottomOffset) = (Curve(0, 0, 3, -2, 6, 0), Curve(0, 0, 3, 2, 6, 0));
        loop.timer = 8;
        return loop;
    }

    /// <summary>The final loop: homing bullets that stop and grow around a shield, then two final
    /// patterns on their own timers, the last with the standalone expert emitter.</summary>
    static LoopManager LoopThree(int number, GameObject bulletPrefab)
    {
        LoopManager loop = Loop("Loop" + number);
        loop.pattern = Pattern("Hunters", loop);
        // rotSpawner rises from 0 at time 0 to 180 at time 10. The width and length curves go from
        // 1 at time 0 to 2 at time 2.
        var hunters = Emitter<PatternCreatorBurst>(loop.pattern, "HunterEmitter");
        (hunters.nbBullets, hunters.rotSpawner, hunters.timer, hunters.lifetime) = (6, Curve(0, 0, 10, 180), Constant(1.5f), 5);
        (hunters.bulletFocus, hunters.timerFocus, hunters.stop, hunters.timeToStop) = (true, 1, true, Constant(2.5f));
        (hunters.changeScale, hunters.widthBullet, hunters.lengthBullet) = (true, Constant(0.25f), Constant(0.5f));
        (hunters.widthBulletOvrLifetime, hunters.lengthBulletOvrLifetime, hunters.bulletsSprite) = (Curve(0, 1, 2, 2), Curve(0, 1, 2, 2), PatternCreator.BulletSprites.Tall);
        loop.pattern.sources = new PatternCreator[] { hunters };
        loop.triggers = new[] { Shield(loop, "Shield", 0, -3) };

        PatternManager storm = Pattern("Storm", loop);
        var stormEmitter = Emitter<PatternCreatorProg>(storm, "StormEmitter");
        (stormEmitter.iterRay, stormEmitter.timer, stormEmitter.bulletsSprite) = (Constant(23), Constant(0.08f), PatternCreator.BulletSprites.Base2);
        storm.sources = new PatternCreator[] { stormEmitter };
        PatternManager finale = Pattern("Finale", loop);
        var finaleEmitter = Emitter<PatternCreatorBurst>(finale, "FinaleEmitter");
        (finaleEmitter.nbBullets, finaleEmitter.rotSpawner, finaleEmitter.bulletsSprite) = (10, Curve(0, 0, 5, 90), PatternCreator.BulletSprites.Tall2);
        finale.sources = new PatternCreator[] { finaleEmitter };
        // The expert emitter sits under finale at (0, 7) but is not in finale.sources. It is given
        // the bullet prefab directly and starts with patternGoing true.
        PatternCreatorExpert expert = At("Expert", finale, 0, 7).AddComponent<PatternCreatorExpert>();
        (expert.patternGoing, expert.timer, expert.iterRay, expert.rotOvrLifetime, expert.spdOvrLifetime, expert.bulletPrefab) = (true, 2, Constant(10), Constant(0), Constant(0.8f), bulletPrefab);

        // finale is both the second final pattern and the endPattern. Each of the two final timers
        // is 5, and the loop timer is 10.
        loop.finalLoop = true;
        (loop.finalPatterns, loop.finalTimers, loop.endPattern, loop.timer) = (new List<PatternManager> { storm, finale }, new List<float> { 5, 5 }, finale, 10);
        return loop;
    }
}
