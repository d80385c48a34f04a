/*
 * Exercises the in-game developer panel and the developer features around it. DevGame loads the
 * random world and stores the panel in the static panel field, so it must run before any test
 * touches panel. The tests open the panel with Escape and the TBabfozelek toggle, then call its
 * handlers directly and check spawned cheatedStuff objects, survival values, generation counts,
 * beacons, mirrors and removal. Other tests skip the scene: they build a bare mainscript through
 * Player and check screenshots, stereo cameras and post-processing. One test drives a serial speed
 * gauge over a pseudo-terminal.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Developer panel, beacons, spawn helpers, screenshots, display modes, mirrors and the serial gauge.
public class DevPanelTests
{
    /// <summary>
    /// Returns the object already inactive. Components added to an inactive Unity object get no
    /// Awake or Start until it is activated, so callers can fill in their fields first.
    /// </summary>
    static GameObject Off(string n)
    {
        GameObject g = new GameObject(n);
        g.SetActive(false);
        return g;
    }

    /// <summary>
    /// Builds the smallest player the screenshot and stereo tests need, on an inactive object. It
    /// adds a save-screenshot camera, the sky object and a post-processing control with three
    /// profiles. PMain carries motion blur, colour grading and ambient occlusion, PDOF carries
    /// depth of field, and PTAVCSO carries colour grading.
    /// </summary>
    static fpscontroller Player(mainscript m)
    {
        GameObject p = Off("player");
        m.player = G9.Add<fpscontroller>(p);
        m.player.survival = G9.Add<survivalscript>(p);
        m.player.Cam = p.AddComponent<Camera>();
        m.player.saveScreenshotCam = new GameObject("savecam").AddComponent<Camera>();
        m.napszak = G9.Add<napszakvaltakozas>(Off("sky"));
        m.player.ppc = G9.Add<postprocesscontrol>(new GameObject("post processing"));
        // Three zeroed temperatures; StereoModesAndPostProcessing replaces them with 10, 20 and
        // 30.
        m.player.ppc.TemperatureValues = new float[3];
        m.player.ppc.PMain = new PostProcessProfile();
        m.player.ppc.PMain.AddSettings<MotionBlur>();
        m.player.ppc.PMain.AddSettings<ColorGrading>();
        m.player.ppc.PMain.AddSettings<AmbientOcclusion>();
        m.player.ppc.PDOF = new PostProcessProfile();
        m.player.ppc.PDOF.AddSettings<DepthOfField>();
        m.player.ppc.PTAVCSO = new PostProcessProfile();
        m.player.ppc.PTAVCSO.AddSettings<ColorGrading>();
        // P starts as PMain, the only profile of the three with MotionBlur, which the stereo test
        // reads through P.
        m.player.ppc.P = m.player.ppc.PMain;
        return m.player;
    }

    // The host's game scene; its developer panel hangs under the generation switches' object, as menu.Kaposztaleves.
    static kaposztaleves panel;

    /// <summary>
    /// Resets the engine and puts a DataFromMenuScript with seed 7 in place before SceneNewRandom
    /// loads, as if the world had been entered from the menu. After one frame it raises the desert
    /// chances, then stores the panel.
    /// </summary>
    static fpscontroller DevGame()
    {
        Engine.Reset();
        Scenes.Register();
        new GameObject("DataFromMenu").AddComponent<DataFromMenuScript>().seed = 7;
        SceneManager.LoadScene("SceneNewRandom");
        Engine.Frame();
        temporaryTurnOffGeneration t = UnityEngine.Object.FindObjectOfType<temporaryTurnOffGeneration>();
        t.DesertBuildings.chance = t.DesertMiscBuildings.chance = 1f; // a desert tower and building in every cell
        Engine.Frame();
        panel = mainscript.M.menu.Kaposztaleves;
        fpscontroller p = mainscript.M.player;
        // Waits at most 300 frames for the player's body to stop being kinematic, then 25 more
        // frames. If the limit is hit, it carries on and the later asserts fail instead.
        for (int i = 0; i < 300 && p.RB.isKinematic; i++) Engine.Frame();
        G9.Frames(25);
        return p;
    }

    /// <summary>
    /// The key is held for exactly one frame and released in the next, so the press and the release
    /// each land in a frame of their own.
    /// </summary>
    static void Press(KeyCode k)
    {
        Input.SetKey(k, true);
        Engine.Frame();
        Input.SetKey(k, false);
        Engine.Frame();
    }

    // A panel toggle switched as the player clicks it: its value changes, then its handler runs.
    static void Tog(Toggle t, bool on, Action handler)
    {
        t.isOn = on;
        handler();
    }

    [Fact]
    public void PanelSpawnsAtTheLookPointWithConditionAndColourAndRemoveAllDeletesIt()
    {
        fpscontroller p = DevGame();
        mainscript m = mainscript.M;
        menuhandler menu = m.menu;
        Press(KeyCode.Escape);
        // Escape alone opens only the menu; the flag and the panel stay off until the toggle is
        // ticked.
        Assert.False(m.rizseshusi || panel.gameObject.activeSelf);
        menu.TBabfozelek.isOn = true;
        G9.Frames(2);
        Assert.True(m.rizseshusi && panel.gameObject.activeSelf);

        // The sliders set the spawned item's condition and colour: SWorn 2 (of max 4) becomes
        // state 2, and this SRcolor/SFcolor pair gives red.
        panel.SRcolor.value = 1f;
        panel.SFcolor.value = 0.5f;
        panel.SWorn.maxValue = 4f;
        panel.SWorn.value = 2f;
        // The look point is read before spawning, and must lie more than one unit ahead of the
        // camera along its forward axis.
        Vector3 look = p.lookPoint;
        Assert.True(Vector3.Dot(look - p.Cam.transform.position, p.Cam.transform.forward) > 1f);
        panel.SpawnFull();
        Engine.Frame();
        cheatedStuff spawned = Assert.Single(m.cheatedStuffs);
        // The item appears 0.75 above the look point.
        Assert.Equal(look + Vector3.up * 0.75f, spawned.transform.position);
        partconditionscript pc = spawned.GetComponent<partconditionscript>();
        Assert.Equal(2, pc.state);
        Assert.Equal(Color.red, pc.color);
        // The spawn is registered in the save data under its idInSave; the removal at the end must
        // drop that key.
        int id = spawned.GetComponent<tosaveitemscript>().idInSave;
        Assert.True(savedatascript.d.toSaveStuff.ContainsKey(id));

        survivalscript s = p.survival;
        m.GSettings.survival = 2; // the hp button heals in a survival game
        s.food = s.water = 50f;
        panel.PressedFoodCh(10f);
        panel.PressedWaterCh(10f);
        // The same step of 10 raises food from 50 to 51 but water from 50 to 53.
        Assert.Equal(51f, s.food, 3);
        Assert.Equal(53f, s.water, 3);
        Tog(panel.TogGod, true, panel.ChGodMode);
        // With god mode on, 150 damage leaves the player alive; the hp button then leaves hp at
        // 10.
        s.DamageInstant(150f, true);
        Assert.False(p.died);
        panel.PressedHpCh(20f);
        Assert.Equal(10f, s.hp, 3);
        Tog(panel.TogGod, false, panel.ChGodMode);

        // the temperature buttons act on the engine of the car the player drove last
        GameObject car = new GameObject("LastCar");
        car.SetActive(false);
        p.lastCar = car.AddComponent<carscript>();
        p.lastCar.Engine = car.AddComponent<enginescript>();
        p.lastCar.Engine.temp = 20f;
        // The temperature goes 20 → 40 after two increments, then → 30 after one decrement, so
        // each press moves it by 10.
        panel.PressedTempInc();
        panel.PressedTempInc();
        panel.PressedTempDec();
        Assert.Equal(30f, p.lastCar.Engine.temp);

        // time speed: flying (a CapsLock tap) goes 50 m/s times the two sliders' product
        panel.SlidSpeed.value = 1f;
        panel.SlidSpeed2.value = 0.5f;
        panel.ChTSpeed();
        // Escape closes the menu, so the CapsLock tap reaches the game and turns on flying.
        Press(KeyCode.Escape);
        Press(KeyCode.CapsLock);
        Assert.True(m.fly);
        Vector3 a = p.transform.position;
        Input.SetAxis("forward", 1f);
        G9.Frames(10);
        Input.SetAxis("forward", 0f);
        // The sliders give 1 × 0.5 = 0.5, so the speed is 50 × 0.5 = 25 m/s. Over 10 frames the
        // expected distance is 250 × FrameTime, checked along the player's forward to one decimal
        // place.
        Assert.Equal(50f * 0.5f * 10 * Engine.FrameTime, Vector3.Dot(p.transform.position - a, p.transform.forward), 1);

        // Destroy takes effect at the end of the frame. The null check then uses Unity's
        // overloaded equality for destroyed objects.
        panel.PressedRemoveAll();
        Engine.Frame();
        Assert.True(spawned == null);
        Assert.Empty(m.cheatedStuffs);
        Assert.False(savedatascript.d.toSaveStuff.ContainsKey(id));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void GenerationSwitchesStopAndRestartTerrainObjectsBuildingsAndRoads()
    {
        DevGame();
        Press(KeyCode.Escape);
        mainscript.M.menu.TBabfozelek.isOn = true;
        G9.Frames(2);
        // The generation switches sit on a parent of the panel.
        temporaryTurnOffGeneration t = panel.GetComponentInParent<temporaryTurnOffGeneration>();
        roadGenScript road = t.RoadGens[0];
        // tiles of the three terrain tiers, mountains, objects, desert towers and buildings, roads
        int[] Counts() => new[] { TerrainGenerator.TG.allterrains.Count(x => x.d == 0), TerrainGenerator.TG.allterrains.Count(x => x.d == 1),
            TerrainGenerator.TG.allterrains.Count(x => x.d == 2), t.Mountains.objCount, t.Objects.objCount, t.DesertMiscBuildings.objCount,
            t.DesertBuildings.objCount, road.placedRoadCount };
        // Flips all nine switches to the same state in a fixed order. It then runs 300 frames so
        // generation or removal can finish before counting.
        void All(bool on)
        {
            Tog(panel.TTerrainHighRes, on, panel.ChTerrainHighRes);
            Tog(panel.TTerrainLowRes, on, panel.ChTerrainLowRes);
            Tog(panel.TTerrainLowestRes, on, panel.ChTerrainLowestRes);
            Tog(panel.TMountainGeneration, on, panel.ChMountain);
            Tog(panel.TObjectGeneration, on, panel.ChObjects);
            Tog(panel.TDesertMiscBuildingGeneration, on, panel.ChDesertMiscBuildings);
            Tog(panel.TDesertBuildingGeneration, on, panel.ChDesertBuildings);
            Tog(panel.TRoadBuildingGeneration, on, panel.ChRoadBuildings);
            Tog(panel.TRoadGeneration, on, panel.ChRoads);
            G9.Frames(300);
        }
        All(true);
        int[] first = Counts();
        // Every tier and generator must have produced something, so the all-zero check after
        // switching off cannot pass by accident.
        Assert.All(first, n => Assert.True(n > 0));
        // The panel's object counter shows the Objects count followed by a space.
        Assert.Equal(first[4] + " ", panel.SObject.text);
        All(false);
        Assert.All(Counts(), n => Assert.Equal(0, n));
        Assert.False(t.RoadBuildings.ready);
        All(true);
        // Switching back on rebuilds the same counts as the first pass, and the road buildings
        // become ready again.
        Assert.Equal(first, Counts());
        Assert.True(t.RoadBuildings.ready);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void DevBeaconsShowTheirLabelsInTheirColourAndSavedWeaponsGetOutlines()
    {
        DevGame();
        mainscript m = mainscript.M;
        Press(KeyCode.Escape);
        m.menu.TBabfozelek.isOn = true;
        G9.Frames(2);
        GameObject item = UnityEngine.Object.Instantiate(itemdatabase.d.items.First(g => g.GetComponent<weaponscript>()));
        // The runtime copy of the first weapon in the item database gets FStart called directly
        // before any frame runs.
        item.GetComponent<tosaveitemscript>().FStart();
        Engine.Frame();
        // One beacon sits under the start area and one inside the weapon.
        developerBaconScript area = GameObject.Find("StartArea").transform.Find("DevBeacon").GetComponent<developerBaconScript>();
        developerBaconScript own = item.GetComponentInChildren<developerBaconScript>();
        // Only the first child of each is checked here; once the toggle is on, every child of both
        // must be active.
        Assert.False(area.g[0].activeSelf || own.g[0].activeSelf);
        Tog(panel.TogDevBacon, true, panel.ChDevBacon);
        Assert.All(area.g.Concat(own.g), g => Assert.True(g.activeSelf));
        // Beacon text colours come from devBaconTextColors, indexed by beacon type. The area's
        // beacon uses the building colour and the weapon's uses the tower colour. The inequality
        // check keeps the two index checks from passing with equal colours.
        Assert.Equal(m.devBaconTextColors[(int)developerBaconScript.baconType.building], area.textName.color);
        Assert.Equal(m.devBaconTextColors[(int)developerBaconScript.baconType.tower], own.textName.color);
        Assert.NotEqual(area.textName.color, own.textName.color);
        Outline o = item.GetComponent<Outline>();
        Assert.True(o.enabled);
        // The weapon's outline takes its colour and width from mainscript while beacons are on,
        // and is disabled again when they are switched off.
        Assert.Equal((m.devWeaponOutlineColor, m.devWeaponOutlineWidth), (o.OutlineColor, o.OutlineWidth));
        Tog(panel.TogDevBacon, false, panel.ChDevBacon);
        Assert.False(area.g[0].activeSelf || own.g[0].activeSelf || o.enabled);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void SpawnHelpersShowAndHideTheirPreviews()
    {
        DevGame();
        spawnitemeditmodescript all = UnityEngine.Object.FindObjectOfType<spawnitemeditmodescript>();
        spawnpointeditmodescript point = all.GetComponentInChildren<spawnpointeditmodescript>();
        // Previews are found by the "(Clone)" suffix Unity gives instantiated copies of the
        // point's prefab.
        tosaveitemscript[] Previews() => UnityEngine.Object.FindObjectsOfType<tosaveitemscript>().Where(t => t.name == point.prefab.name + "(Clone)").ToArray();
        // The boxes are ticked in the editor's edit mode.
        Application.isPlaying = false;
        // Each flag is set once and followed by a frame. The sequence is showAll (one preview at
        // the point), hideObjs (none), showObjs (one again), then hideAll (none).
        all.showAll = true;
        Engine.Frame();
        Assert.Equal(point.transform.position, Assert.Single(Previews()).transform.position);
        point.hideObjs = true;
        Engine.Frame();
        Assert.Empty(Previews());
        point.showObjs = true;
        Engine.Frame();
        Assert.Single(Previews());
        all.hideAll = true;
        Engine.Frame();
        Assert.Empty(Previews());
    }

    /// <summary>
    /// A PNG begins with an 8-byte signature and then the IHDR chunk's 4-byte length and 4-byte
    /// type. The image width is therefore the big-endian 32-bit number in bytes 16 to 19.
    /// </summary>
    static int PngWidth(byte[] b) => (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];

    [Fact]
    public void ScreenshotsAndTheSaveThumbnailAreWrittenAtTheirSizes()
    {
        // For the test's run, HOME points to a fresh temporary folder with a Documents folder. The
        // finally block restores the old value and deletes the folder.
        string home = Path.Combine(Path.GetTempPath(), "g9-home-" + Guid.NewGuid().ToString("N"));
        string oldHome = Environment.GetEnvironmentVariable("HOME");
        Directory.CreateDirectory(Path.Combine(home, "Documents"));
        Environment.SetEnvironmentVariable("HOME", home);
        try
        {
            mainscript m = G9.Main();
            Player(m);
            m.menu = G9.Add<menuhandler>(Off("menu"));
            m.menu.menuBackGroundImage = m.menu.gameObject.AddComponent<Image>();
            // The first key bound to the 3D screenshot input.
            KeyCode key = settingsscript.s.S.inputs[(int)inputscript.IN.screenshot3D].keys[0].keyCode;
            screenshotscript shot = null;
            Engine.Build(() =>
            {
                new GameObject("input").AddComponent<inputscript>();
                shot = new GameObject("shot").AddComponent<screenshotscript>();
            });
            Engine.Frame();
            m.player.ppc.enabled = false;
            // a press before the depth effect is given takes no shot and holds back none after it
            Input.SetKey(key, true);
            G9.Frames(2);
            Input.SetKey(key, false);
            shot.psnext = new GameObject("depth").AddComponent<postprocessingscript>();
            G9.Frames(1);
            Input.SetKey(key, true);
            G9.Frames(6);
            Input.SetKey(key, false);
            string dir = pathscript.path() + "/Screenshots";
            string[] pngs = Directory.GetFiles(dir, "TLDscrnsht_*.png").OrderBy(f => f.Length).ToArray();
            // Holding the key for six frames after the depth effect is set yields exactly two
            // files, and the press made before it left nothing pending. Sorting by path length
            // puts the longer "_depth" name second.
            Assert.Equal(2, pngs.Length);
            Assert.EndsWith("_depth.png", pngs[1]);
            Assert.All(pngs, f => Assert.Equal(Screen.width, PngWidth(File.ReadAllBytes(f))));

            m.Make360Screenshot();
            byte[] jpg = File.ReadAllBytes(Assert.Single(Directory.GetFiles(dir, "TLD360scrnsht_*.jpg")));
            // JPEG's baseline start-of-frame segment is the FF C0 marker, then a 2-byte length, a
            // 1-byte precision, a 2-byte height and a 2-byte width. So the width sits at offsets 7
            // and 8 from the marker.
            int sof = Enumerable.Range(0, jpg.Length - 1).First(i => jpg[i] == 0xFF && jpg[i + 1] == 0xC0);
            Assert.Equal(4096, (jpg[sof + 7] << 8) | jpg[sof + 8]);

            m.ActuallyTakeScreenShot();
            // The save thumbnail goes onto the menu background as a 320 × 180 sprite.
            Assert.Equal(320, m.menu.menuBackGroundImage.sprite.texture.width);
            Assert.Equal(180, m.menu.menuBackGroundImage.sprite.texture.height);
        }
        finally
        {
            Environment.SetEnvironmentVariable("HOME", oldHome);
            Directory.Delete(home, true);
        }
    }

    [Fact]
    public void StereoModesAndPostProcessing()
    {
        mainscript m = G9.Main();
        fpscontroller player = Player(m);
        m.menu = G9.Add<menuhandler>(Off("menu"));
        m.menu.canv = m.menu.gameObject.AddComponent<Canvas>();
        m.menu.TTankCap = m.menu.gameObject.AddComponent<Text>();
        m.menu.TTankCapShadow = m.menu.gameObject.AddComponent<Shadow>();
        m.menu.Menu = Off("menu page");
        mainScript2.s = G9.Add<mainScript2>(Off("main2"));
        mainScript2.s.VRCursor = new GameObject("cursor").transform;
        m.napszak.CurrentColor = new Color(1f, 0f, 0f);
        S3DCamsHandlerScript s3d = null;
        camscript Cam(string n) { camscript c = G9.Add<camscript>(new GameObject(n)); c.cam = c.gameObject.AddComponent<Camera>(); return c; }
        GameObject car = new GameObject("car");
        Rigidbody rb = car.AddComponent<Rigidbody>();
        rb.isKinematic = true;
        postprocesscontrol pp = player.ppc;
        Engine.Build(() =>
        {
            s3d = G9.Add<S3DCamsHandlerScript>(new GameObject("3d"));
            // The eye list holds one camera; after Upd, the left and right lists each have a first
            // camera to check.
            s3d.cD.Add(Cam("eye"));
            s3d.UICamL = Cam("uil");
            s3d.UICamR = Cam("uir");
            s3d.anaglyphCam = new GameObject("anaglyph").AddComponent<Camera>();
            s3d.anaglyphMaterial = new Material((Shader)null);
            s3d.LRect = new Rect(0f, 0f, 0.5f, 1f);
            s3d.RRect = new Rect(0.5f, 0f, 0.5f, 1f);
            s3d.IPD = 0.064f;
            s3d.worldUI = new GameObject("world ui").AddComponent<RectTransform>();
            pp.h = new GameObject("head").transform;
            pp.h.parent = car.transform;
            pp.LutC64 = new Texture2D(16, 16);
            pp.TemperatureValues = new[] { 10f, 20f, 30f };
            pp.minShutter = 0f;
            pp.maxShutter = 270f;
            pp.maxSpeed = 100f;
            pp.shutterLerp = 1000f;
        });
        s3d.tip = S3DCamsHandlerScript.m3DType.sbsLR;
        s3d.Upd();
        Assert.Equal(s3d.LRect, s3d.cL[0].cam.rect);
        Assert.Equal(s3d.RRect, s3d.cR[0].cam.rect);
        // The right eye sits half the interpupillary distance to the side: 0.064 / 2 = 0.032.
        Assert.Equal(0.032f, s3d.cR[0].transform.localPosition.x, 4);
        Assert.False(player.Cam.enabled);
        s3d.tip = S3DCamsHandlerScript.m3DType.disabled;
        s3d.Upd();
        Assert.True(player.Cam.enabled);
        // Turning stereo off gives the view back to the player camera and deactivates both eye
        // cameras.
        Assert.False(s3d.cL[0].gameObject.activeSelf || s3d.cR[0].gameObject.activeSelf);

        // With ILUT 1, colour grading takes the LutC64 texture as its LDR lookup table; BDof
        // switches the depth-of-field effect on.
        settingsscript.s.S.ILUT = 1;
        settingsscript.s.S.BDof = true;
        // A speed of 100/3.6 m/s is 100 km/h, the configured maxSpeed. After 60 frames with a
        // large shutterLerp, the test expects the shutter angle at maxShutter, 270.
        rb.velocity = new Vector3(100f / 3.6f, 0f, 0f);
        G9.Frames(60);
        pp.PMain.TryGetSettings(out ColorGrading grading);
        pp.PDOF.TryGetSettings(out DepthOfField dof);
        pp.P.TryGetSettings(out MotionBlur blur);
        Assert.Same(pp.LutC64, grading.ldrLut.value);
        Assert.True(dof.enabled.value);
        Assert.Equal(270f, blur.shutterAngle.value, 1);
        // The colour temperature expected is 10, the first of the three TemperatureValues.
        Assert.Equal(10f, grading.temperature.value);
    }

    [Fact]
    public void TheAntialiasingSettingSwitchesItOnThePlayerCamera()
    {
        DevGame();
        mainscript m = mainscript.M;
        // The scene has one pplayermelle, and it sits on the player's main camera.
        pplayermelle aa = Assert.Single(m.pplayers);
        Assert.Same(m.player.mainCam.gameObject, aa.gameObject);
        settingsscript set = settingsscript.s;
        // Applies the setting the way the settings menu does: it changes the value, refreshes the
        // menu, then raises the change notification.
        void Set(bool on) { set.S.BAntialiasing = on; set.RefreshMenu(); set.OnChangedAnything(); }
        Set(false);
        Assert.Equal(PostProcessLayer.Antialiasing.None, aa.layer.antialiasingMode);
        Set(true);
        Assert.Equal(PostProcessLayer.Antialiasing.TemporalAntialiasing, aa.layer.antialiasingMode);
        // With antialiasing on, the layer uses temporal antialiasing with mainscript's sharpness;
        // off sets the mode to None.
        Assert.Equal(m.AntialiasingSharpness, aa.layer.temporalAntialiasing.sharpness);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void SpeedGaugeWritesAByteAFrameToThePortNamedInUsbTxt()
    {
        fpscontroller p = DevGame(); // data/ holds no usb.txt
        // Without usb.txt in the data folder, the speed writer stays disabled and logs no error.
        Assert.False(mainscript.M.GetComponent<speedWriteScript>().enabled);
        Assert.Empty(Engine.Errors);

        string dir = Path.Combine(Path.GetTempPath(), "g9-usb-" + Guid.NewGuid().ToString("N"));
        string data = Application.dataPath;
        Directory.CreateDirectory(dir);
        // The temporary data folder shares the real Languages folder through a symbolic link, next
        // to its own usb.txt.
        Directory.CreateSymbolicLink(dir + "/Languages", data + "/Languages");
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", dir);
        // The gauge's end of a pseudo-terminal pair made by socat (installed by .ci/run).
        Process socat = Process.Start("socat", $"pty,raw,echo=0,link={dir}/game pty,raw,echo=0,link={dir}/gauge");
        try
        {
            // Waits up to 100 × 50 ms = 5 s for socat to create the gauge link.
            for (int i = 0; i < 100 && !File.Exists(dir + "/gauge"); i++)
                Thread.Sleep(50);
            File.WriteAllText(dir + "/usb.txt", dir + "/game\n");
            using FileStream gauge = new FileStream(dir + "/gauge", FileMode.Open, FileAccess.Read);
            var got = new List<int>();
            // A background thread reads the gauge end byte by byte into got, under a lock. Any
            // read exception is swallowed, so the thread ends quietly when the stream closes.
            new Thread(() => { try { for (int b; (b = gauge.ReadByte()) >= 0;) lock (got) got.Add(b); } catch (Exception) { } }) { IsBackground = true }.Start();
            carscript car = VehicleTests.Game();
            VehicleTests.GetIn(car);
            // the byte written in the last of n frames (one a frame), once the earlier ones are read
            int After(int n)
            {
                int c = -1;
                // The sentinels -2 and -1 force at least two samples. The loop stops once two
                // counts taken 200 ms apart agree, meaning earlier bytes have all arrived.
                for (int last = -2; last != c; Thread.Sleep(200)) { last = c; lock (got) c = got.Count; }
                G9.Frames(n);
                // Gives the n new bytes up to 500 × 10 ms = 5 s to arrive.
                for (int i = 0; i < 500 && got.Count < c + n; i++) Thread.Sleep(10);
                // Exactly c + n bytes must have arrived, which confirms one byte per frame; the
                // newest byte is returned.
                lock (got) { Assert.Equal(c + n, got.Count); return got[^1]; }
            }
            int rest = After(30);
            car.RB.velocity = car.transform.forward * 10f; // the speed of the start car the player sits in
            int slow = After(1);
            car.RB.velocity = car.transform.forward * 30f;
            int fast = After(1);
            // A standing car must read below 3, 10 m/s above 5, and 30 m/s higher than 10 m/s. The
            // message shows all three bytes on failure.
            Assert.True(rest < 3 && slow > 5 && fast > slow, $"{rest} {slow} {fast}");
            UnityEngine.Object.Destroy(mainscript.M.gameObject);
            Engine.Frame();
        }
        finally
        {
            // The finally block restores the data path and stops socat before deleting the folder.
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", data);
            socat.Kill();
            socat.WaitForExit();
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void XDeletesTheSpawnedThingLookedAtAndRemoveAllTakesTheRest()
    {
        fpscontroller p = DevGame();
        mainscript m = mainscript.M;
        Press(KeyCode.Escape);
        m.menu.TBabfozelek.isOn = true;
        G9.Frames(2);
        // The second Escape closes the menu, so the later X press reaches the game.
        Press(KeyCode.Escape);
        panel.SpawnFull();
        panel.SpawnFull();
        Engine.Frame();
        Assert.Equal(2, m.cheatedStuffs.Count);
        cheatedStuff looked = m.cheatedStuffs[0], other = m.cheatedStuffs[1];
        // Made kinematic so it stays 1.5 units in front of the camera instead of falling out of
        // view.
        looked.GetComponent<Rigidbody>().isKinematic = true;
        looked.transform.position = p.Cam.transform.position + p.Cam.transform.forward * 1.5f;
        int id = looked.GetComponent<tosaveitemscript>().idInSave;
        Engine.Frame();
        Press(KeyCode.X);
        Assert.True(looked == null);
        // X removes only the item looked at, along with its save entry; the other spawn stays
        // listed.
        Assert.Same(other, Assert.Single(m.cheatedStuffs));
        Assert.False(savedatascript.d.toSaveStuff.ContainsKey(id));

        panel.PressedRemoveAll();
        Engine.Frame();
        Assert.True(other == null);
        Assert.Empty(m.cheatedStuffs);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void MirrorsGetTheirOwnTexturesRenderOnlyNearAndLeaveWithTheirItem()
    {
        fpscontroller p = DevGame();
        mainscript m = mainscript.M;
        // The start area brings one mirror; the spawned mirror item is placed 100 units away.
        mainscript.mirror a = Assert.Single(m.Mirrors); // the start area's
        GameObject item = UnityEngine.Object.Instantiate(itemdatabase.d.items.First(i => i.GetComponentInChildren<mirrorscript>()), p.transform.position + Vector3.forward * 100f, Quaternion.identity);
        item.GetComponent<tosaveitemscript>().FStart();
        mainscript.mirror b = item.GetComponentInChildren<mirrorscript>().mirror;
        Assert.Equal(2, m.Mirrors.Count);
        // Each mirror gets its own render texture, and its camera renders into it.
        Assert.NotSame(a.rt, b.rt);
        Assert.Same(a.rt, a.C.targetTexture);
        Engine.Frame();
        Assert.Same(a.mat, a.R.sharedMaterial);
        // After a frame only the near mirror shows its live material; the far one shows
        // noMirrorMaterial. Moving the player swaps them.
        Assert.Same(m.noMirrorMaterial, b.R.sharedMaterial);
        p.transform.position = b.T.position + b.T.up * 3f; // in front of the far one
        Engine.Frame();
        Assert.Same(m.noMirrorMaterial, a.R.sharedMaterial);
        Assert.Same(b.mat, b.R.sharedMaterial);

        UnityEngine.Object.Destroy(item);
        Engine.Frame();
        // Destroying the item takes its mirror out of the list, leaving the start area's alone.
        Assert.Same(a, Assert.Single(m.Mirrors));
        Assert.Empty(Engine.Errors);
    }
}
