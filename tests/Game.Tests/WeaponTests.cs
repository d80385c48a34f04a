using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Shared scene pieces for WeaponTests, RadioTests and DevPanelTests: the game's singletons on an
// inactive holder, with fields filled as scene loading fills them (arrays and lists empty).
static class G9
{
    public static T Add<T>(GameObject g) where T : Component
    {
        T c = g.AddComponent<T>();
        foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
            if (f.GetValue(c) == null && f.FieldType.IsArray)
                f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
            else if (f.GetValue(c) == null && typeof(IList).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract)
                f.SetValue(c, Activator.CreateInstance(f.FieldType));
        return c;
    }

    public static mainscript Main()
    {
        Engine.Reset();
        GameObject g = new GameObject("main");
        g.SetActive(false);
        mainscript m = mainscript.M = Add<mainscript>(g);
        settingsscript.s = Add<settingsscript>(g);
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

    public static void Frames(int n)
    {
        for (int i = 0; i < n; i++)
            Engine.Frame();
    }
}

// Issue 9: weapons, ammunition and breaking things.
public class WeaponTests
{
    static weaponscript Gun(mainscript.ammoType t, int max)
    {
        GameObject g = new GameObject("gun");
        ammoscript a = G9.Add<ammoscript>(g);
        a.tipus = t;
        a.max = max;
        weaponscript w = G9.Add<weaponscript>(g);
        w.ammo = a;
        a.w = w;
        return w;
    }

    // A break-action air gun and a box of ten pellets for it.
    static weaponscript AirGun(int powerGain, out ammoscript box)
    {
        weaponscript air = Gun(mainscript.ammoType.bbgun, 1);
        air.letorhetocso = true;
        air.bbgun = G9.Add<bbgunscript>(air.gameObject);
        air.bbgun.w = air;
        air.bbgun.powerGain = powerGain;
        air.bbgun.maxPower = 4;
        air.bbgun.ammoGain = 1;
        box = G9.Add<ammoscript>(new GameObject("pellets"));
        box.tipus = mainscript.ammoType.bbgun;
        box.max = 100;
        box.SetIntAmmo(10);
        return air;
    }

    [Fact]
    public void LoadedGunShootsTheBreakableInItsLineAndAnEmptyOneDoesNot()
    {
        G9.Main();
        AudioClip bang = AudioClip.Create("bang", 1000, 1, 1000, false);
        weaponscript w = null;
        breakablescript crate = null;
        Engine.Build(() =>
        {
            w = Gun(mainscript.ammoType.geppityu, 30);
            w.force = 10f;
            w.shotSounds = new[] { bang };
            w.geppityu = G9.Add<geppityuscript>(w.gameObject);
            w.geppityu.w = w;
            w.geppityu.mag = new GameObject("mag");
            w.hasMag = true;
            w.ammo.SetIntAmmo(3);
            GameObject box = new GameObject("crate");
            box.transform.position = new Vector3(0f, 0f, 5f);
            box.AddComponent<BoxCollider>();
            crate = G9.Add<breakablescript>(box);
            crate.health = 5f;
            crate.noGib = true;
        });
        w.PullTrigger();
        Assert.Equal(2f, w.ammo.GetAmmo());
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<AudioSource>(), s => s.clip == bang && s.isPlaying);
        w.PullTrigger();
        Assert.Equal(2f, w.ammo.GetAmmo());
        G9.Frames(2);
        Assert.True(crate == null);

        w.ammo.SetIntAmmo(0);
        G9.Frames(60);
        w.PullTrigger();
        Assert.Equal(0f, w.ammo.GetAmmo());
        Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<AudioSource>(), s => s.clip == bang);
    }

    [Fact]
    public void ReloadFromBoxAndMagazineUnloadAndPump()
    {
        G9.Main();
        weaponscript air = null, smg = null;
        ammoscript box = null, mag = null, paint = null, can = null;
        Engine.Build(() =>
        {
            air = AirGun(2, out box);

            smg = Gun(mainscript.ammoType.geppityu, 30);
            smg.ammo.isMag = true;
            smg.geppityu = G9.Add<geppityuscript>(smg.gameObject);
            smg.geppityu.w = smg;
            smg.geppityu.mag = new GameObject("magmodel");
            smg.geppityu.magPos = smg.transform;
            smg.geppityu.magPrefab = Engine.Prefab("magazine");
            G9.Add<ammoscript>(smg.geppityu.magPrefab).isMag = true;
            G9.Add<tosaveitemscript>(smg.geppityu.magPrefab);
            mag = G9.Add<ammoscript>(new GameObject("loose magazine"));
            mag.tipus = mainscript.ammoType.geppityu;
            mag.isMag = true;
            mag.max = 30;
            mag.SetIntAmmo(25);

            paint = G9.Add<ammoscript>(new GameObject("paint"));
            can = G9.Add<ammoscript>(new GameObject("spray can"));
            paint.floatOrInt = can.floatOrInt = can.canPour = true;
            paint.max = can.max = 5f;
            paint.SetFloatAmmo(3.5f);
        });

        // The air gun loads only with its barrel broken open; closing it again pumps it.
        Assert.False(air.CanReload(box));
        air.Csoletores(45f, 0f);
        Assert.True(air.CanReload(box));
        air.Reload(box);
        Assert.Equal(1f, air.ammo.GetAmmo());
        Assert.Equal(9f, box.GetAmmo());
        Assert.False(air.CanReload(box));
        air.Csoletores(0f, 45f);
        Assert.Equal(2, air.bbgun.power);
        Assert.True(air.HasPower() && air.CanShoot());

        // A pourable can takes one unit a step.
        can.Reload(paint);
        Assert.Equal(1f, can.GetAmmo());
        Assert.Equal(2.5f, paint.GetAmmo());

        // The magazine goes in with its rounds; unloading drops a magazine holding them.
        Assert.False(smg.CanReload(box));
        Assert.True(smg.CanReload(mag));
        smg.Reload(mag);
        Assert.True(smg.hasMag);
        Assert.Equal(25f, smg.ammo.GetAmmo());
        Engine.Frame();
        Assert.True(mag == null);
        smg.Reload(null, true);
        Assert.False(smg.hasMag);
        Assert.Equal(0f, smg.ammo.GetAmmo());
        ammoscript dropped = UnityEngine.Object.FindObjectsOfType<ammoscript>().Single(a => a.name == "magazine(Clone)");
        Assert.Equal(25f, dropped.GetAmmo());
        Assert.True(savedatascript.d.toSaveStuff.ContainsValue(dropped.GetComponent<tosaveitemscript>()));
    }

    [Fact]
    public void BreakActionLoadsOnlyFullyOpenFiresOnlyClosedAndPumpsOnlyAfterAFullOpen()
    {
        G9.Main();
        weaponscript air = null;
        ammoscript box = null;
        Engine.Build(() =>
        {
            air = AirGun(3, out box);
        });
        air.Csoletores(20f, 0f);
        Assert.False(air.CanShoot() || air.CanReload(box));
        air.Csoletores(0f, 20f);
        Assert.Equal(0, air.bbgun.power);

        air.Csoletores(45f, 0f);
        air.Reload(box);
        air.PullTrigger();
        Assert.Equal(1f, air.ammo.GetAmmo());
        air.Csoletores(0f, 45f);
        air.Csoletores(45f, 0f);
        air.Csoletores(0f, 45f);
        Assert.Equal(4, air.bbgun.power);
        air.Csoletores(10f, 10f);
        Assert.True(air.CanShoot());

        // Each pull spends a pump charge; an empty gun spends it too and fires nothing.
        G9.Frames(2);
        air.PullTrigger();
        Assert.Equal(0f, air.ammo.GetAmmo());
        Assert.Equal(3, air.bbgun.power);
        G9.Frames(2);
        air.PullTrigger();
        Assert.Equal(0f, air.ammo.GetAmmo());
        Assert.Equal(2, air.bbgun.power);
    }

    [Fact]
    public void ReloadRefusesItselfAndEmptySourcesAndMagazineGunsTradeOnlyWholeMagazines()
    {
        G9.Main();
        weaponscript pistol = null, smg = null;
        ammoscript box = null;
        Engine.Build(() =>
        {
            pistol = Gun(mainscript.ammoType.geppityu, 6);
            smg = Gun(mainscript.ammoType.geppityu, 30);
            smg.geppityu = G9.Add<geppityuscript>(smg.gameObject);
            smg.geppityu.w = smg;
            smg.geppityu.mag = new GameObject("mag");
            smg.hasMag = true;
            smg.ammo.SetIntAmmo(10);
            box = G9.Add<ammoscript>(new GameObject("rounds"));
            box.tipus = mainscript.ammoType.geppityu;
            box.max = 50;
            box.SetIntAmmo(20);
        });
        Assert.False(pistol.CanReload(pistol.ammo));
        Assert.False(smg.CanReload(box));
        Assert.False(box.CanReload(smg.ammo));
        Assert.False(smg.CanUnload(box));

        pistol.Reload(box);
        Assert.Equal(6f, pistol.ammo.GetAmmo());
        Assert.Equal(14f, box.GetAmmo());
        pistol.PullTrigger();
        Assert.Equal(5f, pistol.ammo.GetAmmo());
        box.Decrease(30f, true);
        Assert.Equal(0f, box.GetAmmo());
        Assert.False(pistol.CanReload(box));

        // Unloaded into the box, the pistol then only clicks.
        Assert.True(pistol.CanUnload(box) && box.CanReload(pistol.ammo));
        pistol.Reload(box, true);
        Assert.Equal(0f, pistol.ammo.GetAmmo());
        Assert.Equal(5f, box.GetAmmo());
        G9.Frames(2);
        pistol.PullTrigger();
        Assert.Equal(0f, pistol.ammo.GetAmmo());
    }

    [Fact]
    public void HardHitBreaksIntoReducedGibsRemovedFromSaveAndDebrisExpires()
    {
        G9.Main();
        settingsscript.s.S.BReducedGibs = true;
        breakablescript crate = null;
        tosaveitemscript saved = null;
        Engine.Build(() =>
        {
            GameObject box = new GameObject("crate");
            crate = G9.Add<breakablescript>(box);
            crate.health = 40f;
            crate.Gib = Engine.Prefab("gib");
            crate.reducedGib = Engine.Prefab("small gib");
            G9.Add<gibscript>(crate.reducedGib).life = 1f;
            crate.reducedGib.AddComponent<BoxCollider>();
            saved = G9.Add<tosaveitemscript>(box);
        });
        saved.FStart();
        int id = saved.idInSave;
        Engine.Frame();
        Rigidbody slow = new GameObject("slow").AddComponent<Rigidbody>(), fast = new GameObject("fast").AddComponent<Rigidbody>();
        slow.mass = fast.mass = 10f;
        slow.velocity = Vector3.forward * 10f;
        fast.velocity = Vector3.forward * 20f;
        crate.TryBreak(slow);
        Assert.False(crate.destroyed);
        crate.TryBreak(fast);
        Engine.Frame();
        Assert.True(crate == null);
        Assert.False(savedatascript.d.toSaveStuff.ContainsKey(id));
        gibscript gib = UnityEngine.Object.FindObjectOfType<gibscript>();
        Assert.Equal("small gib(Clone)", gib.name);
        G9.Frames(49);
        Assert.False(gib.GetComponent<BoxCollider>().enabled);
        G9.Frames(5);
        Assert.True(gib == null);
    }
}
