// "SceneNewRandom": the game world. Numbers are the scene's settings, chosen so that each job works.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Build;

public static partial class Scenes
{
    const int PlayerLayer = 12; // where the game's code puts the player (getting out, the first-person body, ladders)
    const int InteriorLayer = 14;
    const int SeatedLayer = 10; // where the game puts the seated player's colliders

    public static void BuildGame()
    {
        RenderSettings.skybox = new Material((Shader)null);
        GameObject canvas = Obj("Canvas");
        canvas.AddComponent<Canvas>();
        Obj("CustomSpace");
        GameObject world = Obj("World"), roadWorld = Obj("RoadWorld");
        var mainWorld = Root(world);
        var mainRoadWorld = Root(roadWorld);

        GameObject main = Obj("Main");
        var M = main.Add<mainscript>("T C rt Head TCustomSpaceMain cam currentClip menuBackGroundSaveSprite");
        M.main2 = main.Add<mainScript2>();
        M.world = world.transform;
        M.mainWorld = mainWorld;
        M.mainRoadWorld = mainRoadWorld;
        M.autoSaveInterval = 600f; M.canAutosaveTime = 5f; M.InventoryTime = 2f;
        M.sleepTimeInGame = 480f; M.sleepRealTime = 10f; M.minTimeBeforeSleep = 60f; M.sleepGain = 1f;
        M.sleepCamRingMin = 5f; M.sleepCamRingMax = 10f; M.sleepCamHeightMin = 1f; M.sleepCamHeightMax = 3f;
        M.sleepLayerMask = M.UnderMapSensLayerMask = M.statLayer = M.floorLayerMask = 1 | 1 << mainscript.sandLayer; // objects and the ground
        M.showcrosshair2 = true;
        M.pourSpeed = 10f; M.maxCarVelocity = 50f; M.tempDifferenceModifier = 10f; M.outsideTempM = 1f;
        M.autoShiftMinTime = 0.5f; M.autoShiftStopSpeed = 1f;
        M.fluids = Fluids();
        M.conditionmaterials = new List<mainscript.conditionmaterial> { new mainscript.conditionmaterial { tipus = "metal", colors = new List<Color> { Color.white, Color.red, Color.blue } } };
        M.scanLayer = M.mountLayerMask = ~(1 << PlayerLayer); M.defScanRadius = 0.5f;
        M.defConsumption = 0.002f; M.slowOilModifier = 1f; M.FRTFM = 0.5f; M.FRTAM = 20f; M.rotSens = 1f; M.slideSens = 0.01f;
        M.repairValueIncrease = 1f;
        M.RHLayer = PlayerLayer + 1; Physics.IgnoreLayerCollision(PlayerLayer, M.RHLayer); // the layer matrix keeps the held item off the body
        Physics.IgnoreLayerCollision(PlayerLayer, InteriorLayer); // and the interiors' boxes off his ground sensors
        M.kozlampakOn = true;
        main.Add<displaySelectMain>();
        var dc = canvas.Add<displaycameratestscript>();
        dc.isCanvas = true; dc.canv = new[] { canvas.GetComponent<Canvas>() };
        main.Add<soundMainScript>().clips = Sounds();
        M.walkSounds = new List<mainscript.walkSound>();
        foreach (var k in System.Enum.GetValues(typeof(mainscript.walkSoundType)))
            M.walkSounds.Add(new mainscript.walkSound { volume = 1f, clips = new List<AudioClip> { (AudioClip)Art(typeof(AudioClip), "step " + k) } });
        M.napszak = DayNight(main);
        M.Audio = Prefab("OneShotAudio");
        M.Audio.AddComponent<AudioSource>();
        M.Audio.Add<stimulscript>();

        // the pause menu and HUD
        var menu = Obj("Menu", canvas).Add<menuhandler>();
        M.menu = menu;
        menu.language = main.Add<ls>();
        menu.canv = canvas.GetComponent<Canvas>();
        menu.Settings = SettingsScreen(canvas);
        menu.SettingsObject = menu.Settings.gameObject;
        menu.saveScreen = SaveScreen(canvas);
        menu.SaveLoadObject = menu.saveScreen.gameObject;
        menu.DFMSPrefab = DataFromMenuPrefab();
        menu.menuOverlayBGs = new[] { (Sprite)Art(typeof(Sprite), "bg") };
        menu.menuOverlayBGsKeret = new[] { (Sprite)Art(typeof(Sprite), "bgframe") };
        menu.GCPickups = Obj("GCPickups", canvas).Children<Image>("GCPickup", 2);
        for (int i = 0; i < 4; i++)
            menu.inventory.Add(new menuhandler.InvImg { B = Obj("InvB" + i, canvas).AddComponent<Image>(), F = Obj("InvF" + i, canvas).AddComponent<Image>() });

        GameModeSettings(main);
        var save = main.Add<savedatascript>();
        save.saveScreen = menu.saveScreen;
        main.Add<itemPlaceRemoveScript>("save");
        M.itemPlaceRemove = main.GetComponent<itemPlaceRemoveScript>();
        main.Add<itemdatabase>();
        ItemTables(main.GetComponent<itemdatabase>());

        fpscontroller p = M.player = Player();
        menu.SHp = Bar("SHp", canvas, p.survival.maxHp); menu.SFood = Bar("SFood", canvas, p.survival.maxFood);
        menu.SWater = Bar("SWater", canvas, p.survival.maxWater); menu.SShit = Bar("SShit", canvas, p.survival.maxShit);
        menu.SPiss = Bar("SPiss", canvas, p.bladder.F.maxC);
        Generation(M, menu, world, roadWorld, p);
        Radio(M, main);
        Extras(M, main, p);
        Multiplayer();
        End();
    }

    /// <summary>A player model with its two characters.</summary>
    static playermodeloutfitscript Outfit(GameObject g)
    {
        var o = g.Add<playermodeloutfitscript>("AddTo copyTo");
        o.characters = g.Children<characterscript>("Character", 2);
        return o;
    }

    static Slider Bar(string name, GameObject parent, float max)
    {
        var s = Obj(name, parent).AddComponent<Slider>();
        s.maxValue = max;
        return s;
    }

    static visszarako Root(GameObject g)
    {
        var v = g.Add<visszarako>();
        v.world = true;
        v.dontlookUnderMap = true;
        v.noWarp = true;
        return v;
    }

    /// <summary>One blank clip for every sound kind (soundMainScript is indexed by soundenum).</summary>
    static soundMainScript.audios[] Sounds()
    {
        int n = System.Enum.GetValues(typeof(soundenum)).Length;
        var a = new soundMainScript.audios[n];
        for (int i = 0; i < n; i++) a[i] = new soundMainScript.audios { clips = new[] { (AudioClip)Art(typeof(AudioClip), "sound" + i) } };
        return a;
    }

    /// <summary>One entry per fluid kind (fluidcontainer.GetColor indexes it by the kind), with its colour.</summary>
    static mainscript.fluidtype[] Fluids()
    {
        var c = new[] { new Color(0.9f, 0.8f, 0.3f, 0.5f), new Color(0.2f, 0.15f, 0.05f, 0.9f), new Color(1f, 1f, 1f, 0.3f), new Color(0.6f, 0.8f, 1f, 0.3f), new Color(0.6f, 0f, 0f, 1f), new Color(0.8f, 0.7f, 0.2f, 0.6f) };
        var n = new[] { ls.w.gas, ls.w.oil, ls.w.alcohol, ls.w.water, ls.w.blood, ls.w.diesel };
        var f = new mainscript.fluidtype[c.Length];
        for (int i = 0; i < c.Length; i++) f[i] = new mainscript.fluidtype { name = ((mainscript.fluidenum)i).ToString(), lname = n[i], type = (mainscript.fluidenum)i, color = c[i], burnColor = c[i] };
        return f;
    }

    /// <summary>The day and night cycle (on mainscript's own object, where soundplayscript looks): three biome entries for each per-biome table, a 20 minute day.</summary>
    static napszakvaltakozas DayNight(GameObject main)
    {
        var n = main.Add<napszakvaltakozas>();
        n.minute = true;
        n.daytime = 12f; n.nighttime = 4f; n.reggelTime = 2f; n.esteTime = 2f;
        n.skyColors = n.daySkyGroundColors = new[] { Color.gray, Color.gray, Color.gray };
        n.dayFogColors = new[] { new Color(0.8f, 0.7f, 0.5f), new Color(0.8f, 0.85f, 0.9f), new Color(0.7f, 0.8f, 0.9f) };
        n.nightSkyGroundColors = n.nightFogColors = new[] { new Color(0.05f, 0.05f, 0.1f), new Color(0.1f, 0.1f, 0.15f), new Color(0.05f, 0.07f, 0.1f) };
        n.fogDensityDays = new[] { 0.001f, 0.002f, 0.001f };
        n.fogDensityNights = new[] { 0.003f, 0.004f, 0.003f };
        n.tempDays = new[] { 35f, 25f, 30f };
        n.tempNights = new[] { 10f, -5f, 5f };
        n.tempAddNoons = new[] { 10f, 5f, 5f };
        n.DayAmbientSound = n.gameObject.Children<AudioSource>("DayAmbient", 3);
        n.NightAmbientSound = n.gameObject.Children<AudioSource>("NightAmbient", 3);
        n.dayAmbientSoundVolumeDay = n.dayAmbientSoundVolumeNight = n.nightAmbientSoundVolumeDay = n.nightAmbientSoundVolumeNight = new[] { 1f, 1f, 1f };
        n.sunFlareReggel = n.sunFlareDay = n.sunFlareEsteledik = n.sunFlareNight = new[] { 1f, 1f, 1f };
        n.dayIntensity = 1f; n.noonIntensity = 1.2f; n.nightIntensity = 0.1f;
        n.dayAmbient = 1f; n.nightAmbient = 0.15f; n.minReflection = 0.2f; n.maxReflection = 1f; n.minExposure = 0.3f; n.maxExposure = 1.3f;
        // the sun rises from below the horizon to 10 degrees, crosses to 170 and sets; the moon crosses the night sky
        n.midnightAngleR = -10f; n.dayAngleMin = 10f; n.dayAngleMax = 170f; n.midnightAngleE = 190f; n.minMoonAngle = 20f; n.maxMoonAngle = 160f;
        n.tekeresSpeed = 0.1f; // the developer's arrow keys move a tenth of the current phase a second
        return n;
    }

    /// <summary>The object named "Player": fpscontroller with its body, head, cameras, sensors and parts.</summary>
    static fpscontroller Player()
    {
        GameObject g = Obj("Player");
        g.tag = "Player";
        g.transform.position = new Vector3(0f, 2f, 0f);
        var input = g.Add<inputscript>(); // reads the devices before the controller's Update
        var p = g.Add<fpscontroller>("T G spawnedRagdol usingHand nearestHand nearestLeg targetParent currentTarget weaponIcon interiorRB TpickedUp parentRigidbody"
            + " VCurrentLHT VCurrentRHT VLastLHT VLastRHT VCurrentLLT VCurrentRLT VLastLLT VLastRLT S M toSeat lookedCap selectedCap pointedCap seat Car lastCar lookedUsable lookedFlashlight rotatings");
        p.RB = g.AddComponent<Rigidbody>();
        p.RB.mass = 80f;
        p.RB.constraints = RigidbodyConstraints.FreezeRotation;
        p.CBody = Obj("Body", g).AddComponent<CapsuleCollider>();
        p.CBody.height = 1.8f; p.CBody.radius = 0.3f;
        p.Feet2 = Obj("Feet", g).AddComponent<SphereCollider>();
        p.Feet2.radius = 0.3f; p.Feet2.center = new Vector3(0f, 0.3f, 0f);
        p.minBodyRadius = 0.2f; p.maxBodyRadius = 0.3f;
        p.C = new Collider[] { p.CBody, p.Feet2 };
        p.survival = g.Add<survivalscript>();
        p.mass = g.Add<massScript>();
        p.mass.mass = 80f;
        p.input = input;
        var s3d = g.Add<S3DCamsHandlerScript>("RL RR");
        p.Tb = g.transform;
        var v = g.Add<visszarako>();
        v.rb = true; v.RB = p.RB; v.importantUnderMapLook = true;
        p.inventory = new List<pickupable> { null, null, null, null };
        p.LeftLegWalkWayPoints = Points("LeftLegWalk", g, 4);
        p.RightLegWalkWayPoints = Points("RightLegWalk", g, 4);
        p.LLSitPose = Points("LLSitPose", g, 4); p.RLSitPose = Points("RLSitPose", g, 4);
        p.LHSitPose = Points("LHSitPose", g, 4); p.RHSitPose = Points("RHSitPose", g, 4);

        // head: the stand, duck and prone points; Th follows THeadLean; the cameras hang under Th
        p.TdefStandPos = At("TdefStandPos", g, 1.6f);
        p.TStandHeadPos = At("TStandHeadPos", g, 1.6f);
        p.TDuckHeadPos = At("TDuckHeadPos", g, 1.0f);
        p.TProneHeadPos = At("TProneHeadPos", g, 0f); // the body's lower end: crouched, it still stands on its feet
        p.THeadLean = At("THeadLean", p.TStandHeadPos.gameObject, 0f);
        p.THeadBob = At("THeadBob", p.THeadLean.gameObject, 0f);
        p.THeadDir = At("THeadDir", g, 1.6f);
        p.Th = At("Th", g, 1.6f);
        p.CamParent = At("CamParent", p.Th.gameObject, 0f);
        p.TWearablePos = Points("Wear", p.Th.gameObject, System.Enum.GetValues(typeof(EWearable)).Length);
        GameObject cam = Obj("MainCamera", p.CamParent.gameObject);
        cam.tag = "MainCamera";
        p.Cam = p.mainCam = cam.AddComponent<Camera>();
        p.ghostHead = At("GhostHead", cam, 0f);
        p.TpickedUpPos = At("TpickedUpPos", cam, 0f); p.TpickedUpPos.localPosition = new Vector3(0f, 0f, 1.2f);
        p.RH = At("RH", cam, -0.3f); p.RH.localPosition = new Vector3(0.3f, -0.3f, 0.5f);
        cam.AddComponent<AudioListener>();
        p.skyCamera = Obj("SkyCamera", g).AddComponent<Camera>();
        p.farCamera = Obj("FarCamera", cam).AddComponent<Camera>();
        var mouth = Obj("Mouth", cam).AddComponent<SphereCollider>();
        mouth.isTrigger = true; mouth.radius = 0.1f;
        p.drinkCol = mouth;
        s3d.cD = new List<camscript> { Eye("EyeCamera", cam, true) };
        s3d.UICamL = Eye("UICamL", g, false); s3d.UICamR = Eye("UICamR", g, false);
        p.hiddenCam = Obj("HiddenCamera", cam, false);
        Displays(p.hiddenCam, false, p.hiddenCam.AddComponent<Camera>());
        Displays(cam, true, p.mainCam, p.skyCamera, p.farCamera);

        // sensors: trigger spheres under the feet and in front of the chest
        p.grounded = Sensor("Grounded", g, new Vector3(0f, 0f, 0f));
        p.canwalljump = Sensor("CanWallJump", g, new Vector3(0f, 1f, 0.4f));
        p.canwalljump2 = Sensor("CanWallJump2", g, new Vector3(0f, 1.7f, 0.4f));
        p.interiorsens = Obj("InteriorSens", g).Add<sens2>("T");
        p.interiorsens.transform.localPosition = Vector3.up * 0.5f; p.interiorsens.radius = 0.1f; // at the hips, in the seat too
        p.defInteriorM = 0.3f; p.interiorLerpM = 5f; // inside a closed interior the outside sounds fall to 0.3, fading in about a fifth of a second
        p.GTurd = Item("turd");
        p.sensNum = 4;
        p.sensPrefab = Prefab("StandSensor");
        var stand = p.sensPrefab.AddComponent<SphereCollider>();
        stand.isTrigger = true; stand.radius = 0.25f; // the lowest stands 0.4 m above the feet, clear of the ground
        p.sensPrefab.Add<sens>("T");
        p.sensPrefab.layer = PlayerLayer;

        // parts
        p.anim = g.Child<playeranimationscript>("Animation");
        p.stepScript = g.Child<stepSoundScript>("Steps");
        p.playercamsub = cam.Add<setsubshaderplayercamscript>();
        p.humStimul = g.Child<stimulscript>("HumStimul");
        var seen = g.Add<stimulscript>(); // what creatures' eyes see of the player
        seen.visible = true; seen.stimuls.Add(new stimul(g.transform.position, stimulType.threat, 1f));
        p.pointKefe = g.Child<drotkefescript>("PointKefe");
        p.pointKefe.slide = p.pointKefe.gameObject.Add<objSlideOnColliderScript>();
        p.meleeWeaponHandle = cam.Child<weaponhandlingscript>("Melee"); // swings along the look
        p.meleeWeaponHandle.reach = 2f; p.meleeWeaponHandle.swingTime = 0.5f;
        p.outfit = Outfit(Obj("Outfit", g));
        // the 3D screenshot's depth pass: off but while a screenshot takes its depth image
        var depth = cam.Add<postprocessingscript>("C");
        depth.depthText = true; depth.enabled = false;
        p.screenshot = cam.Add<screenshotscript>("psnext");
        p.depthscreenshot = Obj("DepthCamera", cam).Add<screenshotscript>("psnext");
        p.screenshot.ps = p.depthscreenshot.ps = depth;
        p.ShaderHeatHaze = cam.Add<postprocessingscript>("C");
        p.ppc = cam.Add<postprocesscontrol>("h");
        p.ppc.TemperatureValues = new[] { 0f, 0f, 0f };
        p.wearedRenderer = g.Child<makeinvisible>("Wear");
        GameObject bladder = Obj("Bladder", g);
        p.bladder = bladder.Add<tankscript>("buildingid");
        p.bladder.F.maxC = 100f;
        p.piss = Obj("Piss", bladder).Add<tankcapscript>("col player buildingid");
        p.drink = Obj("Drink", bladder).Add<tankcapscript>("col player buildingid");
        p.piss.Tank = p.drink.Tank = p.bladder;
        p.drink.radius = 2f; p.drink.valve = 1f; p.drink.noPour = true; p.drinkModifier = 1f; // the mouth takes in, it pours nothing out
        p.ragdolPos = g.Child<ragdolPosScript>("RagdolPos");
        p.prefabRagdol = Prefab("Ragdoll");
        p.prefabRagdol.Add<ragdolPosScript>().head = Obj("Head", p.prefabRagdol).transform;
        Outfit(p.prefabRagdol);
        Saved(p.prefabRagdol);
        GameObject pelvis = Obj("Pelvis", p.prefabRagdol);
        pelvis.AddComponent<CapsuleCollider>();
        pelvis.AddComponent<Rigidbody>();
        pelvis.AddComponent<MeshRenderer>();

        p.humStartClips = p.humClips = new[] { (AudioClip)Art(typeof(AudioClip), "hum") };
        p.humStimulValues = new[] { 1f };
        p.FdefMaxSpeed = 4f; p.FrunM = 1.8f; p.FduckM = 0.5f; p.FProneM = 0.25f; p.ctrlDuckValue = 0.5f; p.FGripM = 0.5f;
        p.FspeedM = 1f; p.FairM = 100f; p.FmaxFall = 60f; p.FjumpForce = 20000f; p.FHeadLerp = 20f;
        p.duckSens = 1f; p.FduckLerp = 3f; p.FduckJumpM = 1f; p.FwallJumpM = 1f; p.FwallJumpM2 = 1f; p.FinverseDuck = 1f; p.FsensLean = 1f; p.FleanDist = 0.5f;
        p.walkSpeedModifier = 1f; p.walkLerp = 10f; p.walkRotLerp = 10f; p.RightLegWalkOffset = 0.5f;
        p.walkBobSpeed = 8f; p.walkBobSpeedRB = 1f; p.maxWalkBob = 0.05f; p.walkbobSoundF = 0.04f;
        p.pickedUpLerp = 10f; p.maxPickupForce = 10f; p.maxPickupDist = 1.5f; p.pickupForceM = 10f; p.dropDist = 3f;
        p.maxThrowForce = 1f; p.minThrowForce = 0.2f; p.throwForceM = 500f; p.throwForceGain = 1.5f;
        p.duckValue = 1f; p.deathVelocityChange = 15f; p.FrayRange = 2.5f; p.pointRange = 2.5f; p.CanGetOutDist = 2f;
        // the player's own colliders and sensors are on their own layer (seated, on another); his rays leave both out, and the interiors' boxes
        foreach (Transform t in g.GetComponentsInChildren<Transform>(true)) t.gameObject.layer = PlayerLayer;
        p.useLayer = p.attachLayer = p.pushLayer = p.pointingLayer = p.targetLayer = ~(1 << PlayerLayer | 1 << SeatedLayer | 1 << InteriorLayer);
        p.getOutLayer = ~(1 << PlayerLayer | 1 << InteriorLayer); // not a ray: the places tried for getting out still meet his seated body, so he steps out past it
        p.pickupLayer = p.useLayer & ~(1 << mainscript.pickedUpLayer); // nor the held item, on its own layer
        p.mind = true; p.maxWeight = 80f; p.minWeight = 10f; p.hearing = 1f;
        // getting out: places tried 0.25 m apart ahead of the head up to CanGetOutDist, each 0.1 m higher up to three times
        p.GetOutStepH = 0.25f; p.GetOutStepTimesH = 8; p.GetOutStepV = 0.1f; p.GetOutStepTimesV = 3;
        // the body key: half the presses burp; of the rest, with a full bowel, about a third fart and the others shit
        p.fartBurpRatio = 0.5f; p.fartShitRatio = 0.35f;
        p.minBurpVolume = 0.6f; p.maxBurpVolume = 1f; p.minBurpPitch = 0.8f; p.maxBurpPitch = 1.2f;
        p.minFartVolume = 0.6f; p.maxFartVolume = 1f; p.minFartPitch = 0.8f; p.maxFartPitch = 1.2f;
        p.humLerp = 5f; p.maxHumVolume = 1f; p.humVolumeSens = 0.01f; p.humPitchSens = 0.05f; p.minHumNote = -12f; p.maxHumNote = 12f;
        p.PedalingRpm = 200f; p.PedalingNm = 40f;
        return p;
    }

    /// <summary>The display router of a set of cameras (the main view or the small drop camera).</summary>
    static void Displays(GameObject g, bool main, params Camera[] cams)
    {
        var d = g.Add<displaycameratestscript>();
        d.cam = cams; d.mainCam = main;
    }

    /// <summary>A camera for the 3D modes: an eye the handler clones per side, or a UI camera.</summary>
    static camscript Eye(string name, GameObject parent, bool active)
    {
        GameObject g = Obj(name, parent, active);
        var c = g.Add<camscript>("pcam depth heathaze");
        c.cam = g.AddComponent<Camera>();
        return c;
    }

    static Transform[] Points(string name, GameObject parent, int n)
    {
        var r = new Transform[n];
        for (int i = 0; i < n; i++) r[i] = Obj(name + i, parent).transform;
        return r;
    }

    static Transform At(string name, GameObject parent, float y)
    {
        GameObject g = Obj(name, parent);
        g.transform.localPosition = new Vector3(0f, y, 0f);
        return g.transform;
    }

    static sens Sensor(string name, GameObject parent, Vector3 at)
    {
        GameObject g = Obj(name, parent);
        g.transform.localPosition = at;
        var c = g.AddComponent<SphereCollider>();
        c.isTrigger = true; c.radius = 0.25f;
        return g.Add<sens>("T");
    }

    /// <summary>The save script of a saved object (its own transform measures distance; parts are found on the object, a car's set by the car).</summary>
    static tosaveitemscript Saved(GameObject g) => g.Add<tosaveitemscript>("useThisForDistance outline outfit slideOnCollider car radio meter engine flashlight rendszam");

    /// <summary>The sandstorm prefab: a desert (biome 0) storm that starts weak, grows to full in 20 s in the desert, loses a fiftieth
    /// of its life a second elsewhere or 3 km from the player, and pushes the bodies within its radius while the player is near, by their
    /// size and weight (a grown storm slides a 20 kg crate and blows a 1 kg item along at the speed its drag allows).</summary>
    static GameObject Storm()
    {
        GameObject storm = Prefab("sandstorm0");
        var s = storm.Add<sandstormscript>();
        s.life = 0.2f; s.lifeGain = 0.05f; s.lifeLossOnOtherBiome = 0.02f; s.destroyDist = 3000f; s.radius = 150f;
        s.windForce = 5000f; s.windLm = ~0;
        s.fogDensity = 0.02f; s.fogColor = s.skyGroundColor = s.skyColor = s.CloudColor = new Color(0.8f, 0.6f, 0.4f);
        s.atmosphereThickness = 2f; s.intensityMultipler = 0.4f; s.ambientMultipler = 0.6f; s.volume = 1f; s.ambientDecrease = 0.5f;
        storm.Add<visszarako>();
        return storm;
    }

    /// <summary>A road building: the ground is flat within 15 m of its base and blends back to the terrain by 40 m.
    /// Its place in the road buildings' table keeps its state, so it carries no save script. Its inside (10 by 10 m, up to 4.5 m) is
    /// an interior; on Halloween its start may send up a flock of flyers 20 m above it.</summary>
    static GameObject Building(string name)
    {
        GameObject g = Prefab(name);
        var t = g.Add<terrainHeightAlignToBuildingScript>();
        t.flatRange = 15f; t.blendRange = 40f;
        var b = g.Add<buildingscript>();
        b.randomFlyerOnHalloween = true; b.randomFlyerOffsetty = 20f; b.randomFlyerVertical = 0.3f; b.randomFlyerHorizontalMin = 5f; b.randomFlyerHorizontalMax = 15f;
        Interior(g, new Vector3(0f, 2f, 0f), new Vector3(10f, 5f, 10f));
        return g;
    }

    /// <summary>An interior: a trigger box on the interiors' layer, which its script registers in mainscript.interiorCols. It has
    /// no doors, so it counts as closed.</summary>
    static interiorscript Interior(GameObject parent, Vector3 center, Vector3 size)
    {
        GameObject g = Obj("Interior", parent);
        g.layer = InteriorLayer;
        g.transform.localPosition = center;
        var c = g.AddComponent<BoxCollider>();
        c.isTrigger = true; c.size = size;
        return g.Add<interiorscript>("parent parentDoor parentDoorSlot");
    }

    /// <summary>The terrain, roads, road buildings, scattered objects, storms and tumbleweeds around the player.</summary>
    static void Generation(mainscript M, menuhandler menu, GameObject world, GameObject roadWorld, fpscontroller p)
    {
        GameObject gen = Obj("Generation");
        var s = gen.Add<TerrainGenerationSettings>();
        M.terrainGenerationSettings = menu.terrainGenerationSettings = s;
        s.GenerateTerrain = s.GenerateDistantTerrain = s.GenerateDistantTerrain2 = true;
        s.randomSeed = true;
        s.world = world.transform;
        s.world2 = M.mainWorld;
        s.terrainParent = Obj("Terrain", world).transform;
        s.importantObjs = new List<ImportantObj> { new ImportantObj { T = p.transform } };
        s.edgeOfWorld = 1e6f; s.edgeOfWorldGradient = 1000f; s.edgeOfWorldWarpDist = 1e6f; s.edgeOfWorldWarpOffset = 100f;
        s.defTerrainSize = 200f; s.defDistantTerrainSize = 1000f; s.defDistantTerrain2Size = 3000f;
        s.Terrain = new TerrainSetting { resolution = 21, tileSize = 200 };
        s.DistantTerrain = new TerrainSetting { resolution = 11, tileSize = 1000 };
        s.DistantTerrain2 = new TerrainSetting { resolution = 9, tileSize = 3000 };
        s.terranGenerator = gen.Add<TerrainGenerator>();
        var tm = gen.Add<TerrainManager>();
        M.terrainManager = tm;
        s.terranGenerator.manager = tm; s.terranGenerator.settings = tm.settings = s; tm.generator = s.terranGenerator;

        // the start area (moved onto the terrain with the player); the start cars, one per car type, each set on the
        // ground, the chosen one kept
        GameObject start = Obj("StartArea", world);
        s.StartObjs = new[] { start.transform }; s.StartObjsDonTMoveOnLoad = new[] { p.transform };
        var cars = new List<Transform>();
        foreach (var f in typeof(TerrainGenerationSettings).GetFields())
            if (f.Name.StartsWith("StartCar")) { GameObject car = Car(f.Name); f.SetValue(s, car); cars.Add(car.transform); }
        s.StartObjsFix = cars.ToArray();
        // each start car's prefab in the item table: a save brings the car back from it
        foreach (Transform car in cars) { Register(Car(car.name, true)); T(car.gameObject).id = db.items.Length - 1; }

        // the road, its buildings and the homesick homes
        var road = Obj("Road", roadWorld).Add<roadGenScript>("parent doublePos");
        s.roadGens = new List<roadGenScript> { road };
        road.world = roadWorld.transform; road.world2 = M.mainRoadWorld; road.settings = s; road.terrainGenerator = s.terranGenerator;
        road.parent = world.transform;
        road.GenerateRoad = true;
        road.length = 5000000f; road.roadSegmentLength = 100f; road.roadBoneLength = 20f; road.roadBoneNum = 5;
        road.genAtStart = 50; road.genInOneFrame = 1; road.width = 1000f; road.scale = 1f;
        road.XmaxAngle = 5f; road.YmaxAngle = 5f; road.roadAboveTerrain = 0.2f; road.startStraight = 10; road.straightModifier = 0.1f;
        road.defPointRange = 20f; // the terrain follows the road within 10 m of it and blends back by 20 m
        road.noises = new[] { new roadGenScript.noise { amplitude = 1f, frequency = 1f, octaves = 2, persistence = 0.5f, lacunarity = 2f } };
        road.prefabs = new[] { RoadPiece("road0", 5), RoadPiece("road1", 5), RoadPiece("road2", 5), RoadPiece("road3", 5) };
        var rb = Obj("RoadBuildings", gen).Add<roadBuildingScript>("parent");
        s.roadBuildingGeneration = road.buildings = rb;
        rb.settings = s; rb.road = road; rb.world = roadWorld.transform; rb.parent = world.transform; rb.generate = true;
        rb.distModifier = 1f; rb.minStartDist = 500f; rb.maxStartDist = 1500f;
        rb.defaultSides = new[] { new roadBuildingScript.randomside { minXpos = 20f, maxXpos = 40f }, new roadBuildingScript.randomside { minXpos = -40f, maxXpos = -20f } };
        rb.groups = new[] { new roadBuildingScript.buildingGroup { minCount = 1, maxCount = 2, types = new[] { new roadBuildingScript.buildingType { minDist = 2000f, maxDist = 6000f } } } };
        // the interiors (the road building's, the cars' cabins) are on their own layer: the player's interior sensor and pickupable's check
        // find it, his rays look past it
        M.interiorLayer = p.interiorsens.LM = 1 << InteriorLayer;
        var home = Obj("Homesick", gen).Add<homesickscript>("tosave");
        s.HomeSick = road.homesick = home;
        home.Road = road; home.dist = 50000f;
        home.FirstHome = Obj("FirstHome", start).transform;
        Saved(home.FirstHome.gameObject);

        // scattered objects: mountains, small objects, desert towers and desert buildings
        s.mountainGeneration = M.objCountMountain = Scatter("Mountains", gen, s, 800f, 0.3f, 1, 200f);
        s.objGeneration = M.objCountObj = Scatter("Objects", gen, s, 60f, 0.3f, 2, 40f);
        s.desertTowerGeneration = Scatter("DesertTowers", gen, s, 1500f, 0.1f, 3, 60f);
        s.desertBuildingGeneration = M.objCountBuilding = Scatter("DesertBuildings", gen, s, 1000f, 0.1f, 4, 60f);
        foreach (var o in new[] { s.mountainGeneration, s.objGeneration, s.desertTowerGeneration, s.desertBuildingGeneration }) o.parent = world.transform;

        var storms = Obj("SandStorms", gen).Add<sandStormSpawnScript>();
        M.sandStormSpawn = storms;
        storms.minTime = 600f; storms.maxTime = 1800f; storms.radius = 1000f;
        var weeds = Obj("Tumbleweeds", gen).Add<thumbleweedMain>();
        weeds.prefab = Prefab("tumbleweed");
        weeds.prefab.AddComponent<SphereCollider>();
        weeds.prefab.AddComponent<Rigidbody>().drag = 2f; // the air holds it to a steady roll of about 5 m/s
        weeds.prefab.Add<thumbleweedScript>().force = 15f;
        weeds.prefab.Add<visszarako>();
        Saved(weeds.prefab);
        weeds.minTime = 20f; weeds.maxTime = 60f; weeds.radius = 80f; weeds.height = 1f; weeds.maxCount = 5;

        var t = Obj("TemporaryTurnOffGeneration", gen).Add<temporaryTurnOffGeneration>();
        t.menu = menu; t.Settings = s; t.RoadBuildings = rb; t.sandstormspawn = storms;
        t.Mountains = s.mountainGeneration; t.Objects = s.objGeneration; t.DesertMiscBuildings = s.desertTowerGeneration; t.DesertBuildings = s.desertBuildingGeneration;
        t.itemPlaceRemove = M.itemPlaceRemove; t.RoadGens = new List<roadGenScript>(s.roadGens);
        Spawners(t, gen);

        // the developer panel (shown by the pause menu's switch) under the switches it drives, with a crate to spawn
        var dev = menu.Kaposztaleves = Obj("Kaposztaleves", t.gameObject, false).Add<kaposztaleves>("lastSpawnedG");
        dev.SWorn = Bar("SWorn", dev.gameObject, 4f); // the conditions 0 (new) to 4 (rusty)
        DevCrate(dev);
    }

    /// <summary>An object generator: one chance per cell, none within roadFree m of a road.</summary>
    static ObjectGenerationScript Scatter(string name, GameObject parent, TerrainGenerationSettings s, float cell, float chance, int seedOffset, float roadFree)
    {
        var o = Obj(name, parent).Add<ObjectGenerationScript>("parent");
        o.settings = s; o.generate = true; o.cellSize = cell; o.chance = chance; o.seedOffset = seedOffset; o.roadFreeDist = roadFree;
        GameObject prefab = Prefab(name + "0");
        prefab.AddComponent<BoxCollider>();
        o.prefabs = new[] { prefab };
        return o;
    }

    static GameObject RoadPiece(string name, int bones)
    {
        GameObject g = Prefab(name);
        var r = g.Add<roadscript>();
        r.bones = new Transform[bones];
        GameObject b = g;
        for (int i = 0; i < bones; i++) { b = Obj("bone" + i, b); b.transform.localPosition = new Vector3(0f, 0f, i == 0 ? 0f : 20f); r.bones[i] = b.transform; }
        r.meshCollider = g.AddComponent<MeshCollider>();
        r.skinnedMeshRenderer = g.AddComponent<SkinnedMeshRenderer>();
        // the placeholder strip, 8 m wide with shoulders sloping 2 m out into the ground: a row of vertices at each bone and one 20 m
        // past the last, each on its bone
        var m = new Mesh { name = name };
        float[] x = { -6f, -4f, 4f, 6f }, y = { -0.5f, 0f, 0f, -0.5f };
        var v = new Vector3[(bones + 1) * 4]; var w = new BoneWeight[v.Length]; var t = new List<int>(); var bp = new Matrix4x4[bones];
        for (int i = 0; i < v.Length; i++) { v[i] = new Vector3(x[i % 4], y[i % 4], i / 4 * 20f); w[i] = new BoneWeight { boneIndex0 = Mathf.Min(i / 4, bones - 1), weight0 = 1f }; }
        for (int i = 0; i < bones; i++)
        {
            bp[i] = Matrix4x4.Translate(new Vector3(0f, 0f, -20f * i));
            for (int c = 4 * i; c < 4 * i + 3; c++) t.AddRange(new[] { c, c + 4, c + 1, c + 1, c + 4, c + 5 });
        }
        m.vertices = v; m.triangles = t.ToArray(); m.boneWeights = w; m.bindposes = bp;
        r.skinnedMeshRenderer.sharedMesh = m; r.skinnedMeshRenderer.bones = r.bones;
        r.rope = Obj("Rope", g).Add<ropeScript>();
        r.koz = Obj("Lamp", g).Add<kozlampa>();
        r.koz.electronics = r.koz.gameObject.Add<electronicsscript>();
        r.koz.electronics.output = 1f; // the street lamps' power
        return g;
    }
}
