/*
 * Drives the loaded game scene frame by frame with simulated bound input and checks item behaviour
 * through component state. Play is a static helper set. Game resets the engine, loads
 * SceneNewRandom and waits for the player to become dynamic. Key and Press turn an input action
 * into its first bound key or axis. Look aims the body and head, and Spawn, Hold, Take, Loot and
 * Open are built from these. ItemTests starts a fresh game from its field initializer, because
 * xUnit builds a new instance for each fact. Every helper reaches the player through
 * mainscript.M.player and advances the same engine clock, so frame counts decide whether physics
 * and item scripts have settled before an assertion reads them.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Play;

// The game scene played as a player plays it: the bound keys, the look, the items of the item table.
public static class Play
{
    /// <summary>
    /// Read anew on each use, so after Game loads the scene it returns the player of that scene,
    /// not one kept from before.
    /// </summary>
    static fpscontroller p => mainscript.M.player;

    /// <summary>A new game, with the player standing on the ground.</summary>
    public static fpscontroller Game()
    {
        Engine.Reset();
        Scenes.Register();
        SceneManager.LoadScene("SceneNewRandom");
        // Two frames run before p.RB is first read, so the loaded scene has had frames to set up
        // its player.
        Frames(2);
        // Waits at most 300 frames while the player's rigidbody is kinematic and stops as soon as
        // it is not. If it stays kinematic, Game still goes on without failing. For example, a
        // body that turns dynamic on the 12th frame gives 2 + 12 + 25 = 39 frames in all.
        for (int i = 0; i < 300 && p.RB.isKinematic; i++) Engine.Frame();
        Frames(25);
        return p;
    }

    /// <summary>
    /// One Engine.Frame per step; zero or a negative n runs no frame.
    /// </summary>
    public static void Frames(int n)
    {
        for (int i = 0; i < n; i++) Engine.Frame();
    }

    public static void Key(inputscript.IN k, bool held)
    {
        // Only the first binding of the action is used, so tests exercise keys[0] and never any
        // other binding.
        settingsscript.key key = settingsscript.s.S.inputs[(int)k].keys[0];
        // A binding with no axis name is driven as a key code. Otherwise its axis is set to 1
        // while held and 0 when released.
        if (string.IsNullOrEmpty(key.inputAxis)) Input.SetKey(key.keyCode, held);
        else Input.SetAxis(key.inputAxis, held ? 1f : 0f);
    }

    /// <summary>
    /// Holds the key for the given number of frames, then releases it and runs one more frame so
    /// the release is seen. The default press therefore spans two frames.
    /// </summary>
    public static void Press(inputscript.IN k, int frames = 1)
    {
        Key(k, true);
        Frames(frames);
        Key(k, false);
        Frames(1);
    }

    /// <summary>An item of the table, by its name, spawned and started.</summary>
    public static GameObject Spawn(string name, Vector3 at)
    {
        // SelectItem(name, true) gives an index into itemdatabase.d.items. The copy gets no
        // rotation, and FStart is called at once, so the item is started before any frame runs.
        GameObject g = Object.Instantiate(itemdatabase.d.items[newRandomStuffSpawnScript.SelectItem(name, true)], at, Quaternion.identity);
        g.GetComponent<tosaveitemscript>().FStart();
        return g;
    }

    /// <summary>A loot box ahead holding the named item (boxes holding others are removed), opened by its lid: the use key
    /// held on it, the mouse swinging it up; the item, once the box lets it go.</summary>
    public static GameObject Loot(string name)
    {
        // Boxes are spawned again until one's spawnObj name equals the asked name. Each rejected
        // box has removeFromMemory set before it is destroyed.
        spawnInBoxScript box = Spawn("lootbox", Ahead(2f)).GetComponent<spawnInBoxScript>();
        for (; box.spawnObj.name != name; box = Spawn("lootbox", Ahead(2f)).GetComponent<spawnInBoxScript>())
        {
            box.GetComponent<tosaveitemscript>().removeFromMemory = true;
            Object.Destroy(box.gameObject);
        }
        // Forty frames let the kept box settle before its lid is aimed at.
        Frames(40);
        Open(box.GetComponentInChildren<usablescript>());
        // Finds the item by the "(Clone)" suffix Instantiate adds. GameObject.Find returns the
        // first active match, or null if there is none.
        return GameObject.Find(name + "(Clone)");
    }

    /// <summary>A lid looked at, turned with the use key and swung up with the mouse while the key is held.</summary>
    public static void Open(usablescript lid)
    {
        Look(lid.transform.position);
        // Reads the axis name bound to looking up and down; holding that axis at 1 is what swings
        // the lid.
        string up = settingsscript.s.S.inputs[(int)inputscript.IN.lookY].keys[0].inputAxis;
        Key(inputscript.IN.use, true);
        // The use key is held one frame before the axis moves, so the lid is grabbed before the
        // mouse pushes it.
        Frames(1);
        Input.SetAxis(up, 1f);
        Frames(30);
        // The axis is zeroed before the use key is released, then 80 frames give the box time to
        // let its item go.
        Input.SetAxis(up, 0f);
        Key(inputscript.IN.use, false);
        Frames(80);
    }

    /// <summary>
    /// A point d metres along the camera's forward direction from the camera; 1.5 m by default.
    /// </summary>
    public static Vector3 Ahead(float d = 1.5f) => p.Cam.transform.position + p.Cam.transform.forward * d;

    /// <summary>Turns the body and tilts the head toward a point, as the mouse does.</summary>
    public static void Look(Vector3 at)
    {
        // The body's yaw takes only the horizontal part of the direction. The head's pitch comes
        // from the height against the horizontal distance.
        Vector3 d = at - p.Cam.transform.position;
        p.transform.rotation = Quaternion.LookRotation(new Vector3(d.x, 0f, d.z));
        // Negated atan2 in degrees, so looking up gives a negative FyRot. For example, a point 1 m
        // higher and 1 m away gives atan2(1, 1) = 45°, so FyRot is -45.
        p.FyRot = -(float)System.Math.Atan2(d.y, new Vector2(d.x, d.z).magnitude) * Mathf.Rad2Deg;
        Frames(1);
    }

    /// <summary>An item of the table dropped in front of the player and picked up with the key.</summary>
    public static T Hold<T>(string name) where T : Component => Take<T>(Spawn(name, Ahead()));

    /// <summary>An item looked at and picked up with the key, once it has come to rest.</summary>
    public static T Take<T>(GameObject g) where T : Component
    {
        // Forty frames let a spawned item fall and come to rest before it is aimed at.
        Frames(40);
        Look(g.transform.position);
        Key(inputscript.IN.pickup, true);
        // The pickup key is held for three frames, then two frames after release let the grab
        // finish.
        Frames(3);
        Key(inputscript.IN.pickup, false);
        Frames(2);
        // Fails the test unless the player holds exactly this item's pickupable. The returned
        // component may be null if the item lacks T.
        Assert.Same(g.GetComponent<pickupable>(), p.pickedUp);
        return g.GetComponent<T>();
    }
}

// The item table's items in a new game, used through the bound keys and the game's own calls.
public class ItemTests
{
    /// <summary>
    /// Each fact gets its own game, because the initializer runs for every new test instance.
    /// </summary>
    readonly fpscontroller p = Game();

    [Fact]
    public void PartGoesIntoTheCratesSlotWithTheMountKeyAndOutAgainAndStorageLocksAnItemTillPickedUp()
    {
        // Physics locking is switched on before anything is spawned, so the crate's storage locks
        // items that land in it.
        settingsscript.s.S.IPhysicsLock = 1;
        GameObject crate = Spawn("slotcrate", Ahead(2f));
        // The can is dropped 1 m above the crate and falls into its storage during the 100 frames.
        GameObject can = Spawn("cannedfood", crate.transform.position + Vector3.up);
        Frames(100);
        partslotscript slot = crate.GetComponentInChildren<partslotscript>();
        partscript part = Hold<partscript>("part");
        Look(slot.transform.position);
        // The first mount press moves the held part into the slot the player looks at. The second
        // press at 166 brings it back into the hand.
        Press(inputscript.IN.mount);
        Assert.Same(part, slot.part);
        Assert.Same(slot.transform, part.transform.parent);
        Assert.Null(p.pickedUp);
        Press(inputscript.IN.mount);
        Assert.Null(slot.part);
        Assert.Same(part.p, p.pickedUp);

        pickupable food = can.GetComponent<pickupable>();
        Assert.True(food.isPhyslocked);
        Assert.Same(crate.transform, food.transform.root);
        // The held part is dropped first, so the pickup key acts on the can rather than on the
        // part in hand.
        p.Drop();
        Look(food.transform.position);
        Press(inputscript.IN.pickup);
        // Picking up a locked item clears its lock and unparents it from the crate.
        Assert.False(food.isPhyslocked);
        Assert.Null(food.transform.parent);
    }

    [Fact]
    public void SprayingAPartTurnsItToThePaintsColourAndUsesPaintAndTheBrushLowersItsWear()
    {
        partconditionscript part = Spawn("part", Ahead(2f)).GetComponent<partconditionscript>();
        Frames(50);
        sprayscript spray = Hold<sprayscript>("spraycan");
        // Spawning and picking up the spray can must log no engine error.
        Assert.Empty(Engine.Errors);
        // Recenter moves the can into the right hand, where the left button sprays along the look.
        Press(inputscript.IN.recenter);
        Look(part.transform.position);
        Key(inputscript.IN.lmb, true);
        Frames(30);
        Key(inputscript.IN.lmb, false);
        // Off compares RGB only; a distance under 0.1 counts as the part having taken the paint's
        // colour.
        Assert.True(Off(part.color, spray.color.color) < 0.1f);
        Assert.InRange(spray.ammo.GetAmmo(), 0.01f, 0.99f);
        // With the ammo emptied, ten more frames of spraying must leave the colour as it was.
        spray.ammo.SetFloatAmmo(0f);
        Color painted = part.color;
        Press(inputscript.IN.lmb, 10);
        Assert.Equal(painted, part.color);

        part.state = 4;
        drotkefescript brush = Spawn("wirebrush", p.transform.position + Vector3.right * 3f).GetComponent<drotkefescript>();
        // The brush is used through direct Use calls with the player's head and camera transforms,
        // one frame apart.
        for (int i = 0; i < 10; i++) { brush.Use(p.ghostHead, p.Th, p.Cam.transform); Frames(1); }
        // Ten uses from state 4 must lower the part's wear into 0 to 3, while the brush's own
        // condition rises above 0.
        Assert.InRange(part.state, 0, 3);
        Assert.True(brush.ownCondition.state > 0);
    }

    [Fact]
    public void SignHangsOnTheHookAndComesOffAndTheHoseOnTheCanistersOpenCapDrainsIt()
    {
        attachTargetscript hook = Spawn("hook", Ahead(2f)).GetComponentInChildren<attachTargetscript>();
        tankcapscript cap = Spawn("canister", Ahead(1.5f) + p.transform.right).GetComponentInChildren<tankcapscript>();
        Frames(50);
        attachablescript sign = Hold<attachablescript>("sign");
        Look(hook.transform.position);
        // The mount key hangs the held sign on the target looked at, and pressing it again takes
        // it back into the hand.
        Press(inputscript.IN.mount);
        Assert.True(sign.attached);
        Assert.Contains(sign, hook.attachs);
        Press(inputscript.IN.mount);
        Assert.False(sign.attached);
        Assert.Same(sign.GetComponent<pickupable>(), p.pickedUp);
        // Drops the sign so the use key on the cap below is not taken by the held item.
        Press(inputscript.IN.pickup);

        Look(cap.transform.position);
        // Use on the cap opens its valve, which draining needs.
        Press(inputscript.IN.use);
        Assert.True(cap.valve > 0f);
        tubescript hose = Hold<tubescript>("hose");
        Look(cap.transform.position);
        Press(inputscript.IN.mount);
        Assert.True(cap.tube);
        Frames(20);
        // The fluid amount is read after 20 frames of attachment, as the baseline the draining
        // must lower.
        float full = cap.Tank.F.GetAmount();
        for (int i = 0; i < 10; i++) { hose.JustDrain(1f); Frames(1); } // as the held hose does with the left button
        Assert.True(hose.CanDrain());
        Assert.True(cap.Tank.F.GetAmount() < full);
    }

    [Fact]
    public void LeverMovesWithTheMouseWithinItsLimitsAndTheComputerConnectedToTheDisplayAndTurnedOnLightsIt()
    {
        usablescript lever = Spawn("lever", Ahead(1.5f)).GetComponent<usablescript>();
        displayscript display = Spawn("display", Ahead(1.5f) + p.transform.right).GetComponent<displayscript>();
        Frames(50);
        Look(lever.transform.position);
        Key(inputscript.IN.use, true);
        // The look-left axis at -1 while use is held turns the lever, and after 5 frames it must
        // be partway, between 1 and 89 degrees.
        Input.SetAxis(settingsscript.s.S.inputs[(int)inputscript.IN.lookX].keys[0].inputAxis, -1f);
        Frames(5);
        float turned = lever.xRot;
        Frames(200);
        Input.SetAxis(settingsscript.s.S.inputs[(int)inputscript.IN.lookX].keys[0].inputAxis, 0f);
        Key(inputscript.IN.use, false);
        Assert.InRange(turned, 1f, 89f);
        // After 200 more frames the rotation must be clamped at exactly 90. The visible part's
        // local y angle must match to one decimal place.
        Assert.Equal(90f, lever.xRot);
        Assert.Equal(90f, lever.RT1.localEulerAngles.y, 1);

        computerscript pc = Hold<computerscript>("computer");
        Look(display.transform.position);
        // Use on the display while holding the computer connects the two.
        Press(inputscript.IN.use);
        Assert.True(pc.connected);
        Press(inputscript.IN.pickup);
        Frames(30);
        Look(pc.transform.position);
        // Reload on the computer toggles it and the display on. The second press turns the display
        // off and swaps back to its off material.
        Press(inputscript.IN.reload);
        Assert.True(pc.ON && display.ON);
        Assert.Same(display.material, display.R.sharedMaterial);
        Press(inputscript.IN.reload);
        Assert.False(display.ON);
        Assert.Same(display.OffMaterial, display.R.sharedMaterial);
    }

    [Fact]
    public void TheBuildingsLootSpotAndOpenedLootBoxesSpawnItemsOfTheLootTableByTheirChances()
    {
        string[] loot = { "cannedfood(Clone)", "spraycan(Clone)", "glasses(Clone)", "ammobox(Clone)", "canister(Clone)", "pellets(Clone)" };
        // The save table's count is taken first, so the building's new entries are those after the
        // first n in Values order.
        int n = savedatascript.d.toSaveStuff.Count;
        GameObject house = Object.Instantiate(itemdatabase.d.buildings[0], Ahead(20f), Quaternion.identity);
        // FStart(0) runs the building's own startup, which fills its loot spot.
        house.GetComponent<buildingscript>().FStart(0); // as the road's building generation starts it
        Frames(5);
        Vector3 spot = house.GetComponentInChildren<newRandomStuffSpawnScript>().transform.position;
        // Exactly one new saved item must appear, within 1 m of the spot, and it must be one of
        // the six loot names.
        tosaveitemscript found = Assert.Single(savedatascript.d.toSaveStuff.Values.Skip(n));
        Assert.Contains(found.name, loot);
        Assert.True(Vector3.Distance(spot, found.transform.position) < 1f);

        var names = new System.Collections.Generic.List<string>();
        for (int i = 0; i < 100; i++) // enough boxes that a chance of 1 in 11 shows (40 miss it one time in 45)
        {
            spawnInBoxScript box = Spawn("lootbox", Ahead(3f)).GetComponent<spawnInBoxScript>();
            n = savedatascript.d.toSaveStuff.Count;
            // Opened is called twice on each box, and the names of all items added by both calls
            // are gathered.
            box.Opened();
            box.Opened();
            names.AddRange(savedatascript.d.toSaveStuff.Values.Skip(n).Select(t => t.name));
        }
        Assert.All(names, x => Assert.Contains(x, loot));
        // Canned food must be the most frequent result and all six names must turn up, which
        // checks the weights rather than just membership.
        Assert.Equal("cannedfood(Clone)", names.GroupBy(x => x).OrderByDescending(g => g.Count()).First().Key);
        Assert.Equal(6, names.Distinct().Count());
    }

    [Fact]
    public void EatingTheCannedFoodRaisesFoodByAPortionAndTheGlassesGoToTheirSlotAndOff()
    {
        survivalscript s = p.survival;
        // Food starts at 50, so one portion must leave it at 60, within 1, after the eating
        // animation's 250 frames.
        s.food = 50f;
        ediblescript can = Hold<ediblescript>("cannedfood");
        Press(inputscript.IN.lmb);
        Frames(250);
        Assert.Equal(60f, s.food, 1f);
        // The can's index moves to 1 and its first visual part is hidden, showing one portion is
        // gone.
        Assert.Equal(1, can.index);
        Assert.False(can.parts[0].activeSelf);

        // Drops the emptied can so the glasses can be picked up.
        Press(inputscript.IN.pickup);
        wearable glasses = Hold<wearable>("glasses");
        // Recenter on held glasses wears them. They go to the glasses slot and their transform
        // parent, and their post-processing profile is applied.
        Press(inputscript.IN.recenter);
        Assert.Same(glasses.GetComponent<pickupable>(), p.weared[(int)EWearable.Glasses]);
        Assert.Same(p.TWearablePos[(int)EWearable.Glasses], glasses.transform.parent);
        Assert.Same(glasses.profile, mainscript.M.PPVSunGlasses.profile);
        // player holds the wearer's index plus one, so 0 means not worn. For example, the player
        // with index 0 gives 1 while the glasses are on.
        Assert.Equal(p.playerIndex + 1, glasses.player);
        Press(inputscript.IN.removesunglasses);
        Assert.Null(p.weared[(int)EWearable.Glasses]);
        Assert.Null(mainscript.M.PPVSunGlasses.profile);
        Assert.Equal(0, glasses.player);
        Assert.Same(glasses.GetComponent<pickupable>(), p.pickedUp);
    }

    [Fact]
    public void ASlotTakesOnlyAFittingPartOfASharedMainTypeACoverKeepsItInAndAFallingPartDropsWithItsColliders()
    {
        GameObject crate = Spawn("slotcrate", Ahead(3f));
        partslotscript slot = crate.GetComponentInChildren<partslotscript>();
        partscript part = Spawn("part", slot.transform.position + Vector3.right * 0.3f).GetComponent<partscript>();
        partslotscript cover = Spawn("slotcrate", Ahead(3f) + Vector3.right * 3f).GetComponentInChildren<partslotscript>();
        partscript lid = Spawn("part", cover.transform.position).GetComponent<partscript>();
        Frames(2);
        // The part 0.3 m beside the slot must find that slot by scanning.
        Assert.Same(slot, part.Scan());
        // Part and slot fit only when their maintipus lists share an entry: bike alone against
        // truck fails, and bike with truck passes.
        slot.maintipus = new[] { "truck" };
        part.maintipus = new[] { "bike" };
        Assert.False(slot.CanCraft(part));
        part.maintipus = new[] { "bike", "truck" };
        Assert.True(slot.CanCraft(part));
        slot.cantCraft = true;
        // Both the slot's cantCraft flag and a picked-up slot item make Scan find nothing.
        Assert.Null(part.Scan());
        slot.cantCraft = false;
        slot.pick.pickedUp = true;
        Assert.Null(part.Scan());
        slot.pick.pickedUp = false;

        // a part whose cover slot holds a part cannot go in nor come out; falling off it ignores the cover
        cover.Craft(lid);
        // A cover slot that holds a part blocks crafting into this slot.
        part.cover_CantCraftIfCovered = cover;
        Assert.False(slot.CanCraft(part));
        // Emptying the cover lets the part in. Mounting removes its rigidbody and disables its
        // collider.
        cover.part = null;
        slot.Craft(part);
        Frames(1);
        Assert.Same(slot.transform, part.transform.parent);
        Assert.Null(part.GetComponent<Rigidbody>());
        Assert.False(part.GetComponent<Collider>().enabled);
        // The crate weighs 30 with the part mounted and 20 after it falls, so the part adds 10 to
        // the crate's mass.
        Assert.Equal(30f, crate.GetComponent<massScript>().Mass());
        cover.part = lid;
        // Plain removal fails while the cover holds a part, and the part stays crafted.
        Assert.False(slot.UnCraft());
        Assert.True(part.p.crafted);
        slot.DT = cover.transform;
        // UnCraft(true) with DT set drops the part at the cover's position despite the cover. It
        // restores collider and rigidbody and flags it not to remount until picked up.
        Assert.True(slot.UnCraft(true));
        Assert.True(part.p.dontMountTillPickup && part.GetComponent<Collider>().enabled);
        Assert.Equal(cover.transform.position, part.transform.position);
        Assert.NotNull(part.GetComponent<Rigidbody>());
        Assert.Equal(20f, crate.GetComponent<massScript>().Mass());
    }

    [Fact]
    public void ConditionKeepsASavedStateRollsAFreshOneAndRepairsAStepPerUnitOfWork()
    {
        partconditionscript saved = Spawn("part", Ahead(3f)).GetComponent<partconditionscript>();
        partconditionscript fresh = Object.Instantiate(itemdatabase.d.items[newRandomStuffSpawnScript.SelectItem("part", true)]).GetComponent<partconditionscript>();
        saved.state = 2;
        // The loaded flag must keep state 2, the "Middle" material instance and the given colour,
        // even with randomStart on.
        saved.loaded = saved.randomStart = true;
        saved.color = Color.green;
        fresh.randomStart = true;
        // Equal bounds of 3 force all three rolled states to 3, and the colour comes from the
        // first condition material's colours.
        fresh.randomMin = fresh.randomMax = 3;
        Frames(1);
        Assert.Equal(2, saved.state);
        Assert.Equal("Middle (Instance)", saved.R[0].sharedMaterial.name);
        Assert.Equal(Color.green, saved.R[0].sharedMaterial.color);
        Assert.Equal(new[] { 3, 3, 3 }, new[] { fresh.state, fresh.state2, fresh.state3 });
        Assert.Contains(fresh.color, mainscript.M.conditionmaterials[0].colors);

        // the spawn menu's overrides bound state2 and state3; state is the one asked for
        fresh.enableOverrideMin = fresh.enableOverrideMax = true;
        fresh.overRideMin = fresh.overRideMax = 1;
        // The override bounds of 1 apply to state2 and state3 while state takes the 4 passed in,
        // giving 4, 1, 1.
        fresh.StartRandom3(4);
        Assert.Equal(new[] { 4, 1, 1 }, new[] { fresh.state, fresh.state2, fresh.state3 });
        // work gathers to whole steps; a clean part still takes a step, which wears the tool
        Assert.False(fresh.Repair(1, 0.6f));
        Assert.Equal(1, fresh.state2);
        Assert.True(fresh.Repair(1, 0.6f));
        Assert.Equal(new[] { 4, 0, 1 }, new[] { fresh.state, fresh.state2, fresh.state3 });
        // At state2 0, a full unit of work still reports a step, and state2 stays at 0.
        Assert.True(fresh.Repair(1, 1f));
        Assert.Equal(0, fresh.state2);
    }

    [Fact]
    public void TheBrushWearsAStepPerRepairAndWornOutRepairsNoMoreAndARagRubsALamp()
    {
        partconditionscript part = Spawn("part", Ahead(2f)).GetComponent<partconditionscript>();
        drotkefescript brush = Spawn("wirebrush", p.transform.position + Vector3.right * 3f).GetComponent<drotkefescript>();
        Frames(50);
        Look(part.transform.position);
        Transform eye = p.Cam.transform;
        part.state = 4;
        // Four uses take the part from 4 to 0 and wear the brush to 4, a step each.
        for (int i = 0; i < 4; i++) { brush.Use(eye, eye, eye); Frames(1); }
        Assert.Equal(0, part.state);
        Assert.Equal(4, brush.ownCondition.state);
        part.state = 4;
        // The fifth use still repairs a step, but wears the brush to 5, disabling its slide. After
        // that, further uses leave the part at 3.
        brush.Use(eye, eye, eye);
        Assert.Equal(3, part.state);
        Assert.Equal(5, brush.ownCondition.state);
        Assert.True(brush.slide.disabled);
        brush.Use(eye, eye, eye);
        Assert.Equal(3, part.state);

        washtriggerscript lamp = new GameObject("lamp").AddComponent<washtriggerscript>();
        // The lamp object sits at the origin, so the collider's local centre is the world point 1
        // m in front of the eye, where the brush's use reaches.
        lamp.gameObject.AddComponent<BoxCollider>().center = eye.position + eye.forward;
        drotkefescript rag = Spawn("wirebrush", p.transform.position - Vector3.right * 3f).GetComponent<drotkefescript>();
        // A second wire brush used on the lamp's wash trigger must raise its repair value and mark
        // its slide as working.
        rag.Use(eye, eye, eye);
        Assert.True(lamp.repairValue > 0f);
        Assert.True(rag.slide.doingWork);
    }

    [Fact]
    public void TheBrushTurnedFromAPartToTheBareGroundScrubsThePartNoMore()
    {
        partconditionscript part = Spawn("part", Ahead(2f)).GetComponent<partconditionscript>();
        drotkefescript brush = Spawn("wirebrush", p.transform.position + Vector3.right * 3f).GetComponent<drotkefescript>();
        Frames(50);
        Transform eye = p.Cam.transform;
        Look(part.transform.position);
        part.state = 4;
        brush.Use(eye, eye, eye);
        Assert.Equal(3, part.state);
        // Looks behind the player toward the ground. Three more uses there must leave the part at
        // 3, so the brush stops scrubbing once it is off the part.
        Look(p.transform.position - p.transform.forward);
        for (int i = 0; i < 3; i++) { brush.Use(eye, eye, eye); Frames(1); }
        Assert.Equal(3, part.state);
    }

    [Fact]
    public void ASignTakesAFreeTargetOnlyAndGluedOnASurfaceComesBackFromItsSavedPoint()
    {
        GameObject post = Spawn("hook", Ahead(3f));
        attachTargetscript hook = post.GetComponentInChildren<attachTargetscript>();
        attachablescript a = Spawn("sign", Ahead(3f) + Vector3.right * 2f).GetComponent<attachablescript>();
        attachablescript b = Spawn("sign", Ahead(3f) - Vector3.right * 2f).GetComponent<attachablescript>();
        Frames(40);
        // The free hook accepts sign a, which snaps within 0.01 m of it and loses its rigidbody.
        // The occupied hook then refuses sign b.
        Assert.True(hook.CanAttach(a));
        a.Attach(hook);
        Frames(1);
        Assert.True(Vector3.Distance(hook.transform.position, a.transform.position) < 0.01f);
        Assert.Null(a.GetComponent<Rigidbody>());
        Assert.False(hook.CanAttach(b));
        // Detaching must clear the attached flag, the parent and the hook's list, and give the
        // rigidbody back.
        a.Detach();
        Assert.False(a.attached);
        Assert.Null(a.transform.parent);
        Assert.Empty(hook.attachs);
        Assert.NotNull(a.GetComponent<Rigidbody>());
        Frames(1);

        Transform point = new GameObject("attachPoint").transform;
        point.parent = post.transform;
        point.localPosition = new Vector3(0.5f, 0.2f, 0f);
        // Attaching to a bare point with an empty hit marks that there is a target without keeping
        // a collider. The post's save object becomes the sign's target.
        a.Attach(point, new RaycastHit());
        Assert.True(a.hasColliderOrTarget && !a.colliderOrTarget);
        Assert.Same(post.GetComponent<tosaveitemscript>(), a.targetTosave);
        Vector3 saved = a.pointLocalPos;
        a.Detach();
        // Loading from the saved local point reattaches under a new parent under the post, at the
        // same local offset within 0.001.
        a.Load(saved);
        Assert.True(a.attached);
        Assert.Same(post.transform, a.transform.parent.parent);
        Assert.True(Vector3.Distance(new Vector3(0.5f, 0.2f, 0f), a.transform.parent.localPosition) < 0.001f);
    }

    [Fact]
    public void AHoseTakesOnlyAFreeCapMovesBetweenCapsAndDrainsOnlyHangingBelowAnOpenCapOfATankWithFluid()
    {
        tankcapscript a = Spawn("canister", Ahead(3f)).GetComponentInChildren<tankcapscript>();
        tankcapscript b = Spawn("canister", Ahead(3f) + Vector3.right * 2f).GetComponentInChildren<tankcapscript>();
        tubescript hose = Spawn("hose", Ahead(3f) - Vector3.right * 2f).GetComponent<tubescript>();
        tubescript other = Spawn("hose", Ahead(3f) - Vector3.right * 4f).GetComponent<tubescript>();
        Frames(30);
        // Both caps are opened first, since draining needs an open cap.
        a.USE();
        b.USE();
        b.canttube = true;
        // A cap flagged canttube refuses the hose, leaving it unattached and unable to drain.
        hose.TryAttach(b);
        Assert.False(b.tube || hose.CanDrain());
        hose.TryAttach(a);
        // A second hose cannot take cap a while the first holds it.
        other.TryAttach(a);
        Assert.False(other.CanDrain());
        b.canttube = false;
        // Attaching the hose to b moves it off a, freeing that cap.
        hose.TryAttach(b);
        Assert.False(a.tube);
        Assert.True(b.tube && hose.CanDrain());
        // Draining needs the hose below the cap: 1 m above fails. At 1 m below, closing the cap or
        // clearing its fluids each stops it.
        hose.transform.position = b.transform.position + Vector3.up;
        Assert.False(hose.CanDrain());
        hose.transform.position = b.transform.position + Vector3.down;
        b.USE();
        Assert.False(hose.CanDrain());
        b.USE();
        b.Tank.F.fluids.Clear();
        Assert.False(hose.CanDrain());
        // Coiling up the hose frees the cap.
        hose.CoilingUp();
        Assert.False(b.tube);
    }

    [Fact]
    public void TheLeverStopsAtItsLimitWithItsEndSoundFeedsItsInputAndTurnsThroughItsStates()
    {
        usablescript lever = Spawn("lever", Ahead(3f)).GetComponent<usablescript>();
        Frames(2);
        // Rot's x argument turns the lever the opposite way: -45 gives xRot 45. From there -100
        // would make 145, so it is clamped at 90.
        lever.Rot(-45f, 0f);
        Assert.Equal(45f, lever.xRot);
        // The connected input reads 0 at 45 degrees and 1 at the 90 limit. Reaching the limit
        // starts the end-position sound.
        Assert.Equal(0f, lever.RotInputConnectX[0].value, 3);
        lever.Rot(-100f, 0f);
        Assert.Equal(90f, lever.xRot);
        Assert.Equal(1f, lever.RotInputConnectX[0].value, 3);
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), s => s.clip == lever.endPosEnd && s.isPlaying);
        // Turn steps through the states, and the third turn from 0 wraps back to 0, so the lever
        // has three.
        lever.Turn();
        lever.Turn();
        Assert.Equal(2, lever.currentTurnState);
        lever.Turn();
        Assert.Equal(0, lever.currentTurnState);
    }

    [Fact]
    public void LootSkipsZeroChanceItemsAndUnknownCategoriesAndFillsTanksAsTheEntryAsks()
    {
        // A fuel category is added with a zero-chance canned food and a certain canister, which
        // must hold only diesel at a fixed amount.
        newRandomStuffSpawnScript.categories.Add(new newRandomStuffSpawnScript.category
        {
            name = "fuel",
            items =
            {
                new newRandomStuffSpawnScript.item { id = newRandomStuffSpawnScript.SelectItem("cannedfood", true), chance = 0f },
                new newRandomStuffSpawnScript.item { id = newRandomStuffSpawnScript.SelectItem("canister", true), chance = 1f, overrideFluidAmount = true,
                    minFluid = 0.5f, maxFluid = 0.5f, overrideFluidType = true, fluids = { mainscript.fluidenum.diesel }, noMixedFluids = true }
            }
        });
        // An unknown name gives -1 from SelectItem whatever the second argument.
        Assert.Equal(-1, newRandomStuffSpawnScript.SelectItem("none", false));
        Assert.Equal(-1, newRandomStuffSpawnScript.SelectItem("none", true));
        int n = savedatascript.d.toSaveStuff.Count;
        newRandomStuffSpawnScript spot = new GameObject("spot").AddComponent<newRandomStuffSpawnScript>();
        spot.transform.position = Ahead(5f);
        spot.chanceToSpawn = 1f;
        spot.itemCategory = "none";
        // An unknown category spawns nothing even at full chance, so the save count stays n.
        spot.Spawn();
        Assert.Equal(n, savedatascript.d.toSaveStuff.Count);
        spot.itemCategory = "fuel";
        // Five spawns give five canisters and never the zero-chance food.
        for (int i = 0; i < 5; i++) spot.Spawn();
        Frames(1);
        Assert.Equal(n + 5, savedatascript.d.toSaveStuff.Count);
        foreach (tosaveitemscript t in savedatascript.d.toSaveStuff.Values.Skip(n))
        {
            Assert.Equal("canister(Clone)", t.name);
            mainscript.fluid f = Assert.Single(t.tanks[0].F.fluids);
            Assert.Equal(mainscript.fluidenum.diesel, f.type);
            // A min and max of 0.5 give each canister's first tank one diesel fluid of amount 5,
            // to four decimals.
            Assert.Equal(5f, f.amount, 4);
        }
    }

    // The loot box opens with the use key on its lid, once; its item lies in it, held by the box till the lid
    // is swung open, then taken with the pickup key.
    [Fact]
    public void TheUseKeyOnALootBoxsLidOpensItOnceAndItsItemAppearsInItAndIsTakenOnceTheLidIsUp()
    {
        spawnInBoxScript box = Spawn("lootbox", Ahead(2f)).GetComponent<spawnInBoxScript>();
        Frames(40);
        usablescript lid = box.GetComponentInChildren<usablescript>();
        int n = savedatascript.d.toSaveStuff.Count;
        Look(lid.transform.position);
        // The first use on the lid opens the box and adds exactly one saved item.
        Press(inputscript.IN.use);
        Assert.True(box.opened);
        Assert.Equal(n + 1, savedatascript.d.toSaveStuff.Count);
        Frames(40);
        GameObject item = GameObject.Find(box.spawnObj.name + "(Clone)");
        // The item lies within 0.4 m of the box, stored in its mount and blocked from pickup while
        // stored.
        Assert.True(Vector3.Distance(box.transform.position, item.transform.position) < 0.4f);
        Assert.Contains(item.GetComponent<pickupable>(), box.mount.stored);
        Assert.True(item.GetComponent<pickupable>().cantPickupWhileMount);
        Look(lid.transform.position);
        // A second use on the lid leaves its turn state at 0 and spawns nothing, and swinging it
        // open adds nothing more.
        Press(inputscript.IN.use);
        Assert.Equal(0, lid.currentTurnState);
        Assert.Equal(n + 1, savedatascript.d.toSaveStuff.Count);
        Open(lid);
        Assert.Equal(n + 1, savedatascript.d.toSaveStuff.Count);
        // Once the lid is up, the pickup key must take the item, which Take checks.
        Take<pickupable>(item);
    }

    // The wire brush held in the right hand scrubs a part that the developer panel spawned worn.
    [Fact]
    public void TheWireBrushInTheRightHandScrubsAPanelSpawnedWornPartAndWears()
    {
        kaposztaleves panel = mainscript.M.menu.Kaposztaleves;
        // The panel's wear slider is set to 4 before spawning, so the single spawned part must
        // start at state 4.
        panel.SWorn.value = 4f;
        panel.SpawnFull();
        Frames(50);
        partconditionscript part = Assert.Single(mainscript.M.cheatedStuffs).GetComponent<partconditionscript>();
        Assert.Equal(4, part.state);
        drotkefescript brush = Hold<drotkefescript>("wirebrush");
        // Recenter moves the held brush into the right hand. Holding the left button there for 30
        // frames scrubs the part looked at.
        Press(inputscript.IN.recenter);
        Assert.Same(brush.GetComponent<pickupable>(), p.inHandP);
        Look(part.transform.position);
        Key(inputscript.IN.lmb, true);
        Frames(30);
        Key(inputscript.IN.lmb, false);
        Assert.InRange(part.state, 0, 3);
        Assert.True(brush.ownCondition.state > 0);
    }

    // An item dropped into the slot crate's storage locks there; looking at it takes that item, not the crate.
    [Fact]
    public void AnItemDroppedIntoTheCratesStorageLocksAndLookingAtItPicksUpThatItem()
    {
        settingsscript.s.S.IPhysicsLock = 1;
        GameObject crate = Spawn("slotcrate", Ahead(1.8f));
        Frames(60);
        pickupable food = Hold<pickupable>("cannedfood");
        // The pickup key, while aimed just above the crate, drops the held can into the crate.
        // After 150 frames it must be locked under the crate.
        Look(crate.transform.position + Vector3.up * 0.5f);
        Press(inputscript.IN.pickup);
        Frames(150);
        Assert.True(food.isPhyslocked);
        Assert.Same(crate.transform, food.transform.root);
        Look(food.transform.position);
        // Aiming at the locked can picks up that can, not the crate, and unlocks it.
        Press(inputscript.IN.pickup);
        Assert.Same(food, p.pickedUp);
        Assert.False(food.isPhyslocked);

        // A zone with no save object of its own holds an item all the same, with no parent to be saved with.
        crate = Spawn("slotcrate", Ahead(1.8f) + Vector3.right * 3f);
        mountStuff store = crate.GetComponentInChildren<mountStuff>();
        // With no save object on the storage zone, the can must still be stored, with a lock
        // parent ID of 0.
        store.parentTosave = null;
        pickupable can = Spawn("cannedfood", crate.transform.position + Vector3.up).GetComponent<pickupable>();
        Frames(100);
        Assert.Contains(can, store.stored);
        Assert.Equal(0, can.physLockParentID);
    }

    /// <summary>
    /// Euclidean distance over red, green and blue, with alpha ignored. For example, black against
    /// white gives √3 ≈ 1.73.
    /// </summary>
    static float Off(Color a, Color b) => new Vector3(a.r - b.r, a.g - b.g, a.b - b.b).magnitude;

    // Spawned spray cans take the scene's paint colours, so two cans paint a part two colours.
    [Fact]
    public void SpawnedSprayCansTakeTheScenesColoursAndTwoCansPaintAPartTwoColours()
    {
        partconditionscript part = Spawn("part", Ahead(2f)).GetComponent<partconditionscript>();
        // Five cans spaced 0.4 m apart to the player's right, each taking a colour at spawn.
        sprayscript[] cans = Enumerable.Range(1, 5).Select(i => Spawn("spraycan", Ahead(1.5f) + p.transform.right * i * 0.4f).GetComponent<sprayscript>()).ToArray();
        Frames(2);
        Assert.All(cans, c => Assert.Contains(c.color.color, mainscript.M.conditionmaterials[0].colors));
        // b is the first can whose colour differs from a's. First throws, failing the test, if all
        // five share one colour.
        sprayscript a = cans[0], b = cans.First(c => !c.color.color.Equals(a.color.color));
        foreach (sprayscript can in new[] { a, b })
        {
            Take<sprayscript>(can.gameObject);
            Press(inputscript.IN.recenter); // into the right hand, spraying along the look
            Look(part.transform.position);
            Press(inputscript.IN.lmb, 60);
            Assert.True(Off(part.color, can.color.color) < 0.1f);
            // Thirty frames, recenter back and the pickup key drop each can before the next one is
            // taken.
            Frames(30);
            Press(inputscript.IN.recenter);
            Press(inputscript.IN.pickup);
        }
    }

    [Fact]
    public void ASprayCanOfAColourTypeTheSceneLacksStartsWithoutAnError()
    {
        sprayscript can = Spawn("spraycan", Ahead(2f)).GetComponent<sprayscript>();
        // A colour type is set that the scene has no materials for. The frames that follow must
        // log no engine error.
        can.colorTypes = new[] { "plastic" };
        Frames(2);
        Assert.Empty(Engine.Errors);
    }
}
