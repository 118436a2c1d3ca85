/*
 * Runs one play session: it builds pools of bullets and lasers, picks the starting loop from
 * static settings carried over from the menu (a loaded save, a practice pattern or the
 * difficulty), and each frame moves to the next loop when the current one's timer runs out. Each
 * loop has a first pattern, ended when all its triggers are reached through AddTrigger, and a
 * second timed pattern, so shown and saved pattern numbers count two per loop. RemoveHealth either
 * respawns the hit player after half a second or opens the game over panel. Static fields outlive
 * scene loads, and progress is copied into ProfileInfos on reload, quit, game over and victory.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// 0 starts a fresh run with 100 lives and 1 with 5 lives plus a life every fifth loop; any
    /// other value, such as the default 10, keeps the inspector's lives and leaves the victory
    /// difficulty text unset.
    /// </summary>
    public static int difficulty = 10;
    /// <summary>
    /// Here and below, -1 means no saved value.
    /// </summary>
    public static int savedLoop = -1;
    public static int savedLives = -1;
    public static int bestPattern = -1;
    /// <summary>
    /// One-based pattern number to practice, two per loop: 5 is the first pattern of loop index 2,
    /// and 6 is the second pattern of the same loop.
    /// </summary>
    public static int loadPatternStart = -1;

    public static int profileNumber = -1;

    [Header("|stuff you can play with to test stuff|")]
    [Tooltip("The number of triggers required to go to the next phase.")]
    [HideInInspector]
    public int numOfTriggers;
    [Tooltip("The loop you want to start the game at, minus one.\nSo put 1 if you want to start at the 2nd loop.")]
    public int currLoop;
    [Tooltip("The number of lives the player has.")]
    public int lives;
    [Tooltip("Whether the player takes damage or not.")]
    public static bool godmode;
    [Tooltip("Skip directly to the second pattern of the loop.")]
    public bool skipFirstPatternTest;

    [Tooltip("The order of the loops of the game.")]
    public LoopManager[] loops;

    [Space(20)]
    [Header("|stuff you put once the stuff in then don't touch it|")]
    public Camera gameCamera;
    public Camera cameraColl;
    public Transform[] player;
    /// <summary>
    /// In coop this is recomputed every frame as the player with the larger z; otherwise it stays
    /// player[0].
    /// </summary>
    public Transform nearestPlayer;
    public static bool coop;
    public Text livesText;
    public Text patternText;
    public Text LoopNbr;
    public Text ShieldsNbr;

    public bool victory;
    public GameObject VictoryPanel;
    public Text DifficultyText;
    public Text TimeText;
    public Text LivesText;
    public Selectable backVictory;
    public Transform Boss;

    public Slider rmngTime;
    public float timer;
    public float maxTimer;

    [Space(40)]
    public GameObject bulletPrefab;
    public GameObject laserPrefab;
    [HideInInspector]
    public Vector3 boundLB;
    [HideInInspector]
    public Vector3 boundRU;
    [HideInInspector]
    public List<GameObject> bulletPool;
    [HideInInspector]
    public List<GameObject> bulletPoolActive;
    public List<GameObject> laserPool;
    public List<GameObject> laserPoolActive;
    public List<ParticleSystem> PSPool;
    public List<ParticleSystem> PSPoolLaser;

    /// <summary>
    /// Spawn points recorded in Start and reused by RespawnPlayer.
    /// </summary>
    public Vector3[] initialPlayerPos = new Vector3[2];

    [HideInInspector]
    public bool survive;
    private static GameManager instance;

    public GameObject PanelGameOver;
    public Selectable tryAgainButton;
    private int numTrigger;
    private bool loopEnded;

    public static bool loadGame;
    public static float savedTime;
    private RenderTexture currText;
    private Texture2D textCam;
    public static bool skipFirstPattern;

    public static bool usedGodMode;
    public GameObject godmodeText;

    #region instances
    private void Awake()
    {
        // Unity's viewport runs 0 to 1, so -0.05 and 1.05 give a margin just outside the visible
        // area.
        boundLB = gameCamera.ViewportToWorldPoint(new Vector3(-0.05f, -0.05f, -0.05f));
        boundRU = gameCamera.ViewportToWorldPoint(new Vector3(1.05f, 1.05f, 1.05f));

        // vSync must be off for targetFrameRate to take effect.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 60;

        // After a scene reload the destroyed previous manager compares equal to null under Unity's
        // overloaded ==, so the new one becomes the instance.
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        // ----- Create a pool of bullets ----- //
        for (int i = 0; i < 10000; i++)
        {
            // All 10000 bullets and 1000 lasers are built here and left inactive, so play only
            // toggles existing objects.
            GameObject go = Instantiate(bulletPrefab);
            bulletPool.Add(go);
            go.SetActive(false);
        }

        // ----- Create a pool of lasers ----- //
        for (int i = 0; i < 1000; i++)
        {
            GameObject go = Instantiate(laserPrefab);
            laserPool.Add(go);
            go.SetActive(false);
        }
    }

    public static GameManager GetInstance()
    {
        return instance;
    }
    #endregion


    private void Start()
    {
        nearestPlayer = player[0];
        initialPlayerPos[0] = player[0].position;
        // The second spawn point is only read when coop is on.
        if (coop) initialPlayerPos[1] = player[1].position;

        if (skipFirstPatternTest) skipFirstPattern = true;
        // Example: 5 is odd, giving loop (5 - 1) / 2 = 2; 6 is even, giving loop (6 - 2) / 2 = 2
        // with the first pattern skipped. Practice always gets one life.
        if (loadPatternStart != -1)
        {
            if ((loadPatternStart % 2) != 0)
            {
                currLoop = (loadPatternStart - 1) / 2;
            }
            else
            {
                currLoop = (loadPatternStart - 2) / 2;
                skipFirstPattern = true;
            }
            lives = 1;
        }

        // A continued run overrides both the practice values and the inspector's values.
        if (savedLoop != -1 && loadGame)
        {
            currLoop = savedLoop;
            lives = savedLives;
        }

        // Any session that starts at loop index 0 clears the god-mode record left by earlier runs.
        if (currLoop == 0) usedGodMode = false;

        SoundManager.GetInstance().PlayMusicGame();
        // Difficulty lives only apply to a fresh run; a loaded game keeps its saved lives and a
        // practice start its single life.
        if (!loadGame && loadPatternStart == -1)
        {
            // Difficulties other than 0 and 1 leave lives unchanged.
            switch (difficulty)
            {
                case 0:
                    lives = 100;
                    break;
                case 1:
                    lives = 5;
                    break;
            }
        }
        VictoryPanel.SetActive(false);
        PanelGameOver.SetActive(false);
        // StartLoop reads skipFirstPattern and goes straight to the second pattern when it is set,
        // so the flag is only cleared after this call.
        loops[currLoop].StartLoop();
        EnableTriggers();
        maxTimer = loops[currLoop].timer;
        rmngTime.maxValue = maxTimer;
        rmngTime.value = maxTimer;
        ShieldsNbr.gameObject.SetActive(true);
        rmngTime.gameObject.SetActive(false);

        // The loop is already in its timed pattern, so DisableTriggers swaps the shield counter
        // for the time slider and zeroes the trigger count.
        if (skipFirstPattern)
        {
            skipFirstPattern = false;
            DisableTriggers();
        }
    }

    /// <summary>
    /// playerNbr is one-based: 1 for player[0] and 2 for player[1].
    /// </summary>
    public void RemoveHealth(int playerNbr)
    {
        lives--;
        UpdateUI();

        // Triggers forget the dead player, so the zone is not counted as occupied while that
        // player is away.
        loops[currLoop].TriggerOnDeath(playerNbr);

        // The attached patterns move under the manager before the player is deactivated, so they
        // are not switched off with it.
        player[playerNbr - 1].GetComponent<Player>().attachedPatterns.transform.parent = transform;

        SoundManager.GetInstance().PlayBoomEffect();
        player[playerNbr - 1].gameObject.SetActive(false);

        if (lives <= 0)
        {
            savedLoop = -1;
            ProfileInfos.currentInstance.currLoop = -1;
            // Example: loop index 3 in its second pattern gives 3 * 2 + 1 + 1 = 8.
            int pattern = (currLoop * 2) + 1 + (loops[currLoop].endPatt ? 1 : 0);
            if (pattern > bestPattern)
            {
                bestPattern = pattern;
                ProfileInfos.currentInstance.bestPattern = bestPattern;
            }

            // The music pitch slides down to half over one second.
            SoundManager.GetInstance().ChangeMusicPitch(0.5f);
            player[0].gameObject.SetActive(false);
            if (coop) player[1].gameObject.SetActive(false);

            // Stops the loop's countdown while the game over panel is shown.
            loops[currLoop].timerStop = true;

            PanelGameOver.SetActive(true);
            tryAgainButton.Select();
        }
        else
        {
            StartCoroutine(RespawnPlayer(playerNbr));
        }
    }

    /// <summary>
    /// After half a second the player returns to its spawn point, and its attached patterns are put
    /// back under it at zero local offset.
    /// </summary>
    IEnumerator RespawnPlayer(int playerNbr)
    {
        yield return new WaitForSeconds(0.5f);

        player[playerNbr - 1].position = initialPlayerPos[playerNbr - 1];
        player[playerNbr - 1].gameObject.SetActive(true);

        player[playerNbr - 1].GetComponent<Player>().attachedPatterns.transform.parent = player[playerNbr - 1];
        player[playerNbr - 1].GetComponent<Player>().attachedPatterns.transform.localPosition = Vector3.zero;
    }

    void Victory()
    {
        victory = true;
        // 100 marks a completed run, above any pattern number.
        bestPattern = 100;
        savedLoop = -1;
        ProfileInfos.currentInstance.currLoop = -1;
        ProfileInfos.currentInstance.bestPattern = bestPattern;

        SoundManager.GetInstance().PlayBossDamage();
        VictoryPanel.SetActive(true);
        backVictory.Select();

        if (usedGodMode) godmodeText.SetActive(true);

        switch (difficulty)
        {
            case 0:
                DifficultyText.text = "Easy";
                break;
            case 1:
                DifficultyText.text = "Hard";
                break;
        }
        // Total play time adds the time saved for a continued run; 3725 s shows as 1h 2m 5s.
        float timer = Time.timeSinceLevelLoad + (loadGame ? savedTime : 0);
        int hours = (int)(timer / 3600);
        timer %= 3600;
        int minutes = (int)(timer / 60);
        timer %= 60;
        int seconds = (int)(timer);
        TimeText.text = hours + "h " + minutes + "m " + seconds + "s";
        LivesText.text = lives.ToString();

        // With forever set, the boss keeps shaking until the scene changes.
        StartCoroutine(BossDamageCo(true));
    }

    /// <summary>
    /// Lives are capped at 100, which UpdateUI shows as three digits.
    /// </summary>
    void AddHealth()
    {
        if (lives < 100)
            lives += 1;

        UpdateUI();
    }

    public void ShowPatternName(string name)
    {
        patternText.text = name;
    }

    void StopPatternName()
    {
        patternText.gameObject.SetActive(false);
    }





    private void Update()
    {
        if (godmode)
        {
            // Once god mode is seen, the run stays marked for the rest of the session.
            usedGodMode = true;
            ProfileInfos.currentInstance.godModeUsed = true;
        }

        if (coop)
        {
            // The player with the larger z counts as nearest.
            if (player[0].position.z >= player[1].position.z)
            {
                nearestPlayer = player[0];
            }
            else
            {
                nearestPlayer = player[1];
            }
        }

        // Reload returns to the menu, saving progress first; after victory, after game over and in
        // practice loop and lives are saved as -1 so nothing resumes from them.
        if (Input.GetButtonDown("Reload"))
        {
            bool ended = victory || lives <= 0 || loadPatternStart != -1;
            // Reuses the two-per-loop pattern number from RemoveHealth, or 100 after victory.
            int pattern = victory ? 100 : (currLoop * 2) + 1 + (loops[currLoop].endPatt ? 1 : 0);
            if (pattern > bestPattern)
            {
                bestPattern = pattern;
                ProfileInfos.currentInstance.bestPattern = bestPattern;

                // The play time is rewritten only when the pattern record improves, so the stored
                // time goes with the best pattern.
                savedTime = Time.timeSinceLevelLoad + (loadGame ? savedTime : 0);
                ProfileInfos.currentInstance.time = savedTime;
            }
            savedLoop = ended ? -1 : currLoop;
            ProfileInfos.currentInstance.currLoop = savedLoop;
            savedLives = ended ? -1 : lives;
            ProfileInfos.currentInstance.lives = savedLives;
            ProfileInfos.currentInstance.coop = coop;

            // Clearing both flags makes the next game a fresh run unless the menu sets them again.
            loadGame = false;
            loadPatternStart = -1;

            SceneManager.LoadScene("Menu");
        }

        if (!victory)
        {
            // When a normal loop's timer reaches zero, a practice session returns to the menu and
            // a full run moves on.
            if (loops[currLoop].timer <= 0 && !loops[currLoop].finalLoop)
            {
                if (loadPatternStart != -1)
                {
                    loadPatternStart = -1;
                    SceneManager.LoadScene("Menu");
                }
                else
                {
                    NextLoop();
                }
            }
            rmngTime.value = loops[currLoop].timer;

            // A final loop plays finalPatterns in order, each until its own entry in finalTimers
            // reaches zero.
            if (loops[currLoop].finalLoop && loops[currLoop].finalTimers[loops[currLoop].finalCurrPattern] <= 0)
            {
                // Example: with 3 final patterns the index goes 0, 1, 2; at 3 it equals Count and
                // NextLoop runs instead.
                loops[currLoop].finalCurrPattern++;
                if (loops[currLoop].finalCurrPattern < loops[currLoop].finalPatterns.Count)
                {
                    ResetPattern();
                    loops[currLoop].StartPatternLoop();
                }
                else
                {
                    NextLoop();
                }
            }
        }
    }

    #region Buttons
    /// <summary>
    /// Reloading the scene keeps the static fields, so a practice or loaded session starts again
    /// the same way.
    /// </summary>
    public void TryAgain()
    {
        SoundManager.GetInstance().PlayButtonClick();
        Scene currentScene = SceneManager.GetActiveScene();
        SceneManager.LoadScene(currentScene.name);
    }

    public void BackToMenu()
    {
        SoundManager.GetInstance().PlayButtonClick();
        SceneManager.LoadScene("Menu");
    }
    #endregion

    /// <summary>
    /// Stops the loop and clears all bullets and lasers before currLoop moves on. Past the last
    /// loop this becomes Victory; otherwise the boss shakes, the slider hides, and the next loop
    /// starts two seconds later.
    /// </summary>
    void NextLoop()
    {
        loopEnded = false;
        loops[currLoop].StopLoop();
        currLoop++;
        ResetPattern();
        if (currLoop >= loops.GetLength(0))
        {
            Victory();
        }
        else
        {
            SoundManager.GetInstance().PlayBossDamage();
            StartCoroutine(BossDamageCo());
            rmngTime.gameObject.SetActive(false);
            // Invoke looks the method up by name, so this string must match NextLoopDelay.
            Invoke("NextLoopDelay", 2);
        }
    }

    void NextLoopDelay()
    {
        loops[currLoop].StartLoop();
        EnableTriggers();
        // On hard difficulty, loop indices 0, 5, 10 and so on add a life, but index 0 is reached
        // only through Start, which does not call this.
        if (currLoop % 5 == 0 && difficulty == 1) AddHealth();
        maxTimer = loops[currLoop].timer;
        rmngTime.maxValue = maxTimer;
        rmngTime.value = maxTimer;
        UpdateUI();
    }

    public void UpdateUI()
    {
        // Shows the shield progress, for example "2 / 4".
        ShieldsNbr.text = numTrigger + " / " + numOfTriggers;
        if (loops[currLoop].endPatt)
        {
            ShowPatternName(loops[currLoop].endPattern.name);
        }
        else
        {
            ShowPatternName(loops[currLoop].pattern.name);
        }
        // Example: with 4 loops, loop index 1 in its second pattern shows "4 / 8".
        LoopNbr.text = ((currLoop * 2) + 1 + (loops[currLoop].endPatt ? 1 : 0)) + " / " + loops.GetLength(0) * 2;

        // Pads lives to three digits: 7 becomes "007", 42 becomes "042", and 100 stays "100".
        if (lives <= 9)
        {
            livesText.text = "00" + lives;
        }
        else if (lives <= 99)
        {
            livesText.text = "0" + lives;
        }
        else
        {
            livesText.text = lives.ToString();
        }
    }

    /// <summary>
    /// Returns every active bullet and laser to its pool, which clears the screen between patterns
    /// and after a hit.
    /// </summary>
    public void ResetPattern()
    {
        while (bulletPoolActive.Count > 0)
        {
            GameObject go = bulletPoolActive[0];
            Bullet bullet = go.GetComponent<Bullet>();
            bullet.Disable(true);
        }

        while (laserPoolActive.Count > 0)
        {
            GameObject go = laserPoolActive[0];
            Laser laser = go.GetComponent<Laser>();
            laser.Disable(true);
        }
    }

    /// <summary>
    /// Reaching the last trigger ends a practice session, or else moves the loop to its timed
    /// pattern, resets the counter and switches the HUD to the timer before clearing bullets.
    /// </summary>
    public void AddTrigger()
    {
        numTrigger++;
        UpdateUI();

        if (numTrigger >= numOfTriggers)
        {
            if (loadPatternStart != -1)
            {
                loadPatternStart = -1;
                SceneManager.LoadScene("Menu");
            }
            else
            {
                loops[currLoop].NextPattern();
                DisableTriggers();
                ResetPattern();
            }
        }
    }

    public void DisableTriggers()
    {
        numTrigger = 0;
        ShieldsNbr.gameObject.SetActive(false);
        rmngTime.gameObject.SetActive(true);
        loops[currLoop].DisableTriggers();
    }

    /// <summary>
    /// The triggers appear now, but LoopManager unlocks them only four seconds later.
    /// </summary>
    public void EnableTriggers()
    {
        ShieldsNbr.gameObject.SetActive(true);
        rmngTime.gameObject.SetActive(false);
        UpdateUI();
        loops[currLoop].EnableTriggers();
    }

    /// <summary>
    /// Waits for the end of the frame, renders the collision camera into its own texture and copies
    /// it into textCam. It then checks a square around each player's screen position for a pixel
    /// exactly equal to (1, 1, 0, 0); a match clears the bullets and costs that player a life.
    /// </summary>
    IEnumerator ReadPixelsCoroutine()
    {
        yield return new WaitForEndOfFrame();
        // ReadPixels copies from RenderTexture.active, so the current target is kept here and put
        // back after the copy.
        currText = RenderTexture.active;
        RenderTexture.active = cameraColl.targetTexture;

        cameraColl.Render();
        // read pixels will read from the currently active render texture so make our offscreen 
        // render texture active and then read the pixels

        if (textCam == null)
        {
            // Created once at the collision camera's pixel size and then reused.
            textCam = new Texture2D(cameraColl.pixelWidth, cameraColl.pixelHeight);
        }
        textCam.ReadPixels(new Rect(0, 0, cameraColl.pixelWidth, cameraColl.pixelHeight), 0, 0);
        textCam.Apply();

        Vector3[] playerCamPos = new Vector3[] { cameraColl.WorldToScreenPoint(player[0].position) };
        if (coop) playerCamPos = new Vector3[]{cameraColl.WorldToScreenPoint(player[0].position),
                                               cameraColl.WorldToScreenPoint(player[1].position)};

        // reset the active render texture
        RenderTexture.active = currText;

        gameCamera.Render();

        for (int j = 0; j < playerCamPos.GetLength(0); j++)
        {
            Vector3 playerCam = playerCamPos[j];

            // The half-size of the square uses integer division: a width of 1920 gives 19 pixels
            // on each side.
            for (var i = (int)(playerCam.x - (cameraColl.pixelWidth / 100)); i < (int)(playerCam.x + (cameraColl.pixelWidth / 100)); i++)
                for (var k = (int)(playerCam.y - (cameraColl.pixelHeight / 100)); k < (int)(playerCam.y + (cameraColl.pixelHeight / 100)); k++)
                {
                    if (textCam.GetPixel(i, k) == new Color(1f, 1f, 0f, 0f))
                    {
                        // Moving i and k to their limits before the break also ends the outer
                        // loop, so each player loses at most one life per check.
                        i = (int)(playerCam.x + (cameraColl.pixelWidth / 100));
                        k = (int)(playerCam.y + (cameraColl.pixelHeight / 100));
                        ResetPattern();
                        RemoveHealth(j + 1);
                        break;
                    }
                }
        }
        Canvas.ForceUpdateCanvases();
    }

    /// <summary>
    /// After 0.7 seconds the particle system is hidden and returned to PSPool; lasers use
    /// PSPoolLaser and wait 2 seconds.
    /// </summary>
    public void DisableParticle(ParticleSystem part)
    {
        StartCoroutine(DisableParticleCo(part));
    }

    IEnumerator DisableParticleCo(ParticleSystem part)
    {
        yield return new WaitForSeconds(0.7f);
        part.gameObject.SetActive(false);
        GetInstance().PSPool.Add(part);
    }

    public void DisableParticleLaser(ParticleSystem part)
    {
        StartCoroutine(DisableParticleLaserCo(part));
    }

    IEnumerator DisableParticleLaserCo(ParticleSystem part)
    {
        yield return new WaitForSeconds(2f);
        part.gameObject.SetActive(false);
        GetInstance().PSPoolLaser.Add(part);
    }

    /// <summary>
    /// Each frame adds a random offset, so the position drifts rather than jittering around one
    /// point. The timed run lasts about half a second and then restores the start position; with
    /// forever set it never ends, and the z range leans toward negative values.
    /// </summary>
    IEnumerator BossDamageCo(bool forever = false)
    {
        float timer = .5f;
        Vector3 oriPosBoss = Boss.position;

        while (timer > 0 || forever)
        {
            if (forever)
            {
                Boss.position += new Vector3(Random.Range(-.5f, .5f), 0, Random.Range(-.75f, .5f));
            }
            else
            {
                timer -= Time.deltaTime;
                Boss.position += new Vector3(Random.Range(-1f, 1f), 0, Random.Range(-1f, 1f));
            }
            yield return 0;
        }

        Boss.position = oriPosBoss;
    }

    /// <summary>
    /// Unlike Reload, quitting always saves the play time, and SaveLoad.Save then writes the
    /// profile out.
    /// </summary>
    public void OnApplicationQuit()
    {
        // After victory, after game over and in training nothing is left to continue.
        bool ended = victory || lives <= 0 || loadPatternStart != -1;
        ProfileInfos.currentInstance.currLoop = ended ? -1 : currLoop;
        ProfileInfos.currentInstance.lives = ended ? -1 : lives;
        ProfileInfos.currentInstance.coop = coop;
        // On quit the current pattern is written as the best pattern only when it is higher; after
        // victory it is already 100.
        int pattern = victory ? 100 : (currLoop * 2) + 1 + (loops[currLoop].endPatt ? 1 : 0);
        if (pattern > bestPattern)
        {
            bestPattern = pattern;
            ProfileInfos.currentInstance.bestPattern = bestPattern;
        }

        savedTime = Time.timeSinceLevelLoad + (loadGame ? savedTime : 0);
        ProfileInfos.currentInstance.time = savedTime;

        SaveLoad.Save();
    }
}
