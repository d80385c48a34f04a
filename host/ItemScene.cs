// "SceneNewRandom": the item database's tables, the loot table, the creatures' prefabs and the developer panel's crate.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Build;

public static partial class Scenes
{
    static itemdatabase db;

    /// <summary>itemdatabase's tables: one blank prefab of each kind the code spawns, and the loot spot's table.</summary>
    static void ItemTables(itemdatabase d)
    {
        db = d;
        d.items = new GameObject[0];
        GameObject mag = Magazine();
        foreach (GameObject g in new[] { Item("item0"), MusicBox(), Part(), SlotCrate(), SprayCan(), WireBrush(), Sign(), Hook(), Canister(), Hose(),
            Lever(), Computer(), Display(), LootBox(), CannedFood(), Glasses(), Gun(mag), mag, AmmoBox(), BreakableCrate(),
            Pistol(), AirGun(), Pellets(), Crowbar() })
            Register(g);
        d.buildings = new[] { Building("building0") };
        var loot = Obj("lootspot", d.buildings[0]).Add<newRandomStuffSpawnScript>();
        loot.transform.localPosition = new Vector3(0f, 1f, 0f);
        loot.itemCategory = "loot"; loot.chanceToSpawn = 1f;
        d.storms = new[] { Storm() };
        var items = new List<newRandomStuffSpawnScript.item>();
        foreach (var (name, chance) in new[] { ("cannedfood", 4f), ("spraycan", 2f), ("glasses", 1f), ("ammobox", 1f), ("canister", 2f), ("pellets", 1f) })
            items.Add(new newRandomStuffSpawnScript.item { id = System.Array.FindIndex(d.items, g => g.name == name), chance = chance, ir2 = 3 });
        newRandomStuffSpawnScript.categories = new List<newRandomStuffSpawnScript.category> { new newRandomStuffSpawnScript.category { name = "loot", items = items } };
    }

    /// <summary>Puts a saved prefab in the item table: its id is its place there, category 0.</summary>
    static void Register(GameObject g)
    {
        var t = g.GetComponent<tosaveitemscript>();
        t.category = 0; t.id = db.items.Length;
        System.Array.Resize(ref db.items, t.id + 1);
        db.items[t.id] = g;
    }

    /// <summary>A loose item; it keeps its world place when the world recenters.</summary>
    static GameObject Item(string name, float mass = 1f, float size = 1f)
    {
        GameObject g = Prefab(name);
        g.AddComponent<BoxCollider>().size = Vector3.one * size;
        // its air drag: 2 a second for each metre of the sides the storm's wind takes (sandstormscript.Wind) per kg, so that wind
        // carries a light item at most at about 25 m/s
        g.AddComponent<Rigidbody>().drag = 2f * Mathf.Clamp(3f * size, 1f, 30f) / mass;
        Saved(g);
        var p = g.Add<pickupable>("disableThisWhenStored parentBeforeMount ScrollPos");
        p.canInventory = true;
        p.cols = new[] { g.Add<layerScript>() };
        g.Add<massScript>().mass = mass;
        g.Add<visszarako>().rb = true;
        return g;
    }

    static tosaveitemscript T(GameObject g) => g.GetComponent<tosaveitemscript>();

    /// <summary>A part of type "part", mounted into the slot crate's slot.</summary>
    static GameObject Part()
    {
        GameObject g = Item("part", 10f, 0.3f);
        var p = g.Add<partscript>("T slot cover_CantCraftIfCovered");
        p.tipus = new[] { "part" };
        var c = g.Add<partconditionscript>();
        c.tipus = new[] { "metal" };
        c.R = new Renderer[] { g.AddComponent<MeshRenderer>() };
        T(g).partconditions = new[] { c };
        return g;
    }

    /// <summary>A crate (a flat base) with a slot taking "part" and a storage volume above the base.</summary>
    static GameObject SlotCrate()
    {
        GameObject g = Item("slotcrate", 20f);
        g.GetComponent<BoxCollider>().size = new Vector3(1f, 0.1f, 1f);
        var slot = Obj("slot", g).Add<partslotscript>("part InstalledG T DT randomTypeToStart");
        slot.transform.localPosition = new Vector3(0.8f, 0.2f, 0f);
        slot.gameObject.AddComponent<BoxCollider>().size = Vector3.one * 0.3f;
        slot.tipus = new[] { "part" }; slot.disableCollidersOnCraft = true;
        GameObject zone = Obj("storage", g);
        zone.transform.localPosition = new Vector3(0f, 0.5f, 0f);
        var col = zone.AddComponent<BoxCollider>();
        col.size = new Vector3(1f, 1f, 1f); col.isTrigger = true; col.enabled = false; // Scan reads its box; off, the player's rays pass it
        var store = zone.Add<mountStuff>("visual Pick");
        store.col = col; store.sType = mountStuff.storageType.basket;
        T(g).partslotscripts = new[] { slot };
        T(g).physlocks = new[] { store };
        return g;
    }

    /// <summary>A spray can: a litre of paint and its colour.</summary>
    static GameObject SprayCan()
    {
        GameObject g = Item("spraycan", 1f, 0.2f);
        var hold = g.GetComponent<pickupable>();
        hold.canHoldRightHand = true; hold.RHP = new Vector3(0f, 0f, 0.6f);
        var s = g.Add<sprayscript>();
        var a = s.ammo = g.Add<ammoscript>("w");
        a.floatOrInt = true; a.max = a.ammoRmin = a.ammoRmax = 1f; a.tipus = mainscript.ammoType.paint;
        a.SetFloatAmmo(1f); // a full can: spawned cans keep the paint their prefab holds
        (s.R = g.AddComponent<MeshRenderer>()).sharedMaterial = (Material)Art(typeof(Material), "paint");
        var c = s.color = g.Add<colorscript>();
        s.colorTypes = new[] { "metal" }; // Start picks one of the scene's metal colours
        T(g).colors = new[] { c };
        s.hole = At("hole", g, 0f);
        s.hole.localPosition = new Vector3(0f, 0f, 0.2f);
        s.distance = 10f; s.lm = ~(1 << PlayerLayer); s.colorLerp = 10f; s.paintLoss = 0.1f; s.valveSpeed = 50f; s.rate = 10f; s.maxVolume = 1f;
        return g;
    }

    /// <summary>A wire brush that wears as it cleans.</summary>
    static GameObject WireBrush()
    {
        GameObject g = Item("wirebrush", 1f, 0.3f);
        g.GetComponent<pickupable>().canHoldRightHand = true;
        var b = g.Add<drotkefescript>();
        b.slide = g.Add<objSlideOnColliderScript>();
        b.slide.LM = ~(1 << PlayerLayer); b.slide.distance = 2.5f;
        b.ownCondition = g.Add<partconditionscript>();
        b.ownCondition.tipus = new[] { "metal" };
        T(g).partconditions = new[] { b.ownCondition };
        b.canRuin = true; b.minForce = -1f; b.repairModifier = 60f;
        return g;
    }

    /// <summary>A sign that attaches to the hook.</summary>
    static GameObject Sign()
    {
        GameObject g = Item("sign", 1f, 0.3f);
        g.Add<attachablescript>("targetTosave").C.Add(g.GetComponent<Collider>());
        return g;
    }

    /// <summary>A post with a hook target on top.</summary>
    static GameObject Hook()
    {
        GameObject g = Item("hook", 20f);
        GameObject h = Obj("target", g);
        h.transform.localPosition = new Vector3(0f, 1f, 0f);
        h.AddComponent<BoxCollider>().size = Vector3.one * 0.2f;
        var t = h.Add<attachTargetscript>();
        t.target = h.transform;
        T(g).attachTargets = new[] { t };
        return g;
    }

    /// <summary>A water canister of 10 units with its cap.</summary>
    static GameObject Canister()
    {
        GameObject g = Item("canister", 2f, 0.5f);
        var tank = g.Add<tankscript>("buildingid");
        tank.F.maxC = 10f; tank.minFluid = 0.5f; tank.maxFluid = 1f;
        tank.F.ChangeOne(10f, mainscript.fluidenum.water);
        tank.randomFluids.Add(mainscript.fluidenum.gas); // spawned as loot, it holds the start car's fuel
        var cap = Obj("cap", g).Add<tankcapscript>("player buildingid");
        cap.transform.localPosition = new Vector3(0f, 0.3f, 0f);
        cap.transform.localRotation = Quaternion.Euler(-90f, 0f, 0f); // its forward (and its stream's) out of the mouth: upright is 0 degrees of tilt
        cap.col = cap.gameObject.AddComponent<SphereCollider>();
        cap.col.isTrigger = true; ((SphereCollider)cap.col).radius = 0.1f;
        cap.Tank = tank;
        cap.ps = Obj("Stream", cap.gameObject).AddComponent<ParticleSystem>();
        cap.ps.gameObject.Add<tankcapparticledetectionscript>().T = cap;
        cap.valve = 0f; cap.canToggle = true; cap.flowA = 1f; cap.radius = 0.8f; cap.defPourAngle = 90f; cap.maxRate = 10f; cap.maxSpeed = 1f; cap.tuneSpeed = 1f;
        T(g).tanks = new[] { tank };
        T(g).tankcapscripts = new[] { cap };
        return g;
    }

    static GameObject Hose()
    {
        GameObject g = Item("hose", 1f, 0.3f);
        g.Add<tubescript>();
        return g;
    }

    /// <summary>A lever turned by the mouse between 0 and 90 degrees, feeding an input.</summary>
    static GameObject Lever()
    {
        GameObject g = Item("lever", 5f, 0.5f);
        var u = g.Add<usablescript>("childGetValue anim building");
        u.rotateAble = true; u.Xto1Y = true; u.maxX = 90f; u.maxTurnState = 2;
        u.RT1 = u.RT2 = Obj("handle", g).transform;
        u.RotInputConnectX = new[] { Obj("input", g).Add<inputconnect>() };
        u.turnedEvent = new UnityEvent();
        T(g).usables = new[] { u };
        return g;
    }

    static GameObject Computer()
    {
        GameObject g = Item("computer", 5f, 0.5f);
        g.Add<computerscript>();
        return g;
    }

    static GameObject Display()
    {
        GameObject g = Item("display", 3f, 0.5f);
        var d = g.Add<displayscript>("computer input material");
        d.R = g.AddComponent<MeshRenderer>();
        return g;
    }

    /// <summary>A box (its floor) that spawns loot on the floor when its lid is opened: the use key turns the lid, which calls
    /// Opened as the scene wires it, and the mouse swings it up on its hinge at the back; the box's storage holds the loot
    /// (forcedOn, at any lock level) while the lid is shut and lets it go once the lid stands open.</summary>
    static GameObject LootBox()
    {
        GameObject g = Item("lootbox", 3f, 0.6f);
        g.GetComponent<BoxCollider>().size = new Vector3(0.6f, 0.1f, 0.6f);
        var box = g.Add<spawnInBoxScript>("spawnObj");
        box.spawn = new[] { new spawnInBoxScript.boxspawnclass { category = "loot", chance = 1f } };
        box.spawnPos = At("spawnpos", g, 0.3f);
        Transform hinge = At("hinge", g, 0.8f);
        hinge.localPosition += Vector3.forward * 0.3f;
        var lid = Obj("lid", hinge.gameObject).Add<usablescript>("childGetValue anim building");
        lid.transform.localPosition = Vector3.back * 0.3f;
        lid.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.05f, 0.6f);
        lid.turnable = true; lid.maxTurnState = 1;
        lid.rotateAble = true; lid.Yto1X = true; lid.maxY = 90f; lid.RT1 = lid.RT2 = hinge;
        (lid.turnedEvent = new UnityEvent()).AddPersistentListener(box.Opened);
        GameObject zone = Obj("storage", g);
        zone.transform.localPosition = new Vector3(0f, 0.4f, 0f);
        var col = zone.AddComponent<BoxCollider>();
        col.size = new Vector3(0.6f, 0.7f, 0.6f); col.isTrigger = true; col.enabled = false;
        var store = zone.Add<mountStuff>("visual Pick");
        store.col = col; store.sType = mountStuff.storageType.forcedOn; store.susable = new[] { lid };
        T(g).usables = new[] { lid };
        T(g).physlocks = new[] { store };
        return g;
    }

    /// <summary>Canned food in three portions of 10 food (the values are the whole can's).</summary>
    static GameObject CannedFood()
    {
        GameObject g = Item("cannedfood", 1f, 0.3f);
        var e = g.Add<ediblescript>("ember");
        e.foodValue = 30f; e.waterValue = 6f; e.eatSpeed = 1f; e.destroyOnEnd = true;
        e.parts = new[] { Obj("portion0", g), Obj("portion1", g), Obj("portion2", g) };
        return g;
    }

    static GameObject Glasses()
    {
        GameObject g = Item("glasses", 1f, 0.3f);
        var w = g.Add<wearable>("CenterObj");
        w.tipus = EWearable.Glasses;
        return g;
    }

    /// <summary>A magazine gun holding 30 rounds; its magazine drops as the magazine item.</summary>
    static GameObject Gun(GameObject mag)
    {
        GameObject g = Item("gun", 3f, 0.2f);
        var hold = g.GetComponent<pickupable>();
        hold.canHoldRightHand = true; hold.RHP = new Vector3(0f, 0f, 0.6f);
        var w = g.Add<weaponscript>("bbgun revolver");
        var a = w.ammo = g.Add<ammoscript>();
        a.w = w; a.tipus = mainscript.ammoType.geppityu; a.max = 30f; a.ammoRmin = a.ammoRmax = 10f; a.isMag = true;
        w.geppityu = g.Add<geppityuscript>();
        w.geppityu.magPos = At("magpos", g, -0.3f);
        w.geppityu.magPrefab = mag;
        w.hasMag = true; w.force = 20f; w.volume = 1f;
        w.weaponCrossHairColor = Color.white; w.weaponCrossHairColorEmpty = Color.red;
        return g;
    }

    static GameObject Magazine()
    {
        GameObject g = Item("magazine", 1f, 0.3f);
        var a = g.Add<ammoscript>("w");
        a.tipus = mainscript.ammoType.geppityu; a.max = 30f; a.isMag = true;
        return g;
    }

    static GameObject AmmoBox()
    {
        GameObject g = Item("ammobox", 1f, 0.3f);
        var a = g.Add<ammoscript>("w");
        a.tipus = mainscript.ammoType.geppityu; a.max = 100f; a.ammoRmin = a.ammoRmax = 60f;
        return g;
    }

    /// <summary>A six-round pistol taking the ammo box's rounds.</summary>
    static GameObject Pistol()
    {
        GameObject g = Item("pistol", 1f, 0.3f);
        var w = g.Add<weaponscript>("bbgun revolver geppityu");
        var a = w.ammo = g.Add<ammoscript>();
        a.w = w; a.tipus = mainscript.ammoType.geppityu; a.max = 6f;
        w.force = 10f; w.volume = 1f;
        return g;
    }

    /// <summary>A break-action air gun taking one pellet, pumped by opening and closing it.</summary>
    static GameObject AirGun()
    {
        GameObject g = Item("airgun", 2f, 0.4f);
        var w = g.Add<weaponscript>("revolver geppityu");
        var a = w.ammo = g.Add<ammoscript>();
        a.w = w; a.tipus = mainscript.ammoType.bbgun; a.max = 1f;
        w.letorhetocso = true; w.force = 2f; w.volume = 1f;
        w.bbgun = g.Add<bbgunscript>();
        w.bbgun.powerGain = 2; w.bbgun.maxPower = 4; w.bbgun.ammoGain = 1;
        return g;
    }

    static GameObject Pellets()
    {
        GameObject g = Item("pellets", 0.2f, 0.2f);
        var a = g.Add<ammoscript>("w");
        a.tipus = mainscript.ammoType.bbgun; a.max = 100f; a.ammoRmin = a.ammoRmax = 50f;
        return g;
    }

    /// <summary>A melee weapon: held, the fire key swings it (the player's swing) and strikes the crate hard enough to break it.</summary>
    static GameObject Crowbar()
    {
        GameObject g = Item("crowbar", 2f, 0.3f);
        g.Add<meleeweaponscript>("handling").force = 10f;
        return g;
    }

    /// <summary>A crate that a shot or a hard hit breaks into gibs.</summary>
    static GameObject BreakableCrate()
    {
        GameObject g = Item("breakablecrate", 10f);
        var b = g.Add<breakablescript>("AI newAI lamp");
        b.health = 8f; b.massModifier = 1f;
        b.Gib = Gib("gib");
        b.reducedGib = Gib("smallgib");
        return g;
    }

    /// <summary>Debris that lies for 2 seconds.</summary>
    static GameObject Gib(string name)
    {
        GameObject g = Prefab(name);
        g.AddComponent<BoxCollider>();
        g.AddComponent<Rigidbody>();
        g.Add<gibscript>().life = 2f;
        return g;
    }

    /// <summary>The creature spawners' prefabs: the rabbit and the enemy, and the tumbleweed, all in the item table.</summary>
    static void Spawners(temporaryTurnOffGeneration t, GameObject gen)
    {
        t.AISPAWN = Obj("AISpawn", gen).Add<aispawn>();
        GameObject r = t.AISPAWN.prefab = Prefab("rabbit");
        r.AddComponent<SphereCollider>().radius = 0.2f;
        r.AddComponent<Rigidbody>();
        var n = r.Add<nyulscript>();
        Saved(r);
        r.Add<visszarako>().rb = true;
        n.breakable = r.Add<breakablescript>("newAI lamp");
        n.breakable.shootDifferent = true; n.breakable.health = 30f;
        n.breakable.noGib = n.breakable.noDestroy = true; // a shot rabbit dies (its aiscript) and lies, saved as dead
        n.senses = r.Add<sensoryscript>();
        var s = r.Add<sensorScript>();
        s.isOn = s.eye = s.ear = s.nose = true; s.range = 20f; s.fov = 360f; s.rayCount = 1; s.eyeLayer = ~0; // all round, behind too
        n.senses.sensors = new[] { s };
        r.Add<aiscript>().velocityLerp = 20f; // quick enough to outrun the ground's friction
        Register(r);
        t.FEDOSPAWN = Obj("FedoSpawn", gen).Add<fedospawnscript>();
        Register(t.FEDOSPAWN.prefab = Fedo());
        Register(gen.GetComponentInChildren<thumbleweedMain>(true).prefab);
    }

    /// <summary>The enemy: a newAiScript creature with its head, senses, ragdoll and breakable.</summary>
    static GameObject Fedo()
    {
        GameObject g = Prefab("fedo");
        var ai = g.Add<newAiScript>("target");
        ai.rb = g.AddComponent<Rigidbody>();
        ai.col = g.AddComponent<CapsuleCollider>();
        ai.col.height = 1.8f; ai.col.radius = 0.3f; ai.col.center = new Vector3(0f, 0.9f, 0f);
        Saved(g);
        g.Add<visszarako>().rb = true;
        ai.head = At("head", g, 1.5f);
        ai.target = At("target", g, 0f);
        ai.sensH = ai.sensG = ai.sensCanGetUp = Obj("sens", g).Add<sens>("T");
        ai.sensU = ai.sensD = At("reach", g, 1f).gameObject.Add<sens>("T");
        var reach = ai.sensU.gameObject.AddComponent<SphereCollider>();
        reach.isTrigger = true; reach.radius = 0.5f; reach.center = new Vector3(0f, 0f, 0.4f);
        ai.anim = g.Add<newAiAnim>();
        ai.colDuck = ai.colStand = Obj("colTemplate", g).AddComponent<CapsuleCollider>();
        ai.colDuck.height = 1.8f; ai.colDuck.radius = 0.3f; ai.colDuck.center = ai.col.center;
        ai.colDuck.enabled = false;
        ai.ragdol = g.Add<ragdollactivatescript>();
        GameObject bone = Obj("bone", g);
        bone.transform.localPosition = new Vector3(0f, 1f, 0f);
        var rc = bone.AddComponent<BoxCollider>();
        rc.enabled = false;
        bone.AddComponent<Rigidbody>().isKinematic = true;
        ai.ragdol.ragdollColliders = new Collider[] { rc };
        ai.ragdol.animColliders = new Collider[] { ai.col };
        ai.breakable = g.Add<breakablescript>("AI lamp");
        ai.breakable.health = ai.breakable.shootHealth = 50f; ai.breakable.shootDifferent = true; // shots wear their own pool: three of the gun's
        ai.breakable.noGib = ai.breakable.noDestroy = ai.breakable.noTrigger = true; // bodies crossing its reach neither break nor turn it; the ground it lands on is sand, which its breakable passes by
        foreach (Transform c in g.GetComponentsInChildren<Transform>(true)) c.gameObject.layer = 23; // the characters' layer, which its sight looks past
        ai.lm = ~0;
        ai.fov = 90f; ai.range = 30f; ai.chaseTimeMin = ai.chaseTimeMax = 100f; ai.idleVoiceMaxTime = ai.chaseVoiceMaxTime = 100f;
        ai.minSpeed = ai.maxSpeed = 1f; ai.maxVelocity = 2f; ai.velocityChange = 30f; ai.rotSpeed = 5f; ai.targetDist = 1.6f; // it stops with its target within 0.8 m of the head, as its rest target 0.75 m below the head needs
        ai.duckDebounceSpeedUp = 5f; ai.duckDebounceSpeedDown = 1f; ai.damage = 20f; ai.headRotLimit = 60f;
        ai.avoidRayX = ai.avoidRayY = 1; ai.avoidRayVertical = 2f; ai.avoidRayRange = 3f; ai.rayAttackDistRange = 2f;
        // standing within 1 m for 5 to 10 s, it walks to a spot a ring of 8 rays from its head finds, 3.5 to 8.5 m out (or stays, if it picks its own)
        ai.startPatrolTimeMin = 5f; ai.startPatrolTimeMax = 10f;
        ai.startPatrolDist = 1f; ai.patrolIteration = 1; ai.patrolRayCount = 8; ai.patrolRayStartDist = 0.5f; ai.patrolRayRangeMin = 3f; ai.patrolRayRangeMax = 8f;
        return g;
    }

    /// <summary>The crate the developer panel spawns, a loose item in the item table.</summary>
    static void DevCrate(kaposztaleves dev)
    {
        GameObject crate = Item("devcrate", 20f);
        crate.Add<partconditionscript>();
        crate.Add<cheatedStuff>();
        Register(crate);
        dev.carList = new[] { new kaposztaleves.ccar { full = crate } };
    }
}
