using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Play;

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

// Issues 9 and 20: the item table's guns, ammunition and breakable crate in a new game.
public class WeaponTests
{
    readonly fpscontroller p = Game();

    [Fact]
    public void TheGunFiresWithTheTriggerKeyBreaksTheCrateInItsLineAndTheReloadKeyLoadsItsMagazineButEmptyItDoesNotFire()
    {
        // the ammo box (full, as loot spawns it) fills the magazine with the use key
        ammoscript mag = Spawn("magazine", Ahead(1.5f) + p.transform.right).GetComponent<ammoscript>();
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
        Press(inputscript.IN.lmb);
        Assert.Equal(0f, gun.ammo.GetAmmo());
        Assert.False(crate.destroyed);

        Look(mag.transform.position);
        Press(inputscript.IN.reload);
        Assert.Equal(30f, gun.ammo.GetAmmo());
        Assert.True(gun.hasMag);
        Look(crate.transform.position + Vector3.up * 0.4f);
        Press(inputscript.IN.lmb);
        Assert.Equal(29f, gun.ammo.GetAmmo());
        Assert.True(crate == null);
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<gibscript>(), g => g.name == "gib(Clone)");
    }
}
