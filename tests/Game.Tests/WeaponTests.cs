/*
 * Exercises guns, ammunition and breakable crates in a new game, and builds a bare set of
 * singletons for other test classes. Each WeaponTests test gets its player from the field
 * initializer, spawns items in front of him, and then either drives them with bound keys and looks
 * or calls their methods directly. It then checks ammo counts, pump power, crate destruction and
 * save entries. G9 instead resets the engine and assembles mainscript, settings, network, save and
 * audio components on an inactive object, so those tests run without loading a scene.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Play;

// Shared scene pieces for RadioTests and DevPanelTests: the game's singletons on an
// inactive holder, with fields filled as scene loading fills them (arrays and lists empty).
static class G9
{
    /// <summary>
    /// Adds the component, then gives every public instance field that is still null an empty
    /// value. Array fields get a zero-length array of their element type, and non-abstract IList
    /// types get a new instance; null fields of any other type stay null.
    /// </summary>
    public static T Add<T>(GameObject g) where T : Component
    {
        // When g is inactive, as in Main, Unity defers Awake, so the fields below are filled
        // before it could run.
        T c = g.AddComponent<T>();
        // Interfaces count as abstract in reflection, so the IsAbstract check keeps Activator from
        // being asked to construct an IList interface type.
        foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
            if (f.GetValue(c) == null && f.FieldType.IsArray)
                f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
            else if (f.GetValue(c) == null && typeof(IList).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract)
                f.SetValue(c, Activator.CreateInstance(f.FieldType));
        return c;
    }

    /// <summary>
    /// Resets the engine first so no singleton from an earlier test survives, then assigns each
    /// static reference as it is built; returns the new mainscript.
    /// </summary>
    public static mainscript Main()
    {
        Engine.Reset();
        GameObject g = new GameObject("main");
        g.SetActive(false);
        mainscript m = mainscript.M = Add<mainscript>(g);
        settingsscript.s = Add<settingsscript>(g);
        // Add fills only arrays and lists, so the settings object, save data and particle systems
        // are set here by hand.
        settingsscript.s.S = new settingsscript.setting();
        sns.s = Add<sns>(g);
        sns.s.lobby = Add<snl>(g);
        savedatascript.d = Add<savedatascript>(g);
        savedatascript.d.data = new savedata();
        m.mainWorld = Add<visszarako>(g);
        m.Audio = Engine.Prefab("audio");
        Add<AudioSource>(m.Audio);
        Add<stimulscript>(m.Audio);
        m.ParticleShootStart = new GameObject("ps").AddComponent<ParticleSystem>();
        m.ParticleShootEnd = new GameObject("pe").AddComponent<ParticleSystem>();
        return m;
    }

    /// <summary>
    /// Steps the engine n times; zero or a negative n steps nothing.
    /// </summary>
    public static void Frames(int n)
    {
        for (int i = 0; i < n; i++)
            Engine.Frame();
    }
}

// The item table's guns, ammunition and breakable crate in a new game.
public class WeaponTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts its own new game and p is
    /// that game's player.
    /// </summary>
    readonly fpscontroller p = Game();

    [Fact]
    public void TheGunFiresWithTheTriggerKeyBreaksTheCrateInItsLineAndTheReloadKeyLoadsItsMagazineButEmptyItDoesNotFire()
    {
        // the ammo box (full, as loot spawns it) fills the magazine with the use key
        ammoscript mag = Spawn("magazine", Ahead(1.5f) + p.transform.right).GetComponent<ammoscript>();
        // RandomSpawned fills the box as loot does; the use key on the looked-at magazine then
        // moves 30 into it and leaves 70, so the box started with 100.
        ammoscript box = Hold<ammoscript>("ammobox");
        box.GetComponent<tosaveitemscript>().RandomSpawned();
        Look(mag.transform.position);
        Press(inputscript.IN.use);
        Assert.Equal(30f, mag.GetAmmo());
        Assert.Equal(70f, box.GetAmmo());
        Press(inputscript.IN.pickup);

        breakablescript crate = Spawn("breakablecrate", Ahead(3f) + Vector3.up).GetComponent<breakablescript>();
        weaponscript gun = Hold<weaponscript>("gun");
        Press(inputscript.IN.recenter);
        Assert.Same(gun.GetComponent<pickupable>(), p.inHandP);
        Frames(40);
        Look(crate.transform.position + Vector3.up * 0.4f);
        // The gun as spawned holds no rounds, so the trigger leaves the count at 0 and the crate
        // standing.
        Press(inputscript.IN.lmb);
        Assert.Equal(0f, gun.ammo.GetAmmo());
        Assert.False(crate.destroyed);

        Look(mag.transform.position);
        Press(inputscript.IN.reload);
        Assert.Equal(30f, gun.ammo.GetAmmo());
        Assert.True(gun.hasMag);
        Look(crate.transform.position + Vector3.up * 0.4f);
        Press(inputscript.IN.lmb);
        // One round is spent, 30 to 29; crate == null uses Unity's equality, which is true once
        // the object is destroyed.
        Assert.Equal(29f, gun.ammo.GetAmmo());
        Assert.True(crate == null);
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<gibscript>(), g => g.name == "gib(Clone)");
    }

    /// <summary>
    /// Spawns the named item 3 ahead of the player, shifted x along world right, and returns its T
    /// component.
    /// </summary>
    static T At<T>(string name, float x) where T : Component => Spawn(name, Ahead(3f) + Vector3.right * x).GetComponent<T>();

    [Fact]
    public void TheAirGunLoadsOnlyFullyOpenFiresOnlyClosedAndPumpsOnlyAfterAFullOpen()
    {
        weaponscript air = At<weaponscript>("airgun", 0f);
        ammoscript box = At<ammoscript>("pellets", 1f);
        box.SetIntAmmo(10);
        Frames(2);
        // Closed, the air gun takes no pellet; half open at 20, it neither loads nor fires, and
        // closing from there adds no power.
        Assert.False(air.CanReload(box));
        air.Csoletores(20f, 0f);
        Assert.False(air.CanShoot() || air.CanReload(box));
        air.Csoletores(0f, 20f);
        Assert.Equal(0, air.bbgun.power);

        // Fully open at 45 it loads one pellet (box 10 to 9), and an open gun's trigger keeps the
        // pellet in.
        air.Csoletores(45f, 0f);
        air.Reload(box);
        Assert.Equal(1f, air.ammo.GetAmmo());
        Assert.Equal(9f, box.GetAmmo());
        Assert.False(air.CanReload(box));
        air.PullTrigger();
        Assert.Equal(1f, air.ammo.GetAmmo());
        // Each full open followed by a close adds 2 power: one cycle gives 2, a second gives 4.
        air.Csoletores(0f, 45f);
        Assert.Equal(2, air.bbgun.power);
        air.Csoletores(45f, 0f);
        air.Csoletores(0f, 45f);
        Assert.Equal(4, air.bbgun.power);
        air.Csoletores(10f, 10f);
        Assert.True(air.CanShoot());

        // each pull spends a pump charge; an empty gun spends it too and fires nothing
        Frames(2);
        // A loaded shot spends the pellet and one charge, 4 to 3.
        air.PullTrigger();
        Assert.Equal(0f, air.ammo.GetAmmo());
        Assert.Equal(3, air.bbgun.power);
        Frames(2);
        air.PullTrigger();
        Assert.Equal(0f, air.ammo.GetAmmo());
        Assert.Equal(2, air.bbgun.power);
    }

    [Fact]
    public void ReloadRefusesItselfAndEmptySourcesAMagazineGunTradesOnlyWholeMagazinesAndDropsItsMagazineAsAnItem()
    {
        weaponscript pistol = At<weaponscript>("pistol", 0f), gun = At<weaponscript>("gun", 1f);
        ammoscript box = At<ammoscript>("ammobox", 2f), mag = At<ammoscript>("magazine", 3f);
        gun.ammo.SetIntAmmo(10);
        box.SetIntAmmo(20);
        mag.SetIntAmmo(25);
        Frames(2);
        // A gun refuses its own ammo, a magazine gun refuses a loose box, a box refuses the gun's
        // rounds, and the magazine gun cannot unload into a box.
        Assert.False(pistol.CanReload(pistol.ammo));
        Assert.False(gun.CanReload(box));
        Assert.False(box.CanReload(gun.ammo));
        Assert.False(gun.CanUnload(box));

        // The pistol takes 6 of the box's 20, leaving 14; one shot then leaves 5.
        pistol.Reload(box);
        Assert.Equal(6f, pistol.ammo.GetAmmo());
        Assert.Equal(14f, box.GetAmmo());
        pistol.PullTrigger();
        Assert.Equal(5f, pistol.ammo.GetAmmo());
        // Decreasing by 30 more than the box holds leaves it unable to refill the pistol, while
        // unloading into it is allowed.
        box.Decrease(30f, true);
        Assert.False(pistol.CanReload(box));
        Assert.True(pistol.CanUnload(box) && box.CanReload(pistol.ammo));
        // Unloading moves the pistol's 5 into the empty box; the empty pistol then fires nothing.
        pistol.Reload(box, true);
        Assert.Equal(0f, pistol.ammo.GetAmmo());
        Assert.Equal(5f, box.GetAmmo());
        Frames(2);
        pistol.PullTrigger();
        Assert.Equal(0f, pistol.ammo.GetAmmo());

        // the loose magazine takes the gun's place and count; taken out, the magazine drops holding the rounds
        Assert.True(gun.CanReload(mag));
        // Swapped, the gun holds the magazine's 25 and the loose magazine keeps the gun's old 10.
        gun.Reload(mag);
        Assert.Equal(25f, gun.ammo.GetAmmo());
        Assert.Equal(10f, mag.GetAmmo());
        gun.Reload(null, true);
        Assert.False(gun.hasMag);
        Assert.Equal(0f, gun.ammo.GetAmmo());
        // The dropped magazine is taken as the last value in the save table.
        ammoscript dropped = savedatascript.d.toSaveStuff.Values.Last().GetComponent<ammoscript>();
        Assert.Equal("magazine(Clone)", dropped.name);
        Assert.Equal(25f, dropped.GetAmmo());
    }

    [Fact]
    public void AHardHitBreaksTheCrateIntoReducedGibsRemovedFromTheSaveAndTheDebrisExpires()
    {
        // With reduced gibs on, the crate breaks into the small gib prefab.
        settingsscript.s.S.BReducedGibs = true;
        breakablescript crate = At<breakablescript>("breakablecrate", 0f);
        int key = crate.GetComponent<tosaveitemscript>().idInSave;
        Frames(2);
        Rigidbody slow = At<Rigidbody>("part", 2f), fast = At<Rigidbody>("part", 3f);
        slow.velocity = Vector3.forward * 24f / slow.mass; // a quarter of momentum is the hit: 6, then 20 against 8 health
        fast.velocity = Vector3.forward * 80f / fast.mass;
        crate.TryBreak(slow);
        Assert.False(crate.destroyed);
        // The hit of 20 reaches the 8 health; one frame lets the destroy complete before the null
        // check.
        crate.TryBreak(fast);
        Frames(1);
        Assert.True(crate == null);
        // Breaking the crate removes its idInSave key from the save table.
        Assert.False(savedatascript.d.toSaveStuff.ContainsKey(key));
        gibscript gib = UnityEngine.Object.FindObjectOfType<gibscript>();
        Assert.Equal("smallgib(Clone)", gib.name);
        // Up to 300 frames for the gib's collider to switch off, then up to 300 more for the gib
        // itself to go.
        for (int i = 0; i < 300 && gib != null && gib.GetComponent<BoxCollider>().enabled; i++) Frames(1);
        Assert.False(gib.GetComponent<BoxCollider>().enabled);
        for (int i = 0; i < 300 && gib != null; i++) Frames(1);
        Assert.True(gib == null);
    }

    /// <summary>The held air gun's barrel moved with the reload key held and the mouse across (right opens).</summary>
    static void Break(float x)
    {
        // The axis is the first key binding of the look-across input, so the test follows whatever
        // the settings bind.
        string axis = settingsscript.s.S.inputs[(int)inputscript.IN.lookX].keys[0].inputAxis;
        Key(inputscript.IN.reload, true);
        Input.SetAxis(axis, x);
        Frames(60);
        // The axis returns to zero before the key is released, so the barrel moves no further.
        Input.SetAxis(axis, 0f);
        Key(inputscript.IN.reload, false);
        Frames(1);
    }

    // Pellets from a loot box load the held air gun, opened and closed as a player does, and it fires one.
    [Fact]
    public void PelletsFromLootLoadTheHeldAirGunAndItFiresOne()
    {
        GameObject g = Spawn("airgun", Ahead() + p.transform.right);
        ammoscript pellets = Loot("pellets").GetComponent<ammoscript>();
        weaponscript air = Take<weaponscript>(g);
        Break(1f);
        Look(pellets.transform.position);
        Frames(20);
        // The reload key loads one pellet from the looked-at loot box, leaving 99, so loot filled
        // it with 100.
        Press(inputscript.IN.reload);
        Assert.Equal(1f, air.ammo.GetAmmo());
        Assert.Equal(99f, pellets.GetAmmo());
        Break(-1f);
        Press(inputscript.IN.lmb);
        Assert.Equal(0f, air.ammo.GetAmmo());
        // Closing after the full open gives 2 power; the shot spends one pellet and one charge,
        // leaving 1.
        Assert.Equal(1, air.bbgun.power);
    }

    // Holding the pistol and looking at an ammo box from loot, the reload key fills it and the use key unloads it back.
    [Fact]
    public void TheHeldPistolReloadsFromALookedAtAmmoBoxAndUnloadsIntoIt()
    {
        GameObject g = Spawn("pistol", Ahead() + p.transform.right);
        ammoscript box = Loot("ammobox").GetComponent<ammoscript>();
        weaponscript pistol = Take<weaponscript>(g);
        Look(box.transform.position);
        Frames(20);
        // The pistol loads 6 from the box's 100, leaving 94; the use key returns all 6.
        Press(inputscript.IN.reload);
        Assert.Equal(6f, pistol.ammo.GetAmmo());
        Assert.Equal(94f, box.GetAmmo());
        Press(inputscript.IN.use);
        Assert.Equal(0f, pistol.ammo.GetAmmo());
        Assert.Equal(100f, box.GetAmmo());
    }

    // The held crowbar swung with the fire key breaks a crate within its reach; one out of reach takes nothing.
    [Fact]
    public void TheHeldCrowbarSwungWithTheFireKeyBreaksACrateInReachButNotOneOutOfReach()
    {
        Vector3 o = p.transform.position + Vector3.up;
        // The far crate is 3.5 ahead and the near one 1.5 to the side, both at head height.
        breakablescript far = Spawn("breakablecrate", o + p.transform.forward * 3.5f).GetComponent<breakablescript>();
        breakablescript near = Spawn("breakablecrate", o + p.transform.right * 1.5f).GetComponent<breakablescript>();
        Hold<meleeweaponscript>("crowbar");
        Look(far.transform.position);
        Press(inputscript.IN.lmb);
        // Thirty frames let the first swing end before the player turns to the near crate.
        Frames(30);
        Look(near.transform.position);
        Press(inputscript.IN.lmb);
        Assert.False(far.destroyed);
        Assert.True(near == null);
    }

    // With the pause menu open (its key) a click swings no held crowbar; back in the game the fire key breaks the crate in reach.
    [Fact]
    public void TheHeldCrowbarSwingsNotWhileThePauseMenuIsOpen()
    {
        breakablescript crate = Spawn("breakablecrate", p.transform.position + Vector3.up + p.transform.right * 1.5f).GetComponent<breakablescript>();
        Hold<meleeweaponscript>("crowbar");
        Look(crate.transform.position);
        // Escape held for two frames opens the pause menu, so the next click breaks nothing;
        // PressedContinue closes it again.
        Input.SetKey(KeyCode.Escape, true);
        Frames(2);
        Input.SetKey(KeyCode.Escape, false);
        Press(inputscript.IN.lmb);
        Assert.False(crate.destroyed);
        mainscript.M.menu.PressedContinue();
        Frames(2);
        Press(inputscript.IN.lmb);
        Assert.True(crate == null);
    }
}
