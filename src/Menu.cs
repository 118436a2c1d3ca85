/*
 * Drives the main menu: new game (solo, or coop with an input layout, then a difficulty),
 * continue, training by pattern, settings, credits and the return to the profile screen. Each
 * button handler hides MenuGroup, shows its own panel and moves UI selection to a control there,
 * while Back restores the main panel and resets the pattern pages. Choices are handed on through
 * static fields of GameManager and Player before LoadGameCo loads the Game scene behind a loading
 * panel and waits for a key. Update also feeds typed characters to the cheat code check and shows
 * the description of the highlighted difficulty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using System.Linq;

public class Menu : MonoBehaviour
{
    public GameObject MenuGroup;
    public GameObject NewGameGroup;

    public GameObject ContinueButton;
    public GameObject NewGameButton;

    public GameObject SoloButton;
    public GameObject CoopButton;
    public GameObject CoopInputsGroup;

    public GameObject SettingsGroup;

    public GameObject CreditsGroup;
    public Selectable backCredits;

    public GameObject PanelLoadScreen;
    public Slider LoadingSlider;
    public Slider LoadingSliderFake;
    public Text PressKey;
    public Text Loading;

    public GameObject PatternsGroup;
    public GameObject[] patterns;
    public GameObject PreviousPatternsButton;
    public GameObject NextPatternsButton;
    /// <summary>
    /// Current page of ten pattern entries, starting at 1; it is static, so it outlives this
    /// component, and Back resets it.
    /// </summary>
    private static int page = 1;

    public GameObject AlerteNoPattern;
    public Selectable backTraining;

    bool OnMainMenu;

    public Button selectedButton;
    public Button Easy, Hard, firstInput;
    public Toggle godModeToggle;
    public Text EasyDesc, HardDesc;

    public Slider masterVolume;
    public Slider musicVolume;
    public Slider sfxVolume;

    // cheatCode

    string cheatCode;

    // thumbnails
    public string[] thumbnailPaths;
    private Sprite[] patternThumbnails;

    /// <summary>
    /// True while the Solo and Coop buttons are shown under New Game; NewGame toggles it.
    /// </summary>
    private bool soloOrCoop;

    private void Start()
    {
        EasyDesc.enabled = false;
        HardDesc.enabled = false;
        OnMainMenu = true;

        // Thumbnails
        patternThumbnails = Resources.LoadAll<Sprite>("PatternThumbnails/");
        Debug.Log("thumbnailfound : " + patternThumbnails.Length);
        // Patterns are numbered from 1, so a sprite whose name starts with "3." goes to
        // patterns[2]; the first such sprite wins, and a pattern without one gets a new empty
        // sprite.
        int i = 1;
        foreach (GameObject pattern in patterns)
        {
            // The thumbnail image is looked up under the pattern entry's second child.
            Transform ThumbnailTransform = pattern.transform.GetChild(1);
            Sprite sprite = new Sprite();
            foreach (Sprite thumbnail in patternThumbnails)
            {
                Debug.Log("currName : " + thumbnail.name + " compared with " + i + ".");
                if (thumbnail.name.StartsWith(i + "."))
                {
                    print("added sprite of " + thumbnail.name + " to " + ThumbnailTransform.name);
                    sprite = thumbnail;
                    break;
                }
            }
            ThumbnailTransform.GetComponentInChildren<Image>().sprite = sprite;
            i++;
        }

        //Music
        SoundManager.GetInstance().PlayMusicMenu();

        // A savedLoop of -1 means there is no saved game, so Continue is left as it is; Update
        // repeats this check every frame.
        if (GameManager.savedLoop != -1)
            ContinueButton.GetComponent<Button>().interactable = true;
    }

    private void Update()
    {
        // With nothing selected the lookup throws, the exception is ignored and selectedButton
        // keeps its previous value, so the difficulty description follows the last selected
        // button.
        try
        {
            selectedButton = EventSystem.current.currentSelectedGameObject.GetComponent<Button>();
        }
        catch (Exception) { }

        // Cheat Code is Here !
        CheatCode(Input.inputString);

        if (selectedButton != null)
        {
            if (selectedButton == Easy)
            {
                EasyDesc.enabled = true;
                HardDesc.enabled = false;
            }
            else if (selectedButton == Hard)
            {
                EasyDesc.enabled = false;
                HardDesc.enabled = true;
            }
            else
            {
                EasyDesc.enabled = false;
                HardDesc.enabled = false;
            }
        }
        else
        {
            EasyDesc.enabled = false;
            HardDesc.enabled = false;
        }

        if (GameManager.savedLoop != -1)
            ContinueButton.GetComponent<Button>().interactable = true;

        if (Input.GetButtonDown("Cancel"))
            Back();
    }
    #region Cheat Code

    /// <summary>
    /// Buffers typed characters across frames and acts when the buffer equals a whole code; while
    /// it stays a prefix of either code it keeps growing.
    /// </summary>
    private void CheatCode(string actual)
    {
        string codeGod = "okhand";
        string codeKpop = "kpoplul";

        cheatCode += actual;

        // Example: typing o, then k, then h keeps the buffer a prefix of the god code; typing x
        // after ok clears it, and the loop stops because the buffer is now empty.
        bool matching = true;
        // Each typed character must match the same position in either code, or the buffer is
        // cleared. A position past the end of a code is a mismatch for that code.
        for (int i = 0; i < cheatCode.Length; i++)
        {
            if (i >= codeKpop.Length || !codeKpop[i].Equals(cheatCode[i]))
            {
                if (i >= codeGod.Length || !codeGod[i].Equals(cheatCode[i]))
                {
                    cheatCode = string.Empty;
                    matching = false;
                }
            }
        }

        if (matching)
        {
            // Completing the god code only unlocks the toggle; ActivateGodMode sets the flag once
            // the player turns it on.
            if (codeGod.Equals(cheatCode))
            {
                godModeToggle.interactable = true;
                cheatCode = string.Empty;
            }

            // Each completion flips kpopmode and restarts the menu music so the change is heard at
            // once.
            if (codeKpop.Equals(cheatCode))
            {
                cheatCode = string.Empty;
                print("switched!");
                SoundManager.GetInstance().kpopmode = !SoundManager.GetInstance().kpopmode;
                SoundManager.GetInstance().PlayMusicMenu();
            }
        }
    }

    #endregion

    //Buttons
    #region 

    //SETTINGS
    public void ActivateGodMode()
    {
        GameManager.godmode = godModeToggle.isOn;
    }

    public void UpdateMasterVolume()
    {
        // The slider value is divided by its maximum, so 7 on a slider with maxValue 10 sends 0.7.
        SoundManager.GetInstance().UpdateVolume(masterVolume.value / masterVolume.maxValue, SoundManager.AudioChannel.Master);
    }

    public void UpdateMusicVolume()
    {
        SoundManager.GetInstance().UpdateVolume(musicVolume.value / musicVolume.maxValue, SoundManager.AudioChannel.Music);
    }

    public void UpdateSfxVolume()
    {
        SoundManager.GetInstance().UpdateVolume(sfxVolume.value / sfxVolume.maxValue, SoundManager.AudioChannel.SFX);
        // Plays a sample sound so the new effects level can be heard.
        SoundManager.GetInstance().PlayBossDamage();
    }

    //MENU MAIN
    public void NewGame()
    {
        SoundManager.GetInstance().PlayButtonClick();

        // A second press on New Game closes the Solo and Coop choice and returns focus to New
        // Game.
        if (!soloOrCoop)
        {
            soloOrCoop = true;
            SoloButton.SetActive(true);
            CoopButton.SetActive(true);
            SoloButton.GetComponent<Selectable>().Select();
        }
        else
        {
            soloOrCoop = false;
            SoloButton.SetActive(false);
            CoopButton.SetActive(false);
            NewGameButton.GetComponent<Selectable>().Select();
        }
    }

    public void Solo()
    {
        OnMainMenu = false;

        SoundManager.GetInstance().PlayButtonClick();
        GameManager.coop = false;

        // Only the first input slot is set for solo play.
        Player.inputs[0] = "solo";

        MenuGroup.SetActive(false);
        NewGameGroup.SetActive(true);

        Easy.GetComponent<Selectable>().Select();
    }

    public void Coop()
    {
        OnMainMenu = false;
        SoundManager.GetInstance().PlayButtonClick();
        GameManager.coop = true;

        MenuGroup.SetActive(false);
        CoopInputsGroup.SetActive(true);
        firstInput.GetComponent<Selectable>().Select();
    }

    public void setCoopInputs(int choice)
    {
        // Slot 0 is the first player and slot 1 the second; a choice outside 0 to 3 keeps whatever
        // the slots already held.
        switch (choice)
        {
            case 0:
                Player.inputs[0] = "coop keyboard 1";
                Player.inputs[1] = "coop keyboard 2";
                break;
            case 1:
                Player.inputs[0] = "coop keyboard";
                Player.inputs[1] = "coop gamepad 1";
                break;
            case 2:
                Player.inputs[0] = "coop gamepad 1";
                Player.inputs[1] = "coop keyboard";
                break;
            case 3:
                Player.inputs[0] = "coop gamepad 1";
                Player.inputs[1] = "coop gamepad 2";
                break;
        }

        CoopInputsGroup.SetActive(false);
        NewGameGroup.SetActive(true);

        Easy.GetComponent<Selectable>().Select();
    }

    public void LoadGame()
    {
        OnMainMenu = false;

        // Without a save the click does nothing, not even the click sound.
        if (GameManager.savedLoop != -1)
        {
            SoundManager.GetInstance().PlayButtonClick();
            GameManager.loadGame = true;
            StartCoroutine(LoadGameCo());
        }
    }

    IEnumerator LoadGameCo()
    {
        PanelLoadScreen.SetActive(true);
        AsyncOperation async = SceneManager.LoadSceneAsync("Game");
        // With activation held back, Unity stops reporting progress at 0.9 once loading is done,
        // which is why 0.9 marks completion below.
        async.allowSceneActivation = false;

        // Repeats every frame until progress reached 0.9 and then any key or one of the listed
        // buttons is pressed; a press made before loading finished does not count, because only
        // presses in later frames end the loop.
        while (async.progress < 0.9f || (!Input.anyKeyDown && !Input.GetButtonDown("Submit") && !Input.GetButtonDown("Cancel") && !Input.GetButtonDown("Focus player solo") && !Input.GetButtonDown("Reload") && !Input.GetButtonDown("Next")))
        {
            LoadingSlider.value = async.progress;

            // Once loaded, swaps the real bar and loading text for the fake bar and the press-key
            // prompt.
            if (async.progress >= 0.9f)
            {
                Loading.gameObject.SetActive(false);
                LoadingSlider.gameObject.SetActive(false);
                LoadingSliderFake.gameObject.SetActive(true);
                PressKey.gameObject.SetActive(true);
            }

            yield return 0;
        }

        // The Game scene activates only after that key press.
        async.allowSceneActivation = true;
    }

    public void LoadPattern(int changePage = 0)
    {
        OnMainMenu = false;
        SoundManager.GetInstance().PlayButtonClick();
        MenuGroup.SetActive(false);
        PatternsGroup.SetActive(true);

        // A bestPattern of -1 means no pattern reached yet, so only the alert and its back button
        // are shown.
        if (GameManager.bestPattern == -1)
        {
            AlerteNoPattern.SetActive(true);
            backTraining.Select();
        }
        else
        {
            //Patterns
            for (int i = (page * 10) - 10; i < (page * 10); i++)
            {
                if (GameManager.bestPattern - 1 >= i)
                {
                    patterns[i].SetActive(true);
                }
            }

            //Else Select
            PreviousPatternsButton.SetActive(page != 1);
            NextPatternsButton.SetActive(page != 10);

            // changePage tells where focus lands: 0 on the back button, -1 on Previous and 1 on
            // Next, each falling back to the other arrow when its own is hidden on the first or
            // tenth page.
            if (changePage == 0)
                backTraining.Select();

            if (changePage == -1)
            {
                if (PreviousPatternsButton.activeSelf)
                    PreviousPatternsButton.GetComponent<Selectable>().Select();
                else
                    NextPatternsButton.GetComponent<Selectable>().Select();
            }

            if (changePage == 1)
            {
                if (NextPatternsButton.activeSelf)
                    NextPatternsButton.GetComponent<Selectable>().Select();
                else
                    PreviousPatternsButton.GetComponent<Selectable>().Select();
            }
        }
    }

    public void NextPatterns()
    {
        SoundManager.GetInstance().PlayButtonClick();
        // All entries are hidden first so the new page shows only its own range.
        for (int i = 0; i < 100; i++)
            patterns[i].SetActive(false);

        page++;
        LoadPattern(1);
    }

    public void PreviousPatterns()
    {
        SoundManager.GetInstance().PlayButtonClick();
        for (int i = 0; i < 100; i++)
            patterns[i].SetActive(false);

        page--;
        LoadPattern(-1);
    }

    public void LaunchPattern()
    {
        SoundManager.GetInstance().PlayButtonClick();
        // The selected entry's GameObject name must be its pattern number as an integer.
        int nameInt = int.Parse(EventSystem.current.currentSelectedGameObject.name);
        GameManager.loadPatternStart = nameInt;
        StartCoroutine(LoadGameCo());
    }

    public void LaunchGame(int Difficulty)
    {
        SoundManager.GetInstance().PlayButtonClick();
        GameManager.difficulty = Difficulty;
        // A new game starts from its difficulty's lives, not from a save that Continue loaded.
        GameManager.loadGame = false;

        StartCoroutine(LoadGameCo());
    }

    public void Settings()
    {
        OnMainMenu = false;
        SoundManager.GetInstance().PlayButtonClick();
        MenuGroup.SetActive(false);
        SettingsGroup.SetActive(true);

        masterVolume.GetComponent<Selectable>().Select();
    }

    public void Credits()
    {
        OnMainMenu = false;
        SoundManager.GetInstance().PlayButtonClick();
        MenuGroup.SetActive(false);
        CreditsGroup.SetActive(true);

        backCredits.GetComponent<Selectable>().Select();
    }

    public void Quit()
    {
        OnMainMenu = false;
        SoundManager.GetInstance().PlayButtonClick();
        SaveLoad.Save();

        SceneManager.LoadScene("ProfilesMenu");
    }

    public void Back()
    {
        OnMainMenu = true;
        SoundManager.GetInstance().PlayButtonClick();
        // Every sub-panel is closed whichever one was open, so Back works from any panel and from
        // the main menu itself.
        SettingsGroup.SetActive(false); NewGameGroup.SetActive(false); CoopInputsGroup.SetActive(false); CreditsGroup.SetActive(false);
        PatternsGroup.SetActive(false);
        for (int i = 0; i < 100; i++)
            patterns[i].SetActive(false);

        PreviousPatternsButton.SetActive(false); NextPatternsButton.SetActive(false);
        page = 1;
        AlerteNoPattern.SetActive(false);
        MenuGroup.SetActive(true);

        NewGameButton.GetComponent<Selectable>().Select();

        // If Solo and Coop were open, NewGame toggles them shut and selects New Game again,
        // playing a second click.
        if(soloOrCoop)
            NewGame();
    }

    public void OnApplicationQuit()
    {
        SaveLoad.Save();
    }
    #endregion
}
