/*
 * Runs the profile screen shown before the main menu. Start loads saved data, resets the chosen
 * slot to -1 and fills three slot widgets with name, best pattern and thumbnail. Clicking a filled
 * slot loads that profile and opens the Menu scene, while an empty slot opens name entry first.
 * GameManager.profileNumber carries the chosen slot from ProfileOnClick to StartWithProfile, so
 * the click must come first.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Diagnostics;
using UnityEngine.EventSystems;

public class ProfilesMenu : MonoBehaviour
{

    //Profiles Select
    public GameObject MenuGroup;
    public GameObject CreateProfileGroup;
    public GameObject[] profiles;
    public InputField inputField;
    /// <summary>
    /// Whether the name field had focus in the previous frame; Submit creates the profile only
    /// then.
    /// </summary>
    bool allowEnter;
    public Text inputFieldText;

    //LoadingScreen
    public GameObject PanelLoadScreen;
    public Slider LoadingSlider;
    public Slider LoadingSliderFake;
    public Text PressKey;
    public Text Loading;

    public Button selectedButton;

    bool OnMainMenu;

    // thumbnails
    string cheatCode;
    private Sprite[] patternThumbnails;

    private void Start()
    {
        allowEnter = false;

        //Load Profiles Datas
        SaveLoad.Load();
        GameManager.profileNumber = -1;

        // Exactly three slots are read, so profiles and profilesDatas need at least three entries;
        // a null entry is an empty slot.
        for (int i = 0; i < 3; i++)
        {
            //Init
            ProfileInfos info = ProfilesDatas.profilesDatas[i];
            foreach (Transform child in profiles[i].transform)
            {
                if (child.name.Equals("ProfileName"))
                {
                    child.GetComponent<Text>().text = info == null ? "Create Profile" : info.profileName;
                }

                if (child.name.Equals("BestLoop"))
                {
                    // A best pattern of -1 is shown as 0, and an empty slot shows nothing.
                    child.GetComponent<Text>().text = info == null ? string.Empty : (info.bestPattern == -1 ? 0 : info.bestPattern).ToString();
                }

                if (child.name.Equals("Thumbnail") && info != null)
                {
                    patternThumbnails = Resources.LoadAll<Sprite>("PatternThumbnails/");
                    foreach (var sprite in patternThumbnails)
                    {
                        // Every sprite whose name starts with the best pattern number and a dot is
                        // assigned, so the last match in load order wins; the thumbnail stays
                        // hidden while the best pattern is -1.
                        if (sprite.name.StartsWith(info.bestPattern + ".") && !sprite.name.EndsWith(".meta"))
                        {
                            child.GetComponent<Image>().sprite = sprite;
                        }
                    }
                    child.gameObject.SetActive(info.bestPattern != -1);
                }
            }
        }


        OnMainMenu = true;
        SoundManager.GetInstance().PlayMusicMenu();
    }
    private void Update()
    {
        // Submit is tested against focus from the previous frame, then allowEnter is cleared and
        // refreshed from the field's focus on the next frame.
        if (allowEnter && Input.GetButtonDown("Submit"))
        {
            CreateProfile();
            allowEnter = false;
        }
        else
        {
            allowEnter = inputField.isFocused;
        }

        try
        {
            selectedButton = EventSystem.current.currentSelectedGameObject.GetComponent<Button>();
        }
        catch (System.Exception) { }

        if (Input.GetButtonDown("Cancel"))
            Back();
    }

    //Buttons
    #region 

    //CREATE OR SELECT PROFILE
    public void ProfileOnClick(int profile)
    {
        SoundManager.GetInstance().PlayButtonClick();

        GameManager.profileNumber = profile;
        // A null slot goes to name entry; otherwise the saved profile starts right away.
        if (ProfilesDatas.profilesDatas[profile] == null)
        {
            MenuGroup.SetActive(false);
            CreateProfileGroup.SetActive(true);
            inputField.GetComponent<Selectable>().Select();
        }
        else
        {
            StartWithProfile(false);
        }
    }

    //Create the profile
    public void CreateProfile()
    {
        bool allowCreate = true;
        string profileName = inputFieldText.text;

        // Names of 3 to 15 characters in Unicode normalization form C pass; any other name is
        // ignored without a sound.
        if (profileName.Length < 3) allowCreate = false;
        if (profileName.Length > 15) allowCreate = false;
        if (!profileName.IsNormalized()) allowCreate = false;

        if (allowCreate)
        {
            SoundManager.GetInstance().PlayButtonClick();
            StartWithProfile(true);
        }
    }

    public void StartWithProfile(bool create)
    {
        if (create)
        {
            // A new profile is built from the typed text; an existing one is taken from the slot
            // chosen in ProfileOnClick.
            ProfileInfos.currentInstance = ProfileInfos.blankProfile(inputFieldText.text);
        }
        else
        {
            ProfileInfos.currentInstance = ProfilesDatas.profilesDatas[GameManager.profileNumber];
        }

        ProfileInfos.currentInstance.LoadProfile();

        SceneManager.LoadScene("Menu");
    }

    public void DeleteProfile(int profile)
    {
        SoundManager.GetInstance().PlayButtonClick();
        // Only the in-memory slot is cleared; this method does not call SaveLoad.Save.
        ProfilesDatas.profilesDatas[profile] = null;

        foreach (Transform child in profiles[profile].transform)
        {
            if (child.name.Equals("ProfileName"))
            {
                child.GetComponent<Text>().text = "Create Profile";
            }

            if (child.name.Equals("BestLoop"))
            {
                child.GetComponent<Text>().text = string.Empty;
            }

            if (child.name.Equals("Thumbnail"))
                child.gameObject.SetActive(false);
        }
    }

    public void QuitGame()
    {
        OnMainMenu = false;
        SoundManager.GetInstance().PlayButtonClick();
        // Saves explicitly because killing the process ends it at once, without Unity's quit
        // callbacks.
        OnApplicationQuit();

        Process.GetCurrentProcess().Kill();
    }

    public void Back()
    {
        OnMainMenu = true;
        SoundManager.GetInstance().PlayButtonClick();
        CreateProfileGroup.SetActive(false);
        MenuGroup.SetActive(true);
        // Resets the chosen slot to -1, as in Start, so no slot counts as chosen after leaving
        // name entry.
        GameManager.profileNumber = -1;
    }

    public void OnApplicationQuit()
    {
        SaveLoad.Save();
    }
    #endregion
}
