using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Issue 20: the item table's items in a new game, used through the bound keys and the game's own calls.
public class ItemTests
{
    readonly fpscontroller p;

    public ItemTests()
    {
        Engine.Reset();
        Scenes.Register();
        SceneManager.LoadScene("SceneNewRandom");
        Frames(2);
        p = mainscript.M.player;
        for (int i = 0; i < 300 && p.RB.isKinematic; i++) Engine.Frame();
        Frames(25);
    }

    static void Frames(int n)
    {
        for (int i = 0; i < n; i++) Engine.Frame();
    }

    static void Key(inputscript.IN k, bool held)
    {
        settingsscript.key key = settingsscript.s.S.inputs[(int)k].keys[0];
        if (string.IsNullOrEmpty(key.inputAxis)) Input.SetKey(key.keyCode, held);
        else Input.SetAxis(key.inputAxis, held ? 1f : 0f);
    }

    static void Press(inputscript.IN k, int frames = 1)
    {
        Key(k, true);
        Frames(frames);
        Key(k, false);
        Frames(1);
    }

    /// <summary>An item of the table, by its name, spawned and started.</summary>
    public static GameObject Spawn(string name, Vector3 at)
    {
        GameObject g = Object.Instantiate(itemdatabase.d.items[newRandomStuffSpawnScript.SelectItem(name, true)], at, Quaternion.identity);
        g.GetComponent<tosaveitemscript>().FStart();
        return g;
    }

    Vector3 Ahead(float d = 1.5f) => p.Cam.transform.position + p.Cam.transform.forward * d;

    /// <summary>Turns the body and tilts the head toward a point, as the mouse does.</summary>
    void Look(Vector3 at)
    {
        Vector3 d = at - p.Cam.transform.position;
        p.transform.rotation = Quaternion.LookRotation(new Vector3(d.x, 0f, d.z));
        p.FyRot = -(float)System.Math.Atan2(d.y, new Vector2(d.x, d.z).magnitude) * Mathf.Rad2Deg;
        Frames(1);
    }

    /// <summary>An item of the table put in front of the eyes and picked up with the key.</summary>
    T Hold<T>(string name) where T : Component
    {
        GameObject g = Spawn(name, Ahead());
        Look(g.transform.position);
        Key(inputscript.IN.pickup, true);
        Frames(3);
        Key(inputscript.IN.pickup, false);
        Frames(2);
        Assert.Same(g.GetComponent<pickupable>(), p.pickedUp);
        return g.GetComponent<T>();
    }

    [Fact]
    public void PartGoesIntoTheCratesSlotWithTheMountKeyAndOutAgainAndStorageLocksAnItemTillPickedUp()
    {
        settingsscript.s.S.IPhysicsLock = 1;
        mainscript.M.mountLayerMask = ~0; // TODO i18
        GameObject crate = Spawn("slotcrate", Ahead(2f));
        GameObject can = Spawn("cannedfood", crate.transform.position + Vector3.up);
        Frames(100);
        partslotscript slot = crate.GetComponentInChildren<partslotscript>();
        partscript part = Hold<partscript>("part");
        Look(slot.transform.position);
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
        p.Drop();
        Look(food.transform.position);
        Press(inputscript.IN.pickup);
        Assert.False(food.isPhyslocked);
        Assert.Null(food.transform.parent);
    }

    [Fact]
    public void SprayingAPartTurnsItToThePaintsColourAndUsesPaintAndTheBrushLowersItsWear()
    {
        partconditionscript part = Spawn("part", Ahead(2f)).GetComponent<partconditionscript>();
        Frames(50);
        sprayscript spray = Hold<sprayscript>("spraycan");
        spray.ammo.SetFloatAmmo(1f); // a full can: the count is not kept on a prefab
        Press(inputscript.IN.recenter);
        Look(part.transform.position);
        Key(inputscript.IN.lmb, true);
        Frames(30);
        Key(inputscript.IN.lmb, false);
        Assert.True(part.color.b > 0.9f && part.color.r < 0.1f);
        Assert.InRange(spray.ammo.GetAmmo(), 0.01f, 0.99f);

        part.state = 4;
        drotkefescript brush = Spawn("wirebrush", p.transform.position + Vector3.right * 3f).GetComponent<drotkefescript>();
        // used with the camera as its head: the player's ghostHead (fpscontroller passes it) stays at the feet
        for (int i = 0; i < 10; i++) { brush.Use(p.Cam.transform, p.Th, p.Cam.transform); Frames(1); }
        Assert.InRange(part.state, 0, 3);
        Assert.True(brush.ownCondition.state > 0);
    }
}
