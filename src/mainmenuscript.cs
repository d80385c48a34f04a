/*
 * Runs the main menu scene. On Start it replaces any existing DataFromMenu object with a new one
 * from the prefab, picks a random seed, refreshes the UI and settings, and may continue the last
 * save automatically. Buttons and toggles write the player's choices (seed, biome, start car, load
 * and multiplayer flags, save name) into that DataFromMenuScript instance before
 * SceneManager.LoadScene is called. The seed, Discord and news panels are toggled through one
 * shared flag and PressedSomeHide, so at most one of them is open at a time. Update keeps the
 * clock, the multiplayer button and the main menu's visibility in sync every frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.UI;
using UnityEngine.XR;
using UnityEngine.Rendering.PostProcessing;
using System.IO;



public class mainmenuscript : MonoBehaviour
{
    public GameObject mainMenuVillanyoszlopPrefab;
    /// <summary>
    /// Filled in Start with one ropeScript per entry of mainMenuVillanyoszlops, at the same index.
    /// </summary>
    ropeScript[] mainMenuVillanyoszlopRopes;
    public Transform[] mainMenuVillanyoszlops;
    /// <summary>
    /// Assigned in Start, so it is null until this component's Start has run.
    /// </summary>
    public static mainmenuscript mainmenu;
    public GameObject postProcessing;
    public gamemodesettingsscript gsettings;
    public newSaveScreenScript saveScreen;
    public GameObject MainMenuStuff;
    public GameObject SaveScreenObj;
    public GameObject SettingsScreenObj;
    public GameObject Sorry;
    public Toggle TAutoClutch;
    public Toggle TAutoShift;
    public GameObject Gdiscord;
    public TMP_InputField IFseedTMP;
    public int seed;
    public string biome;
    public Transform Canvas;
    public GameObject GLoadText;
    public DataFromMenuScript DFMS;
    public GameObject DFMSPrefab;
    public GameObject SeedObj;
    public TextMeshProUGUI DistanceDriven;
    public GameObject cheatScreen;
    public GameObject BContinue;
    public GameObject BStart;
    public GameObject BLoad;
    public GameObject BMulti;
    public TextMeshProUGUI TVersion;
    public TextMeshProUGUI TClock;
    public settingsscript Settings;
    public bool started;
    public menuIkScript menuCharacter;

    /// <summary>
    /// Holds the state a popup should end in, worked out before PressedSomeHide closes all popups.
    /// Pressing an open popup's button closes it, and pressing a closed one opens it alone.
    /// </summary>
    bool hideOrShow;

    public GameObject newsButton;
    public GameObject newsObj;
    public TextMeshProUGUI newsText;

    void Start()
    {

        mainmenu = this;

        if (SeedObj.activeSelf)
            SeedObj.SetActive(false);
        if (Gdiscord.activeSelf)
            Gdiscord.SetActive(false);

        RefreshNewsText();

        // if the data from menu already exists, destroy, then create new
        Debug.Log("CLOG mainmenuscript START");
        // Finding an existing DataFromMenu means the menu has been entered before. The old object
        // is destroyed, and restarted stops auto-continue from firing again.
        GameObject D = GameObject.Find("DataFromMenu");
        bool restarted = false;
        if (D != null)
        {
            Destroy(D);
            restarted = true;
        }
        D = Instantiate(DFMSPrefab);
        D.name = "DataFromMenu";
        DFMS = D.GetComponent<DataFromMenuScript>();

        // chnewSeed writes into DFMS, so it must run after DFMS is assigned above.
        chnewSeed();
        Refresh();
        Settings.FStart();

        RefreshAutoStuff();

        // Auto-continue happens only on the first entry to the menu, when the setting is on and
        // saveScreen reports a save that can be continued.
        if (!restarted)
            if (Settings.S.BAutoLoad)
                if (saveScreen.CanContinue())
                    PressedContinue();

        Application.targetFrameRate = 30;
        Time.timeScale = 1;
        menuCharacter.FStart();
        started = true;
        if (sns.s != null)
            sns.s.gotSpawnPos = false;


        // One prefab is spawned at each pole transform, and the ropeScript is taken from its
        // children. Each rope is then connected to the next one, so N poles give N-1 connections,
        // and zero or one pole gives none.
        mainMenuVillanyoszlopRopes = new ropeScript[mainMenuVillanyoszlops.Length];
		for (int i = 0; i < mainMenuVillanyoszlops.Length; i++)
		{
			mainMenuVillanyoszlopRopes[i] = Instantiate(mainMenuVillanyoszlopPrefab, mainMenuVillanyoszlops[i].position, mainMenuVillanyoszlops[i].rotation).GetComponentInChildren<ropeScript>();
		}
		for (int i = 0; i < mainMenuVillanyoszlops.Length - 1; i++)
		{
			mainMenuVillanyoszlopRopes[i].Connect(mainMenuVillanyoszlopRopes[i + 1]);
		}

        mainScript2.s.UpdVRCanv(true);

    }

    public void Tcheat()
    {
        cheatScreen.SetActive(!cheatScreen.activeSelf);
    }

    void Update()
    {
        // In VR the cursor is hidden and locked again on every frame.
        if (XRSettings.enabled)
        {
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
        }
        BMulti.SetActive(SteamManager.Initialized && !mainScript2.s.disableMultiplayer);

        // If time formatting throws, the clock falls back to a placeholder instead of stopping
        // Update.
        try
        {
            TClock.text = System.DateTime.Now.ToString("HH:mm");
        }
        catch
        {
            TClock.text = "--:--";
        }

        // The main menu is shown only while neither the save screen nor the settings screen is
        // active.
        MainMenuStuff.SetActive(!SaveScreenObj.activeSelf && !SettingsScreenObj.activeSelf);

        // Escape only backs out of the settings screen. It does nothing on the other screens.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (Settings.gameObject.activeSelf)
                Settings.PBack();
        }

    }


    public void Refresh()
    {
        // The {0:0} formats round the distance to a whole number with no decimals.
        DistanceDriven.text = " " + string.Format("{0:0}: {1:0}{2:0}", ls.l.g(ls.w.mdistancedriven), mainscript.DistanceRead(), ls.l.g(ls.w.mkm));
        BContinue.SetActive(saveScreen.CanContinue());
        TVersion.text = "v" + Application.version + " ";
        gsettings.RefreshDropDownLanguage();
    }

    public void PressedSeed()
    {
        hideOrShow = !SeedObj.activeSelf;
        PressedSomeHide();
        SeedObj.SetActive(hideOrShow);
    }

    public void PressedCopy()
    {

        // A throwaway TextEditor puts the fixed string on the system clipboard through SelectAll
        // and Copy.
        TextEditor textEditor = new TextEditor();
        textEditor.text = "https://discord.gg/example";
        textEditor.SelectAll();
        textEditor.Copy();
    }
    public void PressedDiscord()
    {
        hideOrShow = !Gdiscord.activeSelf;
        PressedSomeHide();
        Gdiscord.SetActive(hideOrShow);
    }
    public void PressedResetDist()
    {
        mainscript.DistanceReset();
        // Rebuilds the same text as Refresh, so the reset value shows at once.
        DistanceDriven.text = " " + string.Format("{0:0}: {1:0}{2:0}", ls.l.g(ls.w.mdistancedriven), mainscript.DistanceRead(), ls.l.g(ls.w.mkm));
    }

    public void PressedLoadScene(string s)
    {
        Debug.Log("CLOG mainmenuscript PressedLoadScene");
        Instantiate(GLoadText, Canvas);
        // load and multi are both false, which marks a new single-player game in scene s.
        DFMS.load = false;
        DFMS.multi = false;
        SceneManager.LoadScene(s);
    }


    public void PressedJoinLobby(int _seed)
    {
        Instantiate(GLoadText, Canvas);
        // The lobby's seed overwrites whatever seed was chosen in the menu.
        DFMS.seed = _seed;
        DFMS.multi = true;
        DFMS.load = false;
        SceneManager.LoadScene("SceneNewRandom");
    }
    public void PressedLoadGame(string s)
    {
        Debug.Log("CLOG mainmenuscript PressedLoadGame");
        // load is true, and savefilename tells the loaded scene which save to read.
        DFMS.load = true;
        DFMS.multi = false;
        DFMS.savefilename = s;
        SceneManager.LoadScene("SceneNewRandom");
    }

    public void PressedExit()
    {
        Debug.Log("CLOG mainmenuscript PressedExit");
        Application.Quit();
    }
    public void PressedContinue()
    {
        Instantiate(GLoadText, Canvas);
        // Continue passes the path of the last save to saveScreen.Load.
        saveScreen.Load(mainscript.GetLastSavePath());
    }

    public void chSeed()
    {
        // If parsing fails, text starting with '-' becomes int.MinValue, any other text becomes
        // int.MaxValue, and empty text becomes 0. For example, "99999999999" gives 2147483647 and
        // "-abc" gives -2147483648.
        try { seed = int.Parse(IFseedTMP.text); } catch
        {
            if (IFseedTMP.text.Length > 0)
                if (IFseedTMP.text[0] == '-') seed = int.MinValue; else seed = int.MaxValue;
            else seed = 0;
        }
        // Writes the value back to the field, so the field always shows the seed that was actually
        // used.
        IFseedTMP.text = seed.ToString();
        DFMS.seed = seed;
    }


    public void chnewSeed()
    {
        // Random.Range with int arguments excludes the maximum, so int.MaxValue is never picked
        // here.
        IFseedTMP.text = Random.Range(int.MinValue, int.MaxValue).ToString();
        chSeed();
    }

    public void chBiome(string s)
    {
        biome = s;
        DFMS.biome = biome;
    }

    public void chCar(int i)
    {
        // The dropdown index is cast straight to the CarType value.
        DFMS.startcar = (itemdatabase.CarType)i;
    }

    public void SetAutoClutch()
    {
        // Both auto toggles follow the same order: FStart, write the setting, refresh the settings
        // menu, notify, save, and then resync the menu toggles.
        Settings.FStart();
        Settings.S.BAutoClutch = TAutoClutch.isOn;
        Settings.RefreshMenu();
        Settings.OnChangedAnything();
        Settings.SaveSettings();
        RefreshAutoStuff();
    }

    public void SetAutoShift()
    {
        Settings.FStart();
        Settings.S.BAutoShift = TAutoShift.isOn;
        Settings.RefreshMenu();
        Settings.OnChangedAnything();
        Settings.SaveSettings();
        RefreshAutoStuff();
    }

    public void SetPeaceful()
    {
        // Returns early while the settings screen is active or before Start has set started. Only
        // changes made from the main menu after startup are applied and saved.
        if (Settings.gameObject.activeSelf)
            return;
        if (!started)
            return;

        Settings.FStart();
        gsettings.SetPeaceful();
        Settings.OnChangedAnything();
        Settings.SaveSettings();
    }

    public void RefreshAutoStuff()
    {
        Debug.Log("RefreshAutoStuff()");
        TAutoClutch.SetIsOnWithoutNotify(Settings.S.BAutoClutch);
        // Auto shift can only be changed while auto clutch is on. SetIsOnWithoutNotify changes the
        // toggles without firing their onValueChanged listeners.
        TAutoShift.interactable = TAutoClutch.isOn;
        TAutoShift.SetIsOnWithoutNotify(Settings.S.BAutoShift);
    }


    public void News()
    {
        hideOrShow = !newsObj.activeSelf;
        PressedSomeHide();
        newsObj.SetActive(hideOrShow);
    }

    public void RefreshNewsText()
    {
        // Reads news.txt from Application.dataPath. A missing, empty or unreadable file hides both
        // the news panel and its button. A non-empty file shows only the button, and the panel
        // stays closed until News is pressed.
        string filePath = Application.dataPath + "/news.txt";
        if (System.IO.File.Exists(filePath))
        {
            Debug.Log("CLOG news.txt exists, path:" + filePath);
            try
            {
                using (StreamReader reader = new StreamReader(filePath))
                {
                    newsText.text = reader.ReadToEnd();
                }

                if (newsText.text.Length == 0)
                {
                    newsObj.SetActive(false);
                    newsButton.SetActive(false);
                    Debug.Log("CLOG news.txt Length=0");
                }
                else
                {
                    newsButton.SetActive(true);
                    newsObj.SetActive(false);
                    Debug.Log("CLOG news.txt ready, Length: " + newsText.text.Length.ToString());
                }
            }
            catch
            {
                newsObj.SetActive(false);
                newsButton.SetActive(false);
                Debug.Log("CLOG news.txt couldn't read");
            }
        }
        else
        {
            newsObj.SetActive(false);
            newsButton.SetActive(false);
            Debug.Log("CLOG news.txt doesn't exists, path:" + filePath);
        }
    }

    public void PressedFriendsList()
    {
        // Closes the other popups before opening the lobby's menu.
        PressedSomeHide();
        sns.s.lobby.PressedMenuOpen();
    }
    public void PressedSomeHide()
    {
        Gdiscord.SetActive(false);
        newsObj.SetActive(false);
        SeedObj.SetActive(false);
    }
}
