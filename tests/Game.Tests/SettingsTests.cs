/*
 * Tests for language, saved settings and input bindings, each run with HOME and the persistent
 * path pointed at a fresh temporary folder. The constructor sets the folder up and Dispose
 * restores the earlier variables and deletes it. Tests build settingsscript, ls, inputscript and
 * the menus either on bare GameObjects or by loading scenes. They press keys and move axes through
 * Input and Engine.Frame. Whether a value was saved is checked by making a second settingsscript
 * and calling FStart, which reads the file back. Language tests write a TestLang.txt of word=text
 * lines into pathscript.languagePath() and delete it in finally.
 */
using System;
using System.IO;
using System.Linq;
using NAudio.Wave;
using System.Runtime.Serialization.Formatters.Binary;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Language, settings and input bindings. The settings folder (pathscript.path(), under
// the Documents folder) is pointed at a fresh temporary HOME for each test.
public class SettingsTests : IDisposable
{
    /// <summary>
    /// A unique folder per test instance, so tests never read each other's saves.
    /// </summary>
    readonly string home = Path.Combine(Path.GetTempPath(), "g3-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Read before the constructor changes them; these are the run-wide folders set in
    /// TestRun.Init, which Dispose puts back.
    /// </summary>
    readonly string oldHome = Environment.GetEnvironmentVariable("HOME"), oldPrefs = Environment.GetEnvironmentVariable("GAME_PERSISTENT_PATH");

    public SettingsTests()
    {
        Directory.CreateDirectory(Path.Combine(home, "Documents"));
        Environment.SetEnvironmentVariable("HOME", home);
        Environment.SetEnvironmentVariable("GAME_PERSISTENT_PATH", Path.Combine(home, "persistent"));
        // Reset after the variables change, so the reset engine uses the new folders.
        Engine.Reset();
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("HOME", oldHome);
        Environment.SetEnvironmentVariable("GAME_PERSISTENT_PATH", oldPrefs);
        Directory.Delete(home, true);
    }

    static void Frames(int n)
    {
        for (int i = 0; i < n; i++) Engine.Frame();
    }

    static void Press(KeyCode k)
    {
        // The key is down for one frame and up for the next, so code waiting for either edge sees
        // it.
        Input.SetKey(k, true);
        Engine.Frame();
        Input.SetKey(k, false);
        Engine.Frame();
    }

    static GameObject Inactive(string _name)
    {
        // Created inactive so the fields of added components can be filled in before activation
        // enables them.
        GameObject g = new GameObject(_name);
        g.SetActive(false);
        return g;
    }

    [Fact]
    public void LanguageLabelsTextsAndDropdownsAndSwitches()
    {
        string test = pathscript.languagePath() + "TestLang.txt";
        File.WriteAllText(test, "forward=Elore\nfullscreenwindow=Teljes ablak\non=Be\n");
        try
        {
            ls lang = new GameObject("language").AddComponent<ls>();
            lang.Change("English");
            GameObject label = Inactive("label");
            Text text = label.AddComponent<Text>();
            label.AddComponent<languagetext>().w = ls.w.forward;
            GameObject mode = Inactive("mode"), onoff = Inactive("onoff");
            dropdownsetting dmode = mode.AddComponent<dropdownsetting>(), donoff = onoff.AddComponent<dropdownsetting>();
            dmode.dropdown = mode.AddComponent<TMP_Dropdown>();
            dmode.dtype = dropdownsetting.dropdowntype.fullscreen;
            dmode.words = new int[0];
            donoff.dropdown = onoff.AddComponent<TMP_Dropdown>();
            // The dropdown's option texts are the words given by these indices.
            donoff.words = new[] { (int)ls.w.on, (int)ls.w.off };
            label.SetActive(true);
            mode.SetActive(true);
            onoff.SetActive(true);
            Engine.Frame();
            Assert.Equal("Forward", text.text);
            Assert.Equal("Fullscreen window", dmode.dropdown.options[0].text);

            // Changing the language updates labels and dropdowns already on screen at once,
            // without a frame.
            lang.Change("TestLang");
            Assert.Equal("Elore", text.text);
            Assert.Equal("Teljes ablak", dmode.dropdown.options[0].text);
            Assert.Equal("Be", donoff.dropdown.options[0].text);
            Assert.Equal("off", donoff.dropdown.options[1].text);
            // Switching back keeps the saved language from staying on TestLang for later starts.
            lang.Change("English");
        }
        finally { File.Delete(test); }
    }

    [Fact]
    public void AutoClutchFromMenuIsSavedAndReadBackAndBadFileGivesDefaults()
    {
        settingsscript settings = new GameObject("Settings").AddComponent<settingsscript>();
        mainmenuscript menu = new GameObject("menu").AddComponent<mainmenuscript>();
        menu.Settings = settings;
        menu.TAutoClutch = new GameObject("TAutoClutch").AddComponent<Toggle>();
        menu.TAutoShift = new GameObject("TAutoShift").AddComponent<Toggle>();
        menu.TAutoClutch.isOn = true;
        // Ticking auto clutch makes the auto shift toggle usable and saves the setting, as the
        // fresh read below shows.
        menu.SetAutoClutch();
        Assert.True(menu.TAutoShift.interactable);

        settingsscript fresh = new GameObject("Settings2").AddComponent<settingsscript>();
        fresh.FStart();
        Assert.True(fresh.S.BAutoClutch);

        // A file that cannot be read as settings gives the defaults: auto clutch off and help on.
        File.WriteAllText(pathscript.path() + "/settings.tldc", "not a settings file");
        settingsscript third = new GameObject("Settings3").AddComponent<settingsscript>();
        third.FStart();
        Assert.False(third.S.BAutoClutch);
        Assert.True(third.S.BHelp);
    }

    [Fact]
    public void ForwardFollowsItsBindingAndRebinding()
    {
        Scenes.Register();
        SceneManager.LoadScene("SceneNewRandom");
        Frames(2);
        fpscontroller p = mainscript.M.player;
        // Waits up to 300 frames for the player's body to stop being kinematic, then lets it
        // settle.
        for (int i = 0; i < 300 && p.RB.isKinematic; i++) Engine.Frame();
        Frames(25);
        // how far the player walks forward while k is held, with inputscript's forward while held
        (float, float) Walk(KeyCode k)
        {
            // Measures movement along the player's facing over 30 held frames plus 50 after the
            // release, and reads forward while the key is still held.
            Vector3 a = p.transform.position;
            Input.SetKey(k, true);
            Frames(30);
            float f = inputscript.i.forward;
            Input.SetKey(k, false);
            Frames(50);
            return (f, Vector3.Dot(p.transform.position - a, p.transform.forward));
        }
        // Whatever key the forward action's first slot holds at the start.
        KeyCode bound = settingsscript.s.S.inputs[(int)inputscript.IN.forward].keys[0].keyCode;
        var (f, d) = Walk(bound);
        Assert.True(f == 1f && d > 1f);

        // rebound on the settings screen of the pause menu
        menuhandler menu = mainscript.M.menu;
        Press(KeyCode.Escape);
        menu.PressedSettings();
        // Puts the settings screen into waiting for a new key for forward; the next key press
        // becomes the binding.
        menu.Settings.PressedInput((int)inputscript.IN.forward);
        Press(KeyCode.UpArrow);
        Assert.False(menu.Settings.waitingForInput);
        menu.Settings.PBack();
        Press(KeyCode.Escape);
        (f, d) = Walk(KeyCode.UpArrow);
        Assert.True(f == 1f && d > 1f);
        (f, d) = Walk(bound);
        // The old key no longer moves the player; under 0.2 units of drift is allowed.
        Assert.True(f == 0f && Math.Abs(d) < 0.2f);

        settingsscript fresh = new GameObject("Settings2").AddComponent<settingsscript>();
        fresh.FStart();
        // The new binding is in the saved file.
        Assert.Equal(KeyCode.UpArrow, fresh.S.inputs[(int)inputscript.IN.forward].keys[0].keyCode);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheChosenLanguageIsKeptForTheNextStartAndAMissingFileShowsWordNames()
    {
        string test = pathscript.languagePath() + "TestLang.txt";
        // The line splits at its first '=' only, so the text keeps "= most". A line without '='
        // and an unknown word are skipped.
        File.WriteAllText(test, "forward=Elore = most\nnot a line\nnoword=x\n");
        try
        {
            new GameObject("language").AddComponent<ls>().Change("TestLang");
            ls next = new GameObject("language2").AddComponent<ls>();
            // A new ls starts with the language chosen last.
            Assert.Equal("TestLang", next.language);
            Assert.Equal("Elore = most", ls.l.g(ls.w.forward));
            Assert.Equal("jump", ls.l.g(ls.w.jump));
            next.Change("NoSuchLanguage");
            // Without a file for the language, each word shows its own name.
            Assert.Equal("forward", ls.l.g(ls.w.forward));
        }
        finally
        {
            File.Delete(test);
            // Restores the saved language for the tests that follow.
            PlayerPrefs.SetString("language", "English");
        }
    }

    [Serializable]
    public class Foreign : settingsscript.setting { }

    [Fact]
    public void ClosedScreenControlsShowAndTakeBackTheirFieldsAndAForeignTypeInTheFileGivesDefaults()
    {
        settingsscript s = Inactive("Settings").AddComponent<settingsscript>();
        Toggle help = new GameObject("BHelp").AddComponent<Toggle>();
        Slider sound = new GameObject("FSound").AddComponent<Slider>();
        // Controls are children named after the setting fields they show.
        help.transform.parent = s.transform;
        sound.transform.parent = s.transform;
        // FStart fills the controls with the defaults: help on and sound at 1.
        s.FStart();
        Assert.True(help.isOn);
        Assert.Equal(1f, sound.value);
        help.isOn = false;
        sound.value = 0.4f;
        // Reads the changed controls back into the settings and saves them.
        s.OnChangedAnything();
        settingsscript fresh = new GameObject("Settings2").AddComponent<settingsscript>();
        fresh.FStart();
        Assert.False(fresh.S.BHelp);
        Assert.Equal(0.4f, fresh.S.FSound);

        using (Stream f = File.Create(pathscript.path() + "/settings.tldc"))
            new BinaryFormatter().Serialize(f, new Foreign { FSound = 0.2f });
        settingsscript third = new GameObject("Settings3").AddComponent<settingsscript>();
        third.FStart();
        // The foreign type is not taken; a default settings object of exactly the base type is
        // used, with FSound 1, not 0.2.
        Assert.IsType<settingsscript.setting>(third.S);
        Assert.Equal(1f, third.S.FSound);
    }

    [Fact]
    public void BindingsGiveDownAndUpForOneFrameAnySlotActsAndContinueWaitsForRelease()
    {
        new GameObject("Settings").AddComponent<settingsscript>().FStart();
        inputscript inp = new GameObject("input").AddComponent<inputscript>();
        Input.SetKey(KeyCode.LeftControl, true);
        Engine.Frame();
        // A binding's down flag is set only on the first frame the key is held, and its up flag
        // only on the frame after release.
        Assert.True(inp.duck && inp.duckDown && !inp.duckUp);
        Engine.Frame();
        Assert.True(inp.duck && !inp.duckDown);
        Input.SetKey(KeyCode.LeftControl, false);
        Engine.Frame();
        Assert.True(!inp.duck && inp.duckUp);
        Engine.Frame();
        Assert.False(inp.duckUp);
        // zoom's second slot
        Input.SetKey(KeyCode.Y, true);
        Engine.Frame();
        Assert.True(inp.zoom);
        Input.SetKey(KeyCode.Y, false);

        // the key held when the menu closed reads as released until it is let go; an axis does not hold that up
        Input.SetKey(KeyCode.W, true);
        Input.SetAxis("Mouse X", 0.5f);
        Engine.Frame();
        inp.PressedContinue();
        Engine.Frame();
        // Right after continue, the held key and even the mouse axis read zero.
        Assert.True(inp.forward == 0f && inp.lookX == 0f && !inp.zoom);
        Input.SetKey(KeyCode.W, false);
        Engine.Frame();
        Input.SetKey(KeyCode.W, true);
        Engine.Frame();
        // Once W is released and pressed again, both the key and the axis read normally.
        Assert.True(inp.forward == 1f && inp.lookX == 0.5f);
    }

    [Fact]
    public void RebindingPassesOverEscapeAndTakesAMouseButtonAndTheBindingActs()
    {
        settingsscript s = new GameObject("Settings").AddComponent<settingsscript>();
        s.FStart();
        inputscript inp = new GameObject("input").AddComponent<inputscript>();
        s.PressedInput((int)inputscript.IN.jump);
        // Escape does not end the wait for a new key.
        Press(KeyCode.Escape);
        Assert.True(s.waitingForInput);
        Input.SetMouseButton(1, true);
        Engine.Frame();
        Assert.False(s.waitingForInput);
        Assert.Equal(KeyCode.Mouse1, s.S.inputs[(int)inputscript.IN.jump].keys[0].keyCode);
        Engine.Frame();
        // The mouse button is still held, so the new jump binding fires on the next frame.
        Assert.True(inp.jump);
    }

    /// <summary>
    /// Finds a control by name among the children of the settings singleton.
    /// </summary>
    static T Control<T>(string _name) where T : Component => settingsscript.s.transform.Find(_name).GetComponent<T>();

    // Settings changed on the menu's settings screen are in force at the next start of the game, before anything changes
    [Fact]
    public void SettingsSavedOnTheMenusScreenAreInForceAtTheNextGameStart()
    {
        Scenes.Register();
        SceneManager.LoadScene("SceneMenu");
        Frames(3);
        mainmenuscript.mainmenu.Settings.Open();
        // A crosshair scale of 2 shows as a localScale of (2, 2, 1) in the next game; antialiasing
        // keeps its default, temporal.
        Control<Slider>("FCrosshairScale").value = 2f;
        mainmenuscript.mainmenu.Settings.PBack();
        Play.Game();
        Assert.Equal(new Vector3(2f, 2f, 1f), mainscript.M.menu.TCrossHair.localScale);
        Assert.Equal(PostProcessLayer.Antialiasing.TemporalAntialiasing, mainscript.M.pplayers[0].layer.antialiasingMode);
        Assert.Empty(Engine.Errors);
    }

    // The lock level, the custom radio, antialiasing and the display mode changed on the pause menu's settings screen
    [Fact]
    public void TheScreensLockLevelCustomRadioAntialiasingAndDisplayModeActAndAreSaved()
    {
        string dir = Path.Combine(home, "music");
        Directory.CreateDirectory(dir);
        // Half a second of silence: 4000 samples at 8000 Hz mono.
        using (var w = new WaveFileWriter(Path.Combine(dir, "a.wav"), WaveFormat.CreateIeeeFloatWaveFormat(8000, 1))) w.WriteSamples(new float[4000], 0, 4000);
        Play.Game();
        Press(KeyCode.Escape);
        mainscript.M.menu.PressedSettings();
        Control<TMP_Dropdown>("IPhysicsLock").value = 1;
        Control<TMP_InputField>("SCustomRadioPath").text = dir;
        Control<Toggle>("BCustomRadio").isOn = true;
        Control<Toggle>("BAntialiasing").isOn = false;
        // Display mode entry 3 gives windowed mode.
        Control<TMP_Dropdown>("IFullScreenMode").value = 3;
        mainscript.M.menu.Settings.PBack();
        Press(KeyCode.Escape);
        Assert.Equal(PostProcessLayer.Antialiasing.None, mainscript.M.pplayers[0].layer.antialiasingMode);
        Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);
        Assert.Equal("a", mainscript.M.radioChsAM.Single(c => c.custom).currentClip.name);
        GameObject crate = Play.Spawn("slotcrate", Play.Ahead(2f));
        // The can is dropped onto the crate; after 100 frames, lock level 1 has physics-locked it.
        GameObject can = Play.Spawn("cannedfood", crate.transform.position + Vector3.up);
        Frames(100);
        Assert.True(can.GetComponent<pickupable>().isPhyslocked);

        settingsscript fresh = new GameObject("Settings2").AddComponent<settingsscript>();
        fresh.FStart();
        // A fresh read shows that every changed value reached the file.
        Assert.True(fresh.S.IPhysicsLock == 1 && fresh.S.BCustomRadio && !fresh.S.BAntialiasing && fresh.S.IFullScreenMode == 3 && fresh.S.SCustomRadioPath == dir);
        Assert.Empty(Engine.Errors);
    }

    /// <summary>A start of the program at the main menu.</summary>
    static mainmenuscript Menu()
    {
        // Resets the engine to stand for a new start of the program; the temporary HOME stays, so
        // earlier saves are read.
        Engine.Reset();
        Scenes.Register();
        SceneManager.LoadScene("SceneMenu");
        Frames(3);
        return mainmenuscript.mainmenu;
    }

    // The size chosen on the menu's settings screen is in force, the display mode at the next start, and a save from the
    // menu's auto clutch (the screen closed) keeps the mode
    [Fact]
    public void TheChosenSizeActsAndTheDisplayModeStaysAtTheNextStartAndThroughTheMenusAutoClutch()
    {
        mainmenuscript mm = Menu();
        mm.Settings.Open();
        Control<TMP_Dropdown>("IFullScreenMode").value = 3;
        Control<TMP_Dropdown>("Resolution").value = 0;
        mm.Settings.PBack();
        // Size entry 0 gives 1280 × 720 as soon as the screen closes.
        Assert.Equal((1280, 720), (Screen.width, Screen.height));

        mm = Menu();
        Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);
        // Ticking auto clutch from the menu saves the settings with display mode 3 unchanged.
        mm.TAutoClutch.isOn = true;
        settingsscript fresh = new GameObject("Settings2").AddComponent<settingsscript>();
        fresh.FStart();
        Assert.True(fresh.S.BAutoClutch && fresh.S.IFullScreenMode == 3);
        Assert.Empty(Engine.Errors);
    }

    // The new game's seed label in the chosen language
    [Fact]
    public void TheSeedLabelShowsTheChosenLanguage()
    {
        string test = pathscript.languagePath() + "TestLang.txt";
        File.WriteAllText(test, "mseed=Mag\n");
        try
        {
            mainmenuscript mm = Menu();
            mm.PressedSeed();
            TextMeshProUGUI label = mm.SeedObj.GetComponentInChildren<TextMeshProUGUI>();
            // The label reads "Seed" in English and changes at once with the language.
            Assert.Equal("Seed", label.text);
            ls.l.Change("TestLang");
            Assert.Equal("Mag", label.text);
        }
        finally { File.Delete(test); }
    }
    // The pause menu's controls help is in the chosen language from the start of the game
    [Fact]
    public void TheControlsHelpListsTheActionsAndKeysFromTheStart()
    {
        Play.Game();
        Press(KeyCode.Escape);
        menuhandler menu = mainscript.M.menu;
        // The help shows action names in one text and their keys in another, line for line:
        // Forward pairs with W and Backward with S.
        Assert.StartsWith("Forward:\nBackward:\n", menu.TextCF1.text);
        Assert.StartsWith("W\nS\n", menu.TextCF2.text);
        Assert.Empty(Engine.Errors);
    }

    // A new start with a saved display mode: ticking the menu's auto clutch and auto shift keeps the screen's size
    [Fact]
    public void TheMenusAutoTicksAfterANewStartKeepTheScreenSize()
    {
        mainmenuscript mm = Menu();
        mm.Settings.Open();
        Frames(1);
        Control<TMP_Dropdown>("IFullScreenMode").value = 3;
        mm.Settings.PBack();
        mm = Menu();
        mm.TAutoClutch.isOn = true;
        mm.TAutoShift.isOn = true;
        // After a restart with windowed mode saved, ticking both toggles leaves the screen at 1920
        // × 1080 and windowed.
        Assert.Equal((1920, 1080, FullScreenMode.Windowed), (Screen.width, Screen.height, Screen.fullScreenMode));
        settingsscript fresh = new GameObject("Settings2").AddComponent<settingsscript>();
        fresh.FStart();
        Assert.True(fresh.S.BAutoClutch && fresh.S.BAutoShift);
    }

    // The main menu's toggles and biome dropdown save their values when changed
    [Fact]
    public void TheMenusTogglesAndBiomeAreKeptForTheNextStart()
    {
        mainmenuscript mm = Menu();
        gamemodesettingsscript gs = mm.gsettings;
        mm.TAutoClutch.isOn = true;
        mm.TAutoShift.isOn = true;
        gs.TSurvival.isOn = false;
        gs.TPeaceful.isOn = true;
        gs.THomesick.isOn = true;
        gs.DDefBiome.value = 2;
        mm = Menu();
        gs = mm.gsettings;
        Assert.True(mm.TAutoClutch.isOn && mm.TAutoShift.isOn);
        // After a new start, unticked survival reads back as 1, ticked peaceful and homesick as 2,
        // and biome as 2.
        Assert.Equal((1, 2, 2, 2), (gs.S.survival, gs.S.peacefulEnemies, gs.S.homesickMode, gs.S.biome));
        Assert.Empty(Engine.Errors);
    }

    // The size chosen on the settings screen is the screen's size at the next start, and the dropdown shows it
    [Fact]
    public void TheChosenSizeIsKeptForTheNextStart()
    {
        mainmenuscript mm = Menu();
        mm.Settings.Open();
        Frames(1);
        Control<TMP_Dropdown>("Resolution").value = 1;
        mm.Settings.PBack();
        mm = Menu();
        // Size entry 1 gives 1600 × 900 at the next start, and the dropdown shows that entry
        // again.
        Assert.Equal((1600, 900), (Screen.width, Screen.height));
        mm.Settings.Open();
        Frames(1);
        Assert.Equal(1, Control<TMP_Dropdown>("Resolution").value);
    }
}
