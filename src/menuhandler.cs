/*
 * Runs the in-game menu and some on-screen text. Update runs every frame and sets what is shown:
 * the multiplayer button, the audio listener, the axis readout, the FPS counter and the menu
 * panels, based on settings and mainscript.M state. FStart prepares a session in one of two ways.
 * It either creates a DataFromMenu object with a seed and start car, or it reads one that already
 * exists and loads a save when asked, then copies seed, cars, multiplayer flag and biome into
 * mainscript.M. RandomStartCar turns the current clock into a point on weighted cumulative
 * thresholds. The Pressed methods are button handlers that switch the exit confirmation widgets
 * and pass work to settings, saving, the lobby or scene loading.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Steamworks;
using TMPro;

public class menuhandler : MonoBehaviour
{
    public Image menuOverlayBG, menuOverlayBGKeret;
    public Sprite[] menuOverlayBGs, menuOverlayBGsKeret;
    public ls language;
    public Canvas canv;
    public Transform canv2;
    public GameObject KarfiolLeves, DFMSPrefab, DisappearWhenExit;
    public GameObject menuBackgroundObj;
    public Image menuBackGroundImage;
    public TerrainGenerationSettings terrainGenerationSettings;

    public GameObject GLoadText;
    public Slider GLoadRoadBar;

    public GameObject GSteerValues;
    public Text TSteer, TThrottle, TBrake, TClutch, THandBrake;

    public GameObject GAutoSaving;
    public GameObject GItemHelp, GClock;
    public TextMeshProUGUI TClock, TVersion;
    public Text TCoord, TStat, ThelpText, ThelpText2;

    public GameObject ButtonMainMenu, ButtonExit, SureExit;
    public GameObject ButtonMulti, GhelpText;

    public GameObject GCantSleep, GCanSleep;
    public Slider SSleepValue;

    public TMP_InputField IF_Seed;

    public Transform TCrossHair;

    public GameObject GCMain;
    public Image GCDef, GCF, GCE, GCAdjust, GCWeapon, GCLMB, GCMMB, GCPickup, GCCanPickup;
    public Image[] GCPickups;
    public Image GCTooHeavy, GCDismount;

    public Sprite IAdjust, IMount, IFill, IDrink, IPush, ISwitch, IHose, ISit, ISit2, ICap, IRadioTune, IRadioVolume, ISink, ISlide, ISlideV, IAttach;

    public Image GC, GC2;
    public GameObject GV;
    public Text TextV;
    public GameObject GE, ShiftR;
    public Text TextE, TextShiftR;
    public GameObject GPickup;
    public Text TextPickup;
    public GameObject GMount;
    public Text TextMount;
    public GameObject GPush;
    public Text TextPush;
    public GameObject GG;
    public Text TextG;
    public GameObject GMMB;
    public Text TextMMB;
    public GameObject GR;
    public Text TextR;
    public GameObject Tab;
    public Text TextTab;
    public Text TextVRRecenter;
    public Text TextMoveRotateHelp;

    public Text TextCF1, TextCF2, TextCC1, TextCC2;

    public Text LMB, LMB2, TSens, TdefFov, TdriveFov, TdrawDistance, TTargetFrameRate, TTankCap, TAmmo1, TAmmo2;
    public Shadow TTankCapShadow;
    public int defTankCapTextSize, TankCapTextSize3D;
    public Vector2 defTankCapShadow, TankCapShadow3D;
    public Slider SlidThrowForce, SlMouseSens;

    public bool loadFinished;

    public Text TextFps, TextFps2;
    /// <summary>
    /// Unscaled time of the last FPS text refresh; Update compares against it so the counter
    /// changes at most twice per second.
    /// </summary>
    public float FlastFpsTime;

    public GameObject Menu;

    public Slider SPiss, SShit, SHp, SWater, SFood;
    public GameObject TDringking;

    public Image survivalSliderHP, survivalSliderHPIcon, survivalSliderHPBG;
    public Image survivalSliderFood, survivalSliderFoodIcon, survivalSliderFoodBG;
    public Image survivalSliderWater, survivalSliderWaterIcon, survivalSliderWaterBG;
    public Image survivalSliderPiss, survivalSliderPissIcon, survivalSliderPissBG;
    public Image survivalSliderShit, survivalSliderShitIcon, survivalSliderShitBG;

    public GameObject GInventory;
    /// <summary>
    /// Inventory slot images, each pairing two Image references B and F, serialized so they can be
    /// assigned in the inspector.
    /// </summary>
    public List<InvImg> inventory = new List<InvImg>();
    [Serializable] public class InvImg { public Image B, F; }

    public settingsscript Settings;
    public newSaveScreenScript saveScreen;
    public GameObject SettingsObject, SaveLoadObject;

    public DataFromMenuScript DFMS;
    public AudioListener listener;

    public kaposztaleves Kaposztaleves;

    public Toggle TBabfozelek;

    /// <summary>
    /// Runs every frame, so each SetActive here is re-applied continuously and overrides any change
    /// made elsewhere between frames.
    /// </summary>
    void Update()
    {
        // The multiplayer button appears only when Steam has initialized and multiplayer is not
        // disabled; either condition alone hides it.
        ButtonMulti.SetActive(SteamManager.Initialized && !mainScript2.s.disableMultiplayer);
        listener.enabled = !mainscript.M.died;

        GSteerValues.SetActive(settingsscript.s.S.CBShowAxesInGame);

        // Unscaled time keeps the counter moving even when Time.timeScale is zero. The shown value
        // is one frame's rate, truncated to int, not an average: a 0.016 s frame shows 62.
        if (settingsscript.s.S.BShowFps)
        {
            if (Time.unscaledTime - FlastFpsTime >= 0.5f)
            {
                TextFps.text = ((int)(1.0f / Time.unscaledDeltaTime)).ToString();
                TextFps2.text = TextFps.text;
                FlastFpsTime = Time.unscaledTime;
            }
        }
        // Switched off first on every frame so that a locked cursor, or a null Kaposztaleves,
        // leaves it hidden without a separate else branch.
        KarfiolLeves.SetActive(false);
        if (!mainscript.M.crsrLocked)
        {
            if (Kaposztaleves != null)
            {
                KarfiolLeves.SetActive(true);
                Kaposztaleves.ImgColorDisplay.color = Kaposztaleves.GetPaintColor();
                Kaposztaleves.gameObject.SetActive(TBabfozelek.isOn);
            }
            // The main menu panel stays hidden while either the save/load or the settings panel is
            // open, so only one of them shows at a time.
            Menu.SetActive(!SaveLoadObject.activeSelf && !SettingsObject.activeSelf);
        }
    }

    /// <summary>
    /// Both arrays are indexed with the same random value, so they must be parallel, menuOverlayBGs
    /// must be non-empty, and menuOverlayBGsKeret must be at least as long. Random.Range(0, 0)
    /// returns 0, which would index an empty array.
    /// </summary>
    public void RandomImage()
    {
        int s = UnityEngine.Random.Range(0, menuOverlayBGs.Length);
        menuOverlayBG.sprite = menuOverlayBGs[s];
        menuOverlayBGKeret.sprite = menuOverlayBGsKeret[s];
    }

    /// <summary>
    /// Builds two pairs of columns: an action label text and a key text for on-foot controls, and
    /// the same for vehicle controls. The Nth line of each label text must match the Nth line of
    /// its key text, so any entry added or reordered on one side needs the same change on the
    /// other.
    /// </summary>
    public void UpdText()
    {
        // 32 lines here line up with 32 lines in TextCF2; for example pickup and mount/dismount
        // both pair with the f key, which is why f appears twice there.
        TextCF1.text = ls.l.g(ls.w.forward) + ":\n" + ls.l.g(ls.w.backward) + ":\n" + ls.l.g(ls.w.left) + ":\n"
            + ls.l.g(ls.w.right) + ":\n" + ls.l.g(ls.w.jump) + ":\n" + ls.l.g(ls.w.run) + ":\n"
            + ls.l.g(ls.w.crouch) + ":\n" + ls.l.g(ls.w.smoothcrouch) + ":\n" + ls.l.g(ls.w.use) + ":\n" + ls.l.g(ls.w.pickup) + ":\n" + ls.l.g(ls.w.mount)+"/" + ls.l.g(ls.w.dismount) + ":\n"
            + ls.l.g(ls.w.attach) + ":\n" + ls.l.g(ls.w.move) + ":\n" + ls.l.g(ls.w.rotate) + ":\n"
            + ls.l.g(ls.w.equip) + ":\n" + ls.l.g(ls.w.inventory) + ":\n" + ls.l.g(ls.w.reload) + ":\n" + ls.l.g(ls.w.sleep) + ":\n"
            + ls.l.g(ls.w.burp) + "/" + ls.l.g(ls.w.fart) + ":\n" + ls.l.g(ls.w.piss) + ":\n" + ls.l.g(ls.w.look) + ":\n" + ls.l.g(ls.w.lean) + ":\n"
            + ls.l.g(ls.w.takeoffaccessories) + ":\n" + ls.l.g(ls.w.zoom) + ":\n" + ls.l.g(ls.w.rubwave) + ":\n" + ls.l.g(ls.w.hum) + ":\n" + ls.l.g(ls.w.eatsmoke) + ":\n" + ls.l.g(ls.w.hidehud) + ":\n"
            + ls.l.g(ls.w.smalldropcam) + ":\n" + ls.l.g(ls.w.m3dscreenshot) + ":\n" + ls.l.g(ls.w.screenshot360) + ":\n"
            + ls.l.g(ls.w.camera360) + ":\n";
        TextCF2.text = ls.l.g(ls.w.w) + "\n" + ls.l.g(ls.w.s) + "\n" + ls.l.g(ls.w.a) + "\n"
            + ls.l.g(ls.w.d) + "\n" + ls.l.g(ls.w.space) + "\n" + ls.l.g(ls.w.shift) + "\n" + ls.l.g(ls.w.ctrl) + "\n"
            + ls.l.g(ls.w.scroll) + "\n" + ls.l.g(ls.w.e) + "\n" + ls.l.g(ls.w.f) + "\n" + ls.l.g(ls.w.f) + "\n" + ls.l.g(ls.w.g) + "\n" + ls.l.g(ls.w.rmb) + "\n"
            + ls.l.g(ls.w.mmb) + "\n" + ls.l.g(ls.w.tab) + "\n" + ls.l.g(ls.w.szamok) + "\n"
            + ls.l.g(ls.w.r) + "\n" + ls.l.g(ls.w.v) + "\n" + ls.l.g(ls.w.b) + "\n" + ls.l.g(ls.w.p) + "\n"
            + ls.l.g(ls.w.holdq) + "\n" + ls.l.g(ls.w.q) + "\n" + ls.l.g(ls.w.x) + "\n" + ls.l.g(ls.w.z) + "/" + ls.l.g(ls.w.y) + "\n" + ls.l.g(ls.w.alt) + "\n"
            + ls.l.g(ls.w.capslock) + "\n" + ls.l.g(ls.w.capslock) + "\n" + ls.l.g(ls.w.backspace) + "\n"
            + ls.l.g(ls.w.f4) + "\n" + ls.l.g(ls.w.f5) + "\n" + ls.l.g(ls.w.f6) + "\n" + ls.l.g(ls.w.f7) + "\n";
        // 15 vehicle actions here pair line by line with the 15 key entries of TextCC2; steering
        // is one line pairing with a/d, and shiftgear pairs with n+szamok.
        TextCC1.text = ls.l.g(ls.w.accelerate) + ":\n" + ls.l.g(ls.w.swbrake) + ":\n" + ls.l.g(ls.w.swsteer) + ":\n" + ls.l.g(ls.w.swhandbrake)
            + ":\n" + ls.l.g(ls.w.ignition) + ":\n" + ls.l.g(ls.w.swclutch) + ":\n" + ls.l.g(ls.w.shiftgear) + ":\n" + ls.l.g(ls.w.upshift) + ":\n" + ls.l.g(ls.w.downshift) + ":\n"
            + ls.l.g(ls.w.lights) + ":\n" + ls.l.g(ls.w.horn) + ":\n" + ls.l.g(ls.w.lean) + ":\n" + ls.l.g(ls.w.resetlean) + ":\n" + ls.l.g(ls.w.camera) + ":\n" + ls.l.g(ls.w.dropcamera) + ":\n";
        TextCC2.text = ls.l.g(ls.w.w) + "\n" + ls.l.g(ls.w.s) + "\n" + ls.l.g(ls.w.a) + "/" + ls.l.g(ls.w.d) + "\n" + ls.l.g(ls.w.space) + "\n"
            + ls.l.g(ls.w.i) + "\n" + ls.l.g(ls.w.ctrl) + "\n" + ls.l.g(ls.w.n) + "+" + ls.l.g(ls.w.szamok) + "\n"
            + ls.l.g(ls.w.uparrow) + "\n" + ls.l.g(ls.w.downarrow) + "\n" + ls.l.g(ls.w.l) + "\n"
            + ls.l.g(ls.w.h) + "\n" + ls.l.g(ls.w.q) + "\n" + ls.l.g(ls.w.tab) + "\n" + ls.l.g(ls.w.c) + "\n" + ls.l.g(ls.w.holdc) + "\n";
    }

    public void ChangeToVR()
    {
    }

    public void ChangeFromVR()
    {
    }

    /// <summary>
    /// Settings.FStart runs before anything else here, then the presence of an object named
    /// DataFromMenu picks the path: create fresh session data, or take it from that object.
    /// </summary>
    public void FStart()
    {
        Debug.Log("CLOG menuhandler FSTART");
        Settings.FStart();

        GameObject a = GameObject.Find("DataFromMenu");
        if (a == null)
        {
            // With no DataFromMenu object, the seed comes from terrainGenerationSettings when it
            // exists and does not ask for a random seed; otherwise any int from int.MinValue up to
            // but not including int.MaxValue.
            if (terrainGenerationSettings != null)
            {
                if (terrainGenerationSettings.randomSeed) mainscript.M.seed = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
                else mainscript.M.seed = terrainGenerationSettings.seed;
            }
            else mainscript.M.seed = UnityEngine.Random.Range(int.MinValue, int.MaxValue); ;
            mainscript.M.StartCar = RandomStartCar();
            a = Instantiate(DFMSPrefab);
            // The name is set so a later GameObject.Find("DataFromMenu") finds this instance.
            a.name = "DataFromMenu";
            DFMS = a.GetComponent<DataFromMenuScript>();
        }
        else
        {
            DFMS = a.GetComponent<DataFromMenuScript>();
            if (DFMS.load)
            {
                // The save is read before its seed and car values are copied. DFMS.seed set here
                // is then copied into mainscript.M.seed further down, so this order matters.
                savedatascript.d.saveScreen.ReadSave(DFMS.savefilename);
                DFMS.seed = savedatascript.d.data.properties.seed;
                mainscript.M.load = true;
                mainscript.M.DFMS = DFMS;
                // The saved currentCar integer is cast to CarType and written to DFMS, the player
                // and mainscript.M in one chained assignment; the start car is read separately
                // from its own saved field.
                DFMS.startcar = mainscript.M.player.currentCar = mainscript.M.currentCar = (itemdatabase.CarType)savedatascript.d.data.properties.currentCar;
                mainscript.M.StartCar = (itemdatabase.CarType)savedatascript.d.data.properties.startCar;
            }
            else
            {
                // CarType.notset means no car was chosen, so a weighted pick is used; any other
                // value is used as given and becomes the current car too.
                if (DFMS.startcar == itemdatabase.CarType.notset) mainscript.M.StartCar = RandomStartCar();
                else mainscript.M.StartCar = DFMS.startcar;
                mainscript.M.player.currentCar = mainscript.M.currentCar = mainscript.M.StartCar;
            }
            mainscript.M.multi = DFMS.multi;
            mainscript.M.seed = DFMS.seed;
            // A fixed terrain seed overrides the DataFromMenu seed, and this applies to loaded
            // saves as well as new games.
            if (terrainGenerationSettings != null && !terrainGenerationSettings.randomSeed) mainscript.M.seed = terrainGenerationSettings.seed;
            mainscript.M.biome = DFMS.biome;
        }
    }

    /// <summary>
    /// Relative weights, in the order that RandomStartCar checks them. RandomStartCar rewrites each
    /// one in place into a running total and adds them all into carMaxChance.
    /// </summary>
    float car01Chance = 100, car02Chance = 75, car02kChance = 65, car03Chance = 65, car03kChance = 55, car04Chance = 55, car05Chance = 55, car06Chance = 55, car06pChance = 55, car08Chance = 55, car08cChance = 55, car09Chance = 30, car09PChance = 30, car10Chance = 55, car10kChance = 55, carMaxChance;

    /// <summary>
    /// Scale of the clock-derived value st; the formula splits it into 833 steps per month, 416 per
    /// hour, 166 per minute and 192 per week, all by integer division.
    /// </summary>
    int stResolution = 10000;

    /// <summary>
    /// From zero, the running totals become 100, 175, 240, 305, 360, 415, 470, 525, 580, 635, 690,
    /// 720, 750, 805, 860, so carMaxChance is 860 and each car's share equals its weight.
    /// </summary>
    public itemdatabase.CarType RandomStartCar()
    {
        carMaxChance += car01Chance;
        car01Chance = carMaxChance;
        carMaxChance += car02Chance;
        car02Chance = carMaxChance;
        carMaxChance += car02kChance;
        car02kChance = carMaxChance;
        carMaxChance += car03Chance;
        car03Chance = carMaxChance;
        carMaxChance += car03kChance;
        car03kChance = carMaxChance;
        carMaxChance += car04Chance;
        car04Chance = carMaxChance;
        carMaxChance += car05Chance;
        car05Chance = carMaxChance;
        carMaxChance += car06Chance;
        car06Chance = carMaxChance;
        carMaxChance += car06pChance;
        car06pChance = carMaxChance;
        carMaxChance += car08Chance;
        car08Chance = carMaxChance;
        carMaxChance += car08cChance;
        car08cChance = carMaxChance;
        carMaxChance += car09Chance;
        car09Chance = carMaxChance;
        carMaxChance += car09PChance;
        car09PChance = carMaxChance;
        carMaxChance += car10Chance;
        car10Chance = carMaxChance;
        carMaxChance += car10kChance;
        car10kChance = carMaxChance;

        float selectedCar = 0;
        try
        {
            // All parts are parsed from formatted strings inside try, so any parse failure drops
            // to the random fallback below.
            int Year = Int32.Parse(System.DateTime.Now.ToString("yyyy"))% stResolution;
            int Month = Int32.Parse(System.DateTime.Now.ToString("MM"));
            int Day = Int32.Parse(System.DateTime.Now.ToString("dd"));
            // Integer division, so for instance month 3, day 14 gives 42 / 7 = 6; its parity
            // decides the mirror step further down.
            int WeekOfYear = Month * Day / 7;
            // Hour12 comes from the "HH" specifier (0 to 23) and Hour24 from "hh" (01 to 12); only
            // their sum enters the formula.
            int Hour12 = Int32.Parse(System.DateTime.Now.ToString("HH"));
            int Hour24 = Int32.Parse(System.DateTime.Now.ToString("hh"));
            int Minute = Int32.Parse(System.DateTime.Now.ToString("mm"));
            int st = (Year * (-5)) + (Month * (stResolution/12)) - (Day) + ((Hour12 + Hour24) * (stResolution / 24)) + (Minute * (stResolution / 60)) + (WeekOfYear * (stResolution / 52));

            while (st > stResolution) st -= stResolution;
            while (st < 0) st += stResolution;
            // On even WeekOfYear values st is mirrored, so 5985 becomes 4015.
            if (WeekOfYear % 2 == 0) st = stResolution-st;

            // InverseLerp scales st into 0 to 1, then the result is spread over the cumulative
            // total: st 4015 gives 0.4015 × 860 ≈ 345.3.
            selectedCar = Mathf.InverseLerp(0, stResolution, st) * carMaxChance;
            Debug.Log("CLOG datetime selectedCar: " + selectedCar + " ; st: "+st + " \\ "+stResolution);
        }
        catch
        {
            // Fallback when the date parts cannot be parsed: a uniform float between 0 and
            // carMaxChance.
            selectedCar = UnityEngine.Random.Range(0, carMaxChance);
            Debug.Log("CLOG random selectedCar: " + selectedCar);
        }

        // The checks run in ascending threshold order and the first bound above selectedCar wins:
        // 345.3 fails against 305 but is below 360, so car03k is returned.
        if (selectedCar < car01Chance)
        {
            Debug.Log("CLOG SelectedCar: " + itemdatabase.CarType.car01.ToString());
            return itemdatabase.CarType.car01;
        }
        if (selectedCar < car02Chance)
        {
            Debug.Log("CLOG SelectedCar: " + itemdatabase.CarType.car02.ToString());
            return itemdatabase.CarType.car02;
        }
        if (selectedCar < car02kChance)
        {
            Debug.Log("CLOG SelectedCar: " + itemdatabase.CarType.car02k.ToString());
            return itemdatabase.CarType.car02k;
        }
        if (selectedCar < car03Chance)
        {
            Debug.Log("CLOG SelectedCar: " + itemdatabase.CarType.car03.ToString());
            return itemdatabase.CarType.car03;
        }
        if (selectedCar < car03kChance)
        {
            Debug.Log("CLOG SelectedCar: " + itemdatabase.CarType.car03k.ToString());
            return itemdatabase.CarType.car03k;
        }
        if (selectedCar < car04Chance)
        {
            Debug.Log("CLOG SelectedCar: " + itemdatabase.CarType.car04.ToString());
            return itemdatabase.CarType.car04;
        }
        if (selectedCar < car05Chance)
        {
            Debug.Log("CLOG SelectedCar: " + itemdatabase.CarType.car05.ToString());
            return itemdatabase.CarType.car05;
        }
        if (selectedCar < car06Chance)
        {
            Debug.Log("CLOG SelectedCar: " + itemdatabase.CarType.car06.ToString());
            return itemdatabase.CarType.car06;
        }
        if (selectedCar < car06pChance)
        {
            Debug.Log("CLOG SelectedCar: " + itemdatabase.CarType.car06p.ToString());
            return itemdatabase.CarType.car06p;
        }
        if (selectedCar < car08Chance)
        {
            Debug.Log("CLOG SelectedCar: " + itemdatabase.CarType.car08.ToString());
            return itemdatabase.CarType.car08;
        }
        if (selectedCar < car08cChance)
        {
            Debug.Log("CLOG SelectedCar: " + itemdatabase.CarType.car08c.ToString());
            return itemdatabase.CarType.car08c;
        }
        if (selectedCar < car09Chance)
        {
            Debug.Log("CLOG SelectedCar: " + itemdatabase.CarType.car09.ToString());
            return itemdatabase.CarType.car09;
        }
        if (selectedCar < car09PChance)
        {
            Debug.Log("CLOG SelectedCar: " + itemdatabase.CarType.car09P.ToString());
            return itemdatabase.CarType.car09P;
        }
        if (selectedCar < car10Chance)
        {
            Debug.Log("CLOG SelectedCar: " + itemdatabase.CarType.car10.ToString());
            return itemdatabase.CarType.car10;
        }
        if (selectedCar < car10kChance)
        {
            Debug.Log("CLOG SelectedCar: " + itemdatabase.CarType.car10k.ToString());
            return itemdatabase.CarType.car10k;
        }

        // Reached only if selectedCar is not below the last total, for example st at exactly 10000
        // gives 860, which is not below 860; car01 is returned then.
        Debug.Log("CLOG SelectedCar: " + itemdatabase.CarType.car01.ToString());
        return itemdatabase.CarType.car01;
    }

    public void PressedSettings()
    {
        ResetPressed();
        Settings.Open();
    }

    public void PressedMainMenu()
    {
        Debug.Log("CLOG menuhandler PressedMainMenu");
        // Any exception from the disconnect is swallowed so the scene load below still happens.
        try { if (sns.s != null) sns.s.lobby.PressedDisconnect(); } catch { }
        SceneManager.LoadScene("SceneMenu");
    }

    public void PressedMainMenuNo()
    {
        ResetPressed();
    }

    /// <summary>
    /// Input is resumed first, then the exit widgets are reset, then mainscript.M continues, and
    /// the save screen's lastRandomCantSaveText is set back to -1.
    /// </summary>
    public void PressedContinue()
    {
        inputscript.i.PressedContinue();
        ResetPressed();
        mainscript.M.PressedContinue();
        saveScreen.lastRandomCantSaveText = -1;
    }

    /// <summary>
    /// Puts the exit confirmation back to its default layout: normal menu content and both buttons
    /// visible, the SureExit prompt hidden. The No handlers and PressedExit rely on this.
    /// </summary>
    public void ResetPressed()
    {
        DisappearWhenExit.SetActive(true);
        SureExit.SetActive(false);
        ButtonExit.SetActive(true);
        ButtonMainMenu.SetActive(true);
    }

    /// <summary>
    /// Resets first so the layout is known, then swaps the normal content for the SureExit
    /// confirmation.
    /// </summary>
    public void PressedExit()
    {
        ResetPressed();
        DisappearWhenExit.SetActive(false);
        SureExit.SetActive(true);
    }

    public void PressedExitYes()
    {
        Debug.Log("CLOG menuhandler PressedExit");
        mainscript.M.PressedExit();
    }

    public void PressedExitNo()
    {
        ResetPressed();
    }

    public void PressedSaveLoad()
    {
        Debug.Log("CLOG menuhandler PressedSaveLoad");
        // Opens the save screen with false as its only argument.
        saveScreen.Open(false);
    }

    public void PressedMultiplayerInGame()
    {
        Debug.Log("CLOG menuhandler PressedMultiplayerInGame");
        sns.s.lobby.PressedMenuOpen();
    }
}
