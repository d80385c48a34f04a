/*
 * These tests drive the game's menu scene and its game scene frame by frame. Each test gets a
 * fresh temporary home folder and reset engine state, then loads SceneMenu and either checks its
 * widgets or starts SceneNewRandom. The tests save through the in-game save screen and come back
 * by Load, by Continue, or by a full engine reset. Some tests write save files directly with
 * BinaryFormatter, as a saveproperties object followed by a savedata object, to make unreadable,
 * foreign or other-version saves. Frames advances the engine so scene loads and component start-up
 * finish before each check.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Main menu, new game, save and load, through the host's two scenes. Saves, settings and
// PlayerPrefs go to a fresh temporary HOME (the game's folder in its Documents) and data folder for each test.
public class SaveLoadTests : IDisposable
{
    /// <summary>
    /// The GUID's "N" format has no hyphens, so each test gets its own folder name, and Dispose
    /// deletes the folder with everything in it.
    /// </summary>
    readonly string home = Path.Combine(Path.GetTempPath(), "g4-" + Guid.NewGuid().ToString("N"));
    readonly string[] vars = { "HOME", "GAME_PERSISTENT_PATH", "GAME_DATA_PATH" };
    /// <summary>
    /// This array runs parallel to vars: old[i] holds the value vars[i] had before the test, or
    /// null if it was unset.
    /// </summary>
    readonly string[] old;

    public SaveLoadTests()
    {
        // The old values are read before any variable is set, so Dispose can put them back.
        old = vars.Select(Environment.GetEnvironmentVariable).ToArray();
        Directory.CreateDirectory(Path.Combine(home, "Documents"));
        Directory.CreateDirectory(Path.Combine(home, "data"));
        Environment.SetEnvironmentVariable("HOME", home);
        // HOME is set first, so the save folder that pathscript.path() returns lies inside this
        // test's home.
        Directory.CreateDirectory(pathscript.path());
        Environment.SetEnvironmentVariable("GAME_PERSISTENT_PATH", Path.Combine(home, "persistent"));
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(home, "data"));
        // The reset clears engine state left by an earlier test, and then both scenes are
        // registered again so LoadScene can find them.
        Engine.Reset();
        Scenes.Register();
    }

    public void Dispose()
    {
        // Setting a variable back to null removes it, so variables that were unset before the test
        // end up unset again.
        for (int i = 0; i < vars.Length; i++)
            Environment.SetEnvironmentVariable(vars[i], old[i]);
        Directory.Delete(home, true);
    }

    static void Frames(int n)
    {
        for (int i = 0; i < n; i++)
            Engine.Frame();
    }

    static mainmenuscript Menu()
    {
        SceneManager.LoadScene("SceneMenu");
        // The scene load takes effect over the next frames; after three frames the menu has
        // started and the static mainmenuscript.mainmenu points at it.
        Frames(3);
        return mainmenuscript.mainmenu;
    }

    /// <summary>
    /// The component is looked up by object name on every call, so it also works after a scene
    /// change.
    /// </summary>
    static DataFromMenuScript DFMS() => GameObject.Find("DataFromMenu").GetComponent<DataFromMenuScript>();

    static void Game()
    {
        SceneManager.LoadScene("SceneNewRandom");
        // Thirty frames give the game scene time to build before the test checks that it is
        // active.
        Frames(30);
        Assert.Equal("SceneNewRandom", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void MenuStartShowsSeedVersionDistanceContinueAndNews()
    {
        // This value is set before the menu loads, so the menu reads it when it starts.
        PlayerPrefs.SetFloat("DistanceDriven", 42f);
        File.WriteAllText(Path.Combine(home, "data", "news.txt"), "road closed");
        mainmenuscript mm = Menu();

        Assert.Equal(mm.IFseedTMP.text, DFMS().seed.ToString());
        // The version label ends with a space.
        Assert.Equal("v" + Application.version + " ", mm.TVersion.text);
        Assert.Contains("42", mm.DistanceDriven.text);
        // Continue stays hidden because no last save has been recorded yet.
        Assert.False(mm.BContinue.activeSelf);
        Assert.True(mm.newsButton.activeSelf);
        Assert.Equal("road closed", mm.newsText.text);

        // a readable last save brings Continue
        using (Stream s = File.Create(pathscript.path() + "/last.tlds"))
        {
            // The same properties object goes both into the header and into the savedata body.
            var p = new saveproperties { seed = 7 };
            new BinaryFormatter().Serialize(s, p);
            new BinaryFormatter().Serialize(s, new savedata { properties = p });
        }
        // The name and version are recorded, and Refresh makes the menu check them again without
        // reloading.
        mainscript.SetLastSavePath("last", Application.version);
        mm.Refresh();
        Assert.True(mm.BContinue.activeSelf);
    }

    [Fact]
    public void SeedBiomeAndCarChoicesReachTheGame()
    {
        mainmenuscript mm = Menu();
        mm.IFseedTMP.text = "12345";
        mm.chSeed();
        Assert.Equal(12345, DFMS().seed);
        // A seed that is not a number becomes int.MaxValue, and the input field is rewritten to
        // show that value.
        mm.IFseedTMP.text = "abc";
        mm.chSeed();
        Assert.Equal(int.MaxValue, DFMS().seed);
        Assert.Equal(int.MaxValue.ToString(), mm.IFseedTMP.text);
        mm.chBiome("desert");
        mm.chCar((int)itemdatabase.CarType.car04);

        mm.PressedLoadScene("SceneNewRandom");
        Frames(3);
        // The seed, biome and car chosen in the menu carry over through the scene load into
        // mainscript.
        Assert.Equal(int.MaxValue, mainscript.M.seed);
        Assert.Equal("desert", mainscript.M.biome);
        Assert.Equal(itemdatabase.CarType.car04, mainscript.M.StartCar);
        Assert.Equal(itemdatabase.CarType.car04, mainscript.M.player.currentCar);
    }

    [Fact]
    public void NewGameLoadsTheGameSceneWithTheSeed()
    {
        mainmenuscript mm = Menu();
        mm.IFseedTMP.text = "777";
        mm.chSeed();
        mm.PressedLoadScene("SceneNewRandom");
        Frames(3);
        Assert.Equal("SceneNewRandom", SceneManager.GetActiveScene().name);
        // For a new game the load flag stays false on both sides, and the seed reaches the terrain
        // generator's static settings.
        Assert.False(DFMS().load);
        Assert.False(mainscript.M.load);
        Assert.Equal(777, mainscript.M.seed);
        Assert.Equal(777, TerrainGenerationSettings.staticReference.seed);
    }

    // A running game with one placed item; returns the item's key.
    static int GameWithItem(Vector3 at)
    {
        Game();
        // The first prefab in the item table is used; FStart is called directly so the item
        // registers and gets idInSave, its key in toSaveStuff.
        GameObject g = UnityEngine.Object.Instantiate(itemdatabase.d.items[0], at, Quaternion.identity);
        tosaveitemscript t = g.GetComponent<tosaveitemscript>();
        t.FStart();
        return t.idInSave;
    }

    [Fact]
    public void SaveWritesPropertiesAndItemsAndListsTheSave()
    {
        int key = GameWithItem(new Vector3(3f, 40f, 4f));
        mainscript M = mainscript.M;
        // The value is changed on the live properties, so the save must pick it up from there.
        savedatascript.d.properties.driven = 12.5f;
        Vector3 item = savedatascript.d.toSaveStuff[key].transform.position;
        // Save writes a PNG of the texture next to the save file and records the name as the last
        // save.
        M.menu.saveScreen.Save(new Texture2D(320, 180), "test");
        Assert.True(File.Exists(pathscript.path() + "/test.png"));
        Assert.Equal("test", mainscript.GetLastSavePath());
        // After saving, the live data holds no nearStuff; ReadSave then fills it from the file.
        Assert.Empty(savedatascript.d.data.nearStuff);

        Assert.True(M.menu.saveScreen.ReadSave("test"));
        saveproperties p = savedatascript.d.properties;
        Assert.Equal(M.seed, p.seed);
        Assert.Equal(Application.version, p.version);
        // The "yyyy.MM.dd." prefix is 4+1+2+1+2+1 = 11 characters.
        Assert.Equal(DateTime.Now.ToString("yyyy.MM.dd."), p.date.Substring(0, 11));
        Assert.Equal((int)M.StartCar, p.startCar);
        Assert.Equal(12.5f, p.driven);
        posrot pr = savedatascript.d.data.nearStuff[key].transform;
        // Stored positions are relative to mainWorld.coord. For example, an item at x 3 with coord
        // x 0 is stored as 3. The check uses three decimal places.
        Assert.Equal(item.x - M.mainWorld.coord.x, pr.pos.x, 3);
        Assert.Equal(item.z - M.mainWorld.coord.z, pr.pos.z, 3);

        M.menu.saveScreen.Open(false);
        // Each list entry's text starts with the save name followed by a tab.
        Assert.StartsWith("test\t", M.menu.saveScreen.entries.Single().GetComponentInChildren<UnityEngine.UI.Text>().text);
    }

    [Fact]
    public void LoadAndContinueRestoreTheSave()
    {
        int key = GameWithItem(new Vector3(6f, 40f, 8f));
        mainscript M = mainscript.M;
        M.player.transform.position = new Vector3(11f, 60f, -13f);
        M.player.survival.hp = 33f;
        M.player.survival.food = 44f;
        Vector3 item = savedatascript.d.toSaveStuff[key].transform.position;
        M.menu.saveScreen.Save(new Texture2D(320, 180), "test");

        // Pass 0 loads by name and pass 1 uses Continue. Pass 1 starts from the game that pass 0
        // loaded.
        for (int way = 0; way < 2; way++)
        {
            M.menu.PressedMainMenu();
            Frames(3);
            mainmenuscript mm = mainmenuscript.mainmenu;
            // an unreadable save leaves the menu as it was
            File.WriteAllText(pathscript.path() + "/bad.tlds", "not a save");
            mm.saveScreen.Load("bad");
            Frames(2);
            Assert.Equal("SceneMenu", SceneManager.GetActiveScene().name);

            if (way == 0) mm.PressedLoadGame("test"); else mm.PressedContinue();
            Frames(3);
            // Loading builds a new mainscript, so the reference is fetched again.
            M = mainscript.M;
            Assert.True(M.load && M.loaded);
            Assert.Equal(new Vector3(11f, 60f, -13f), M.player.transform.position);
            Assert.Equal(33f, M.player.survival.hp);
            Assert.Equal(44f, M.player.survival.food);
            Assert.Equal(item, savedatascript.d.toSaveStuff[key].transform.position);
        }
    }

    [Fact]
    public void GameModeSettingsAreKeptAndAForeignFileIsRefused()
    {
        gamemodesettingsscript gs = Menu().gsettings;
        // Switching the toggle writes the settings file right away.
        gs.TPeaceful.isOn = true;
        string file = pathscript.path() + "/gamemodeSettings.tldc";
        Assert.True(File.Exists(file));

        // The reset drops in-memory settings, so the next menu must read them from the file.
        Engine.Reset();
        gs = Menu().gsettings;
        Assert.Equal(2, gs.S.peacefulEnemies);
        Assert.True(gs.TPeaceful.isOn);
        // the main menu's own handler stores the peaceful choice too
        gs.TPeaceful.SetIsOnWithoutNotify(false);
        mainmenuscript.mainmenu.SetPeaceful();
        Engine.Reset();
        Assert.Equal(1, Menu().gsettings.S.peacefulEnemies);

        using (Stream s = File.Create(file))
            new BinaryFormatter().Serialize(s, new saveproperties { seed = 2 });
        Engine.Reset();
        gs = Menu().gsettings;
        Assert.Equal(gs.defS.peacefulEnemies, gs.S.peacefulEnemies);
        Assert.False(gs.TPeaceful.isOn);
    }

    [Serializable]
    public class Foreign : saveproperties { }

    static void WriteSave(string name, saveproperties p, savedata data, DateTime at)
    {
        string file = pathscript.path() + "/" + name + ".tlds";
        using (Stream s = File.Create(file))
        {
            new BinaryFormatter().Serialize(s, p);
            new BinaryFormatter().Serialize(s, data);
        }
        // The write time is set by hand because the save list orders entries by it.
        File.SetLastWriteTime(file, at);
    }

    [Fact]
    public void TheListShowsReadableSavesNewestFirstAndASaveHoldingAForeignTypeIsRefused()
    {
        WriteSave("old", new saveproperties { seed = 1 }, new savedata(), DateTime.Now.AddHours(-2));
        WriteSave("new", new saveproperties { seed = 2 }, new savedata(), DateTime.Now.AddHours(-1));
        // The foreign save is the newest, yet it is neither listed nor offered as Continue.
        WriteSave("foreign", new Foreign { seed = 3 }, new savedata(), DateTime.Now);
        mainscript.SetLastSavePath("foreign", Application.version);
        mainmenuscript mm = Menu();
        Assert.False(mm.BContinue.activeSelf);
        mm.saveScreen.Open(true);
        // Only the name part before the tab is compared, newest first.
        Assert.Equal(new[] { "new", "old" }, mm.saveScreen.entries.Select(e => e.GetComponentInChildren<UnityEngine.UI.Text>().text.Split('\t')[0]));
        mm.saveScreen.Load("foreign");
        Frames(2);
        Assert.Equal("SceneMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void BuildingAndChunkKeysMatchByValueAndASaveOfAnotherVersionHasItsBuildingKeysSnapped()
    {
        Game();
        static doublecoord K(double x, double z) => new doublecoord { x = x, z = z };
        // Every list is an empty array, so the building has no contents apart from its
        // itemsSpawned flag.
        static save_building B(bool spawned) => new save_building { itemsSpawned = spawned, buttons = new save_flashlightscrip[0],
            doors = new save_usablescript[0], valves = new save_tankcapscript[0], tanks = new save_tankscript[0], paintings = new save_painting[0] };
        // the item chunk at the origin spans both sides of it
        savedatascript.d.AddToChunk(30000d, -24000d, 1);
        savedatascript.d.AddToChunk(26000d, 24000d, 2);
        // Both ids land in the chunk keyed x 25000, z 0, even though their z values lie on either
        // side of 0, and they are kept in the order they were added.
        Assert.Equal(new[] { 1, 2 }, savedatascript.d.itemChunks[new doublecoord2 { x = 25000 }]);

        savedatascript.d.data.BuildingsRoad[K(1009.7, 50000.4)] = B(true);
        newSaveScreenScript screen = mainscript.M.menu.saveScreen;
        screen.Save(new Texture2D(320, 180), "test");
        Assert.True(screen.ReadFile("test", true, out saveproperties p, out savedata data));
        // A new doublecoord with the same fractional values finds the entry, because keys match by
        // value and the same-version save keeps them unchanged.
        Assert.True(data.BuildingsRoad[K(1009.7, 50000.4)].itemsSpawned);

        // written by another version: keys go to the nearest 20; of two that meet, the later stays
        data.BuildingsRoad[K(1001, 60000)] = B(false);
        data.BuildingsRoad[K(999, 59999)] = B(true);
        // The version is changed in both copies of the properties.
        p.version = data.properties.version = "0.0";
        WriteSave("test", p, data, DateTime.Now);
        mainscript.M.menu.PressedMainMenu();
        Frames(3);
        mainmenuscript.mainmenu.PressedLoadGame("test");
        Frames(3);
        var b = savedatascript.d.data.BuildingsRoad;
        Assert.True(b[K(1000, 50000)].itemsSpawned && b[K(1000, 60000)].itemsSpawned);
        Assert.False(b.ContainsKey(K(1009.7, 50000.4)));
    }

    [Fact]
    public void TheGameModeChosenInTheMenuReachesTheGameAndAValueOutOfRangeResetsAll()
    {
        gamemodesettingsscript gs = Menu().gsettings;
        // Peaceful on is stored as 2 and survival off as 1, and both reach GSettings in the game.
        gs.TPeaceful.isOn = true;
        gs.TSurvival.isOn = false;
        mainmenuscript.mainmenu.PressedLoadScene("SceneNewRandom");
        Frames(3);
        Assert.Equal(2, mainscript.M.GSettings.peacefulEnemies);
        Assert.Equal(1, mainscript.M.GSettings.survival);

        using (Stream s = File.Create(pathscript.path() + "/gamemodeSettings.tldc"))
            new BinaryFormatter().Serialize(s, new gamemodesettingsscript.gamemodesettings { peacefulEnemies = 3, survival = 1 });
        Engine.Reset();
        gs = Menu().gsettings;
        Assert.Equal(1, gs.S.peacefulEnemies);
        Assert.Equal(2, gs.S.survival);
    }

    // The start car, driven and saved with the player in it, comes back once, where it was left and with the
    // fuel it had, the player in it, on Continue and on a new start's Continue.
    [Fact]
    public void TheStartCarComesBackOnceWhereItWasLeftWithItsFuel()
    {
        carscript car = VehicleTests.Game();
        VehicleTests.GetIn(car);
        Play.Press(inputscript.IN.handbrake); // off: the start car stands with it on
        // With the clutch held, first gear engages; releasing the clutch then lets the car move.
        Play.Press(inputscript.IN.ignition);
        Play.Key(inputscript.IN.clutch, true);
        Play.Press(inputscript.IN.gear1);
        Play.Key(inputscript.IN.clutch, false);
        Vector3 start = car.transform.position;
        Play.Key(inputscript.IN.throttle, true);
        Frames(100);
        Play.Key(inputscript.IN.throttle, false);
        // A second ignition press stops the engine, and the held brake brings the car to rest
        // before the save.
        Play.Press(inputscript.IN.ignition);
        Play.Key(inputscript.IN.brake, true);
        Frames(50);
        Vector3 at = car.transform.position;
        float fuel = car.Tank.F.GetAmount();
        Assert.True((at - start).magnitude > 3f && fuel < 30f); // in first gear the engine burns under a millilitre in these two seconds
        mainscript.M.menu.saveScreen.Save(new Texture2D(320, 180), "test");
        Play.Key(inputscript.IN.brake, false);

        for (int way = 0; way < 2; way++)
        {
            if (way == 0) mainscript.M.menu.PressedMainMenu();
            else { Engine.Reset(); Scenes.Register(); SceneManager.LoadScene("SceneMenu"); }
            Frames(3);
            mainmenuscript.mainmenu.PressedContinue();
            Frames(30);
            // Exactly one car exists, so the start car is not spawned again next to the restored
            // one.
            carscript back = Assert.Single(UnityEngine.Object.FindObjectsOfType<carscript>());
            Assert.True(Vector3.Distance(at, back.transform.position) < 0.05f);
            // The fuel is compared to five decimal places.
            Assert.Equal(fuel, back.Tank.F.GetAmount(), 5);
            Assert.Same(back, mainscript.M.player.Car);
            Assert.Empty(Engine.Errors);
        }
    }

    // The start area's mirror is saved as the item table's mirror and comes back as one; the start area's save
    // scripts are not wired to the start car.
    [Fact]
    public void TheStartAreasMirrorComesBackAsAMirrorAndItsSaveScriptsHoldNoCar()
    {
        VehicleTests.Game(itemdatabase.CarType.car01);
        tosaveitemscript mirror = GameObject.Find("Mirror").GetComponent<tosaveitemscript>();
        // Both objects are found by name in the start area.
        tosaveitemscript home = GameObject.Find("FirstHome").GetComponent<tosaveitemscript>();
        Assert.True(mirror.car == null && mirror.radio == null && home.car == null && home.rendszam == null);
        mainscript.M.menu.saveScreen.Save(new Texture2D(320, 180), "test");
        mainscript.M.menu.PressedMainMenu();
        Frames(3);
        mainmenuscript.mainmenu.PressedContinue();
        Frames(3);
        // The object is looked up by its old idInSave, so keys are kept across the save.
        tosaveitemscript back = savedatascript.d.toSaveStuff[mirror.idInSave];
        Assert.Equal(mirror.id, back.id);
        Assert.NotNull(back.GetComponentInChildren<mirrorscript>());
        Assert.NotNull(GameObject.Find("FirstHome"));
        // No restored item has id 0.
        Assert.DoesNotContain(savedatascript.d.toSaveStuff.Values, t => t.id == 0);
        Assert.Empty(Engine.Errors);
    }
}

