using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

// Issue 8: items and parts. Each test builds the items it needs beside the world singletons the
// item scripts read, and runs them through the game's own calls.
public class ItemTests
{
    readonly mainscript M;

    public ItemTests()
    {
        Engine.Reset();
        GameObject w = new GameObject("world");
        w.SetActive(false);
        M = mainscript.M = w.AddComponent<mainscript>();
        M.sleepModifier = 1f;
        M.conditionmaterials = new List<mainscript.conditionmaterial>();
        M.Audio = Engine.Prefab("audio");
        M.Audio.AddComponent<AudioSource>();
        M.Audio.AddComponent<stimulscript>();
        sns.s = w.AddComponent<sns>();
        sns.s.lobby = w.AddComponent<snl>();
        settingsscript.s = M.SettingObj = w.AddComponent<settingsscript>();
        settingsscript.s.S = new settingsscript.setting();
        savedatascript.d = w.AddComponent<savedatascript>();
        savedatascript.d.data = new savedata();
        newRandomStuffSpawnScript.categories = new List<newRandomStuffSpawnScript.category>();
    }

    static void Frames(int n)
    {
        for (int i = 0; i < n; i++)
            Engine.Frame();
    }

    // A loose item: Rigidbody (no gravity), mass, one collider, pickupable and tosaveitemscript.
    static pickupable Item(GameObject g, Vector3 pos, float mass)
    {
        g.transform.position = pos;
        g.AddComponent<Rigidbody>().useGravity = false;
        g.AddComponent<massScript>().mass = mass;
        g.AddComponent<BoxCollider>();
        pickupable p = g.AddComponent<pickupable>();
        p.cols = new[] { g.AddComponent<layerScript>() };
        p.cols2 = new layerScript[0];
        p.slots = new List<partslotscript>();
        tosaveitemscript t = g.AddComponent<tosaveitemscript>();
        t.partslotscripts = new partslotscript[0];
        t.usables = new usablescript[0];
        t.tanks = new tankscript[0];
        t.tankcapscripts = new tankcapscript[0];
        t.physlocks = new mountStuff[0];
        t.attachTargets = new attachTargetscript[0];
        t.mirrorsStart = new List<mirrorscript>();
        return p;
    }

    static partscript Part(string tipus, Vector3 pos)
    {
        pickupable p = Item(new GameObject(tipus), pos, 10f);
        partscript part = p.gameObject.AddComponent<partscript>();
        part.maintipus = new string[0];
        part.tipus = new[] { tipus };
        p.part = part;
        return part;
    }

    static partslotscript Slot(pickupable car, string tipus)
    {
        GameObject g = new GameObject("slot");
        g.transform.SetParent(car.transform, false);
        g.transform.localPosition = new Vector3(1f, 0f, 0f);
        g.AddComponent<BoxCollider>();
        partslotscript s = g.AddComponent<partslotscript>();
        s.tosaveitem = car.GetComponent<tosaveitemscript>();
        s.maintipus = new string[0];
        s.tipus = new[] { tipus };
        s.randomParts = new partslotscript.randomPart[0];
        return s;
    }

    static partconditionscript Panel(Vector3 pos, int state)
    {
        GameObject g = new GameObject("panel");
        g.transform.position = pos;
        g.AddComponent<BoxCollider>();
        partconditionscript c = g.AddComponent<partconditionscript>();
        c.state = state;
        c.tipus = new[] { "metal" };
        c.setRandom = true;
        return c;
    }

    [Fact]
    public void PartMountsIntoFittingSlotAndUnmounts()
    {
        M.scanLayer = ~0;
        M.defScanRadius = 2f;
        pickupable car = Item(new GameObject("car"), Vector3.zero, 100f);
        partslotscript slot = Slot(car, "wheel");
        partscript wheel = Part("wheel", new Vector3(1.5f, 0f, 0f));
        partscript door = Part("door", new Vector3(1.5f, 0.5f, 0f));
        Frames(3);

        Assert.Same(slot, wheel.Scan());
        Assert.Null(door.Scan());
        slot.Craft(wheel);
        Frames(1);
        Assert.Same(wheel, slot.part);
        Assert.Same(slot.transform, wheel.transform.parent);
        Assert.Null(wheel.GetComponent<Rigidbody>());
        Assert.Equal(110f, car.mass.Mass());
        Assert.False(slot.CanCraft(Part("wheel", Vector3.up)));

        // A mounted cover keeps the part in; without it the part comes off with its Rigidbody.
        partslotscript cover = Slot(car, "cover");
        cover.part = door;
        wheel.cover_CantCraftIfCovered = cover;
        Assert.False(slot.UnCraft());
        Assert.Same(wheel, slot.part);
        cover.part = null;
        Assert.True(slot.UnCraft());
        Assert.Null(slot.part);
        Assert.Null(wheel.transform.parent);
        Assert.NotNull(wheel.GetComponent<Rigidbody>());
        Assert.Equal(100f, car.mass.Mass());
    }

    [Fact]
    public void SlotNeedsASharedMainTypeAndAFreeCoverScanSkipsSlotsItCannotUseAndFallingPartsDrop()
    {
        M.scanLayer = ~0;
        M.defScanRadius = 2f;
        pickupable car = Item(new GameObject("car"), Vector3.zero, 100f);
        partslotscript slot = Slot(car, "wheel");
        slot.maintipus = new[] { "truck" };
        partscript wheel = Part("wheel", new Vector3(1.5f, 0f, 0f));
        Slot(wheel.GetComponent<pickupable>(), "wheel");
        Frames(3);

        Assert.Same(slot, wheel.Scan());
        wheel.maintipus = new[] { "bike" };
        Assert.False(slot.CanCraft(wheel));
        wheel.maintipus = new[] { "bike", "truck" };
        wheel.tipus = new[] { "tyre", "wheel" };
        Assert.True(slot.CanCraft(wheel));
        partslotscript cover = Slot(car, "cover");
        partscript lid = cover.part = Part("cover", Vector3.down);
        wheel.cover_CantCraftIfCovered = cover;
        Assert.False(slot.CanCraft(wheel));
        cover.part = null;

        // A slot that takes nothing, the part's own slot and a slot on a held item are passed over.
        slot.cantCraft = true;
        Assert.Null(wheel.Scan());
        slot.cantCraft = false;
        slot.pick = car;
        car.pickedUp = true;
        Assert.Null(wheel.Scan());

        // A part falling off ignores its cover, drops at the drop point and gets its colliders back.
        slot.disableCollidersOnCraft = true;
        slot.DT = new GameObject("drop").transform;
        slot.DT.position = new Vector3(0f, 0f, 3f);
        slot.Craft(wheel);
        Collider col = wheel.GetComponent<Collider>();
        Assert.False(col.enabled);
        cover.part = lid;
        Assert.True(slot.UnCraft(true));
        Assert.True(wheel.p.dontMountTillPickup && col.enabled);
        Assert.Equal(new Vector3(0f, 0f, 3f), wheel.transform.position);
    }

    [Fact]
    public void ConditionKeepsSavedStateRollsFreshOnesAndRepairsAStepPerUnitOfWork()
    {
        Material Mat(string n) => new Material((Shader)null) { name = n };
        M.conditionmaterials.Add(new mainscript.conditionmaterial
        {
            tipus = "metal", colors = new List<Color> { Color.red },
            New = Mat("new"), Used = Mat("used"), Middle = Mat("middle"), Old = Mat("old"), Rusty = Mat("rusty")
        });
        partconditionscript saved = Panel(Vector3.zero, 2), fresh = Panel(Vector3.right, 0);
        saved.R = new Renderer[] { saved.gameObject.AddComponent<MeshRenderer>() };
        saved.loaded = saved.randomStart = true;
        saved.color = Color.green;
        fresh.randomStart = true;
        fresh.setRandom = false;
        fresh.randomMin = fresh.randomMax = 3;
        Frames(1);

        Assert.Equal(2, saved.state);
        Assert.Equal("middle (Instance)", saved.R[0].sharedMaterial.name);
        Assert.Equal(Color.green, saved.R[0].sharedMaterial.color);
        Assert.Equal(new[] { 3, 3, 3 }, new[] { fresh.state, fresh.state2, fresh.state3 });
        Assert.Equal(Color.red, fresh.color);

        // The spawn menu's overrides bound state2 and state3; state is the one asked for.
        fresh.enableOverrideMin = fresh.enableOverrideMax = true;
        fresh.overRideMin = fresh.overRideMax = 1;
        fresh.StartRandom3(4);
        Assert.Equal(new[] { 4, 1, 1 }, new[] { fresh.state, fresh.state2, fresh.state3 });

        // Work gathers to whole steps; a clean part still takes a step, which wears the tool.
        Assert.False(fresh.Repair(1, 0.6f));
        Assert.Equal(1, fresh.state2);
        Assert.True(fresh.Repair(1, 0.6f));
        Assert.Equal(new[] { 4, 0, 1 }, new[] { fresh.state, fresh.state2, fresh.state3 });
        Assert.True(fresh.Repair(1, 1f));
        Assert.Equal(0, fresh.state2);
    }

    [Fact]
    public void StorageLocksItemOnSecondScanAndFreesItOnPickup()
    {
        M.mountLayerMask = ~0;
        settingsscript.s.S.IPhysicsLock = 1;
        pickupable box = Item(new GameObject("box"), Vector3.zero, 5f);
        GameObject zone = new GameObject("zone");
        zone.transform.SetParent(box.transform, false);
        BoxCollider col = zone.AddComponent<BoxCollider>();
        col.size = new Vector3(2f, 2f, 2f);
        mountStuff store = zone.AddComponent<mountStuff>();
        store.col = col;
        store.sType = mountStuff.storageType.basket;
        store.parentTosave = box.GetComponent<tosaveitemscript>();
        store.onlyManual = false;
        Frames(6);

        pickupable apple = Item(new GameObject("apple"), new Vector3(0.2f, 0f, 0f), 1f);
        Frames(2);
        store.Upd();
        Assert.False(apple.isPhyslocked);
        store.Upd();
        Assert.True(apple.isPhyslocked);
        Assert.Same(zone.transform, apple.transform.parent);
        Frames(1);
        Assert.Null(apple.GetComponent<Rigidbody>());

        apple.Pickup();
        Assert.False(apple.isPhyslocked);
        Assert.Null(apple.transform.parent);
        Assert.NotNull(apple.RB);
    }

    [Fact]
    public void SprayPaintsPartTowardItsColourAndUsesPaint()
    {
        M.conditionmaterials.Add(new mainscript.conditionmaterial { tipus = "metal", colors = new List<Color> { Color.red } });
        partconditionscript panel = Panel(new Vector3(0f, 0f, 3f), 0);
        panel.color = Color.white;

        GameObject g = new GameObject("spray");
        sprayscript spray = g.AddComponent<sprayscript>();
        spray.R = g.AddComponent<MeshRenderer>();
        spray.R.sharedMaterial = new Material((Shader)null);
        spray.particle = g.AddComponent<ParticleSystem>();
        spray.Saudio = g.AddComponent<AudioSource>();
        spray.hole = g.transform;
        GameObject hand = new GameObject("hand");
        hand.SetActive(false);
        spray.P = hand.AddComponent<pickupable>();
        spray.ammo = g.AddComponent<ammoscript>();
        spray.ammo.floatOrInt = true;
        spray.ammo.SetFloatAmmo(1f);
        spray.color = g.AddComponent<colorscript>();
        spray.color.color = Color.blue;
        spray.color.set = true;
        spray.colorTypes = new string[0];
        spray.colors = new Color[0];
        spray.distance = 10f;
        spray.lm = ~0;
        spray.colorLerp = 10f;
        spray.paintLoss = 1f;
        spray.valveSpeed = 50f;
        Frames(2);

        Assert.True(spray.Equipped_CanPaint(g.transform));
        spray.Fire(g.transform);
        Assert.True(panel.color.b > 0.99f && panel.color.r < 1f);
        Assert.True(spray.ammo.GetAmmo() < 1f);

        spray.ammo.SetFloatAmmo(0f);
        Color before = panel.color;
        spray.Fire(g.transform);
        Assert.Equal(before, panel.color);
    }

    [Fact]
    public void WireBrushRepairsWearAndWearsOut()
    {
        M.repairValueIncrease = 1f;
        partconditionscript panel = Panel(new Vector3(0f, 0f, 2f), 4);
        GameObject g = new GameObject("brush");
        drotkefescript brush = g.AddComponent<drotkefescript>();
        brush.slide = g.AddComponent<objSlideOnColliderScript>();
        brush.slide.LM = ~0;
        brush.slide.distance = 5f;
        brush.ownCondition = g.AddComponent<partconditionscript>();
        brush.canRuin = true;
        brush.minForce = -1f;
        brush.repairModifier = 60f;
        Frames(1);

        for (int i = 0; i < 4; i++)
            brush.Use(g.transform, g.transform, g.transform);
        Assert.Equal(0, panel.state);
        Assert.Equal(4, brush.ownCondition.state);

        panel.state = 4;
        brush.Use(g.transform, g.transform, g.transform);
        Assert.Equal(3, panel.state);
        Assert.Equal(5, brush.ownCondition.state);
        Assert.True(brush.slide.disabled);
        brush.Use(g.transform, g.transform, g.transform);
        Assert.Equal(3, panel.state);

        // A rag on the lamp's wash trigger rubs it.
        washtriggerscript lamp = new GameObject("lamp").AddComponent<washtriggerscript>();
        lamp.gameObject.AddComponent<BoxCollider>().center = new Vector3(0f, 0f, 1f);
        drotkefescript rag = new GameObject("rag").AddComponent<drotkefescript>();
        rag.slide = rag.gameObject.AddComponent<objSlideOnColliderScript>();
        rag.slide.LM = ~0;
        rag.slide.distance = 5f;
        rag.minForce = -1f;
        rag.repairModifier = 1f;
        rag.Use(rag.transform, rag.transform, rag.transform);
        Assert.True(lamp.repairValue > 0f);
        Assert.True(rag.slide.doingWork);
    }

    [Fact]
    public void AttachableAttachesGluesAndDetaches()
    {
        pickupable shelf = Item(new GameObject("shelf"), Vector3.zero, 20f);
        GameObject hook = new GameObject("hook");
        hook.transform.SetParent(shelf.transform, false);
        hook.transform.localPosition = new Vector3(0f, 2f, 0f);
        hook.AddComponent<BoxCollider>();
        attachTargetscript target = hook.AddComponent<attachTargetscript>();
        shelf.GetComponent<tosaveitemscript>().attachTargets = new[] { target };

        pickupable lamp = Item(new GameObject("lamp"), new Vector3(3f, 0f, 0f), 2f);
        attachablescript a = lamp.attach = lamp.gameObject.AddComponent<attachablescript>();
        a.C.Add(lamp.GetComponent<Collider>());
        Frames(2);

        Assert.True(target.CanAttach(a));
        a.Attach(target);
        Frames(1);
        Assert.True(a.attached);
        Assert.Same(hook.transform, lamp.transform.parent);
        Assert.Equal(hook.transform.position, lamp.transform.position);
        Assert.Contains(a, target.attachs);
        Assert.Null(lamp.GetComponent<Rigidbody>());
        Assert.False(target.CanAttach(a));

        a.Detach();
        Assert.False(a.attached);
        Assert.Null(lamp.transform.parent);
        Assert.Empty(target.attachs);
        Assert.NotNull(lamp.GetComponent<Rigidbody>());
        Frames(1);

        // Glued on the shelf's collider, then put back from the saved data as a load does.
        Transform point = new GameObject("attachPoint").transform;
        point.parent = shelf.transform;
        point.position = new Vector3(0.5f, 0.5f, 0f);
        a.Attach(point, new RaycastHit());
        Assert.True(a.hasColliderOrTarget && !a.colliderOrTarget);
        Assert.Same(shelf.GetComponent<tosaveitemscript>(), a.targetTosave);
        Vector3 saved = a.pointLocalPos;
        a.Detach();
        a.Load(saved);
        Assert.True(a.attached);
        Assert.Same(shelf.transform, lamp.transform.parent.parent);
        Assert.Equal(new Vector3(0.5f, 0.5f, 0f), lamp.transform.parent.position);
    }

    // An open cap on an inactive tank holding 5 of 10 units of water, a unit above the ground.
    static tankcapscript Cap(string n)
    {
        GameObject tg = new GameObject(n);
        tg.SetActive(false);
        tg.transform.position = Vector3.up;
        tankscript tank = tg.AddComponent<tankscript>();
        tank.F.maxC = 10f;
        tank.F.ChangeOne(5f, mainscript.fluidenum.water);
        tankcapscript cap = tg.AddComponent<tankcapscript>();
        cap.Tank = tank;
        cap.valve = 1f;
        return cap;
    }

    [Fact]
    public void HoseOnOpenCapDrainsTank()
    {
        M.pourSpeed = 1f;
        tankcapscript cap = Cap("canister");
        tankscript tank = cap.Tank;
        cap.flowA = 1f;
        tubescript hose = new GameObject("hose").AddComponent<tubescript>();
        Frames(1);

        Assert.False(hose.CanDrain());
        hose.TryAttach(cap);
        Assert.True(cap.tube);
        Assert.True(hose.CanDrain());
        for (int i = 0; i < 10; i++)
            hose.JustDrain(1f);
        Assert.Equal(4.8f, tank.F.GetAmount(), 3);

        hose.CoilingUp();
        Assert.False(cap.tube);
        Assert.False(hose.CanDrain());
    }

    [Fact]
    public void HoseTakesOnlyAFreeCapAndDrainsOnlyHangingBelowAnOpenOne()
    {
        tankcapscript a = Cap("a"), b = Cap("b");
        tubescript hose = new GameObject("hose").AddComponent<tubescript>(), other = new GameObject("hose2").AddComponent<tubescript>();
        b.canttube = true;
        hose.TryAttach(b);
        Assert.False(b.tube || hose.CanDrain());
        hose.TryAttach(a);
        other.TryAttach(a);
        Assert.False(other.CanDrain());

        // Moving the hose to another cap frees the first.
        b.canttube = false;
        hose.TryAttach(b);
        Assert.False(a.tube);
        Assert.True(b.tube && hose.CanDrain());
        hose.transform.position = Vector3.up * 2f;
        Assert.False(hose.CanDrain());
        hose.transform.position = Vector3.zero;
        b.valve = 0f;
        Assert.False(hose.CanDrain());
        b.valve = 1f;
        b.Tank.F.fluids.Clear();
        Assert.False(hose.CanDrain());
    }

    [Fact]
    public void UsableMovesWithinLimitsPlaysEndSoundAndFeedsInput()
    {
        M.rotSens = 1f;
        GameObject g = new GameObject("lever");
        usablescript lever = g.AddComponent<usablescript>();
        lever.rotateAble = true;
        lever.RT1 = lever.RT2 = new GameObject("handle").transform;
        lever.RT1.SetParent(g.transform, false);
        lever.Xto1Y = true;
        lever.maxX = 90f;
        lever.endPosEnd = AudioClip.Create("end", 4410, 1, 44100, false);
        inputconnect input = new GameObject("valve").AddComponent<inputconnect>();
        lever.RotInputConnectX = new[] { input };
        lever.turnButtons = new List<usablescript.turnButton>();
        lever.turnedEvent = new UnityEvent();
        lever.maxTurnState = 2;
        Frames(1);

        lever.Rot(-45f, 0f);
        Assert.Equal(45f, lever.xRot);
        Assert.Equal(0f, input.value, 3);
        lever.Rot(-100f, 0f);
        Assert.Equal(90f, lever.xRot);
        Assert.Equal(90f, lever.RT1.localEulerAngles.y, 2);
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), s => s.clip == lever.endPosEnd && s.isPlaying);

        lever.Turn();
        lever.Turn();
        Assert.Equal(2, lever.currentTurnState);
        lever.Turn();
        Assert.Equal(0, lever.currentTurnState);
    }

    [Fact]
    public void LootSpawnsByChanceFromCategoryAndBox()
    {
        GameObject prefab = Engine.Prefab("can");
        Item(prefab, Vector3.zero, 1f);
        partconditionscript pc = prefab.AddComponent<partconditionscript>();
        pc.tipus = new string[0];
        prefab.GetComponent<tosaveitemscript>().partconditions = new[] { pc };
        itemdatabase.d = new GameObject("db").AddComponent<itemdatabase>();
        itemdatabase.d.items = new[] { prefab };
        newRandomStuffSpawnScript.categories.Add(new newRandomStuffSpawnScript.category
        {
            name = "food",
            items = { new newRandomStuffSpawnScript.item { id = 0, chance = 1f, ir1 = 3, ir2 = 3 } }
        });

        newRandomStuffSpawnScript spot = new GameObject("spot").AddComponent<newRandomStuffSpawnScript>();
        spot.itemCategory = "food";
        spot.chanceToSpawn = 0f;
        spot.Spawn();
        Assert.Empty(savedatascript.d.toSaveStuff);
        spot.chanceToSpawn = 1f;
        spot.Spawn();
        Frames(1);
        tosaveitemscript spawned = Assert.Single(savedatascript.d.toSaveStuff).Value;
        Assert.Equal(3, spawned.partconditions[0].state);

        Assert.Equal(0, newRandomStuffSpawnScript.SelectItem("can", true));
        spawnInBoxScript box = new GameObject("box").AddComponent<spawnInBoxScript>();
        box.spawn = new[] { new spawnInBoxScript.boxspawnclass { category = "food", chance = 1f } };
        box.FStart();
        Assert.Single(savedatascript.d.toSaveStuff);
        box.Opened();
        Assert.Equal(2, savedatascript.d.toSaveStuff.Count);
    }

    [Fact]
    public void LootSkipsZeroChanceItemsAndUnknownCategoriesAndFillsTanksAsTheEntryAsks()
    {
        GameObject can = Engine.Prefab("can"), canister = Engine.Prefab("canister");
        Item(can, Vector3.zero, 1f);
        Item(canister, Vector3.zero, 2f);
        tankscript tank = canister.AddComponent<tankscript>();
        tank.F.maxC = 20f;
        tank.emptyChance = 1f;
        canister.GetComponent<tosaveitemscript>().tanks = new[] { tank };
        itemdatabase.d = new GameObject("db").AddComponent<itemdatabase>();
        itemdatabase.d.items = new[] { can, canister };
        newRandomStuffSpawnScript.categories.Add(new newRandomStuffSpawnScript.category
        {
            name = "fuel",
            items =
            {
                new newRandomStuffSpawnScript.item { id = 0, chance = 0f },
                new newRandomStuffSpawnScript.item { id = 1, chance = 1f, overrideFluidAmount = true, minFluid = 0.5f, maxFluid = 0.5f,
                    overrideFluidType = true, fluids = { mainscript.fluidenum.diesel }, noMixedFluids = true }
            }
        });

        Assert.Equal(-1, newRandomStuffSpawnScript.SelectItem("none", false));
        Assert.Equal(-1, newRandomStuffSpawnScript.SelectItem("none", true));
        newRandomStuffSpawnScript spot = new GameObject("spot").AddComponent<newRandomStuffSpawnScript>();
        spot.chanceToSpawn = 1f;
        spot.itemCategory = "none";
        spot.Spawn();
        Assert.Empty(savedatascript.d.toSaveStuff);
        spot.itemCategory = "fuel";
        for (int i = 0; i < 5; i++)
            spot.Spawn();
        Frames(1);
        Assert.Equal(5, savedatascript.d.toSaveStuff.Count);
        foreach (tosaveitemscript t in savedatascript.d.toSaveStuff.Values)
        {
            mainscript.fluid f = Assert.Single(t.tanks[0].F.fluids);
            Assert.Equal(mainscript.fluidenum.diesel, f.type);
            Assert.Equal(10f, f.amount, 4);
        }
    }

    [Fact]
    public void ComputerTurnedOnLightsConnectedDisplay()
    {
        GameObject dg = new GameObject("display");
        displayscript display = dg.AddComponent<displayscript>();
        display.R = dg.AddComponent<MeshRenderer>();
        display.defMaterial = new Material((Shader)null);
        display.OffMaterial = new Material((Shader)null);
        computerscript pc = new GameObject("pc").AddComponent<computerscript>();
        Frames(1);

        pc.Connect(display);
        Assert.True(pc.connected);
        Assert.Same(pc, display.computer);
        Assert.False(display.ON);
        pc.Turn();
        Assert.True(display.ON);
        Assert.Same(display.material, display.R.sharedMaterial);
        Assert.NotNull(display.input);
        pc.Turn();
        Assert.False(display.ON);
        Assert.Same(display.OffMaterial, display.R.sharedMaterial);
    }
}
