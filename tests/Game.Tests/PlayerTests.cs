/*
 * Plays the player in the game scene through bound keys, mouse axes and the survival calls, and
 * checks movement, looking, ducking, items, body sounds, screenshots, death, sleep, the HUD,
 * needs, mass and eating. Each test starts with Game() and then steps frames with the Play
 * helpers. Flat and InFront are shared helpers. Some tests set the survival mode or a settings
 * flag, and the scroll test restores the flag it changed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Play;

// The player in the game scene, driven through the bound keys as a player presses them.
public class PlayerTests
{
    /// <summary>
    /// Horizontal distance with height ignored, so jumps and ducking do not count as travel: for
    /// example, (3,7,4) against the origin gives 5.
    /// </summary>
    static float Flat(Vector3 a, Vector3 b) => new Vector2(a.x - b.x, a.z - b.z).magnitude;

    // An item of the item table, put in front of the player's eyes.
    static pickupable InFront()
    {
        GameObject g = Spawn("item0", Ahead());
        Frames(1);
        return g.GetComponent<pickupable>();
    }

    [Fact]
    public void WalkRunJumpAndCrouch()
    {
        fpscontroller p = Game();
        Vector3 a = p.transform.position;
        Key(inputscript.IN.forward, true);
        Frames(50);
        // The walked distance is kept so that the 50 frames of running can be required to cover
        // over 1.3 times as much.
        float walk = Flat(p.transform.position, a);
        Assert.True(Vector3.Dot(p.transform.position - a, p.transform.forward) > 1f);
        Key(inputscript.IN.run, true);
        a = p.transform.position;
        Frames(50);
        Assert.True(Flat(p.transform.position, a) > walk * 1.3f);
        Key(inputscript.IN.run, false);
        Key(inputscript.IN.forward, false);
        Frames(20);

        Press(inputscript.IN.jump);
        Assert.True(p.RB.velocity.y > 1f);
        Frames(60);
        // Head height above the body is taken standing, 60 frames after the jump, as the reference
        // for ducking and standing up again.
        float head = p.Th.position.y - p.transform.position.y;
        Key(inputscript.IN.duck, true);
        Frames(30);
        Assert.True(p.duckValue <= p.ctrlDuckValue);
        Assert.True(p.Th.position.y - p.transform.position.y < head - 0.2f);
        // crouched, the body still stands on the ground and walks
        a = p.transform.position;
        Key(inputscript.IN.forward, true);
        Frames(50);
        Assert.True(p.grounded.sensed);
        Assert.True(Flat(p.transform.position, a) > 1f);
        // let go, the head rises back to standing height
        Key(inputscript.IN.forward, false);
        Key(inputscript.IN.duck, false);
        Frames(60);
        Assert.Equal(1f, p.duckValue);
        Assert.True(p.Th.position.y - p.transform.position.y > head - 0.05f);
    }

    [Fact]
    public void WithTheScrollInvertedScrollingUpDucks()
    {
        fpscontroller p = Game();
        // The inversion is set back afterwards because the settings object is static and shared
        // with the other tests.
        settingsscript.s.S.BInvertMouseSensZ = true;
        Key(inputscript.IN.scroll, true);
        Frames(5);
        Key(inputscript.IN.scroll, false);
        settingsscript.s.S.BInvertMouseSensZ = false;
        Assert.True(p.duckValue < 0.9f);
    }

    [Fact]
    public void MouseTurnsTheBodyAndTiltsTheHeadUpToItsLimit()
    {
        fpscontroller p = Game();
        float yaw = p.transform.eulerAngles.y;
        settingsscript.key lookX = settingsscript.s.S.inputs[(int)inputscript.IN.lookX].keys[0];
        settingsscript.key lookY = settingsscript.s.S.inputs[(int)inputscript.IN.lookY].keys[0];
        Input.SetAxis(lookX.inputAxis, 2f);
        Frames(5);
        Input.SetAxis(lookX.inputAxis, 0f);
        // A look axis of 2 held for 5 frames must turn the body's yaw by over 5 degrees, measured
        // by DeltaAngle so a wrap past 360 still counts.
        Assert.True(Mathf.Abs(Mathf.DeltaAngle(yaw, p.transform.eulerAngles.y)) > 5f);
        // A large pitch input held for 30 frames drives the head into its limit, about 89 degrees
        // either way, on both FyRot and the head's local x angle.
        Input.SetAxis(lookY.inputAxis, 50f);
        Frames(30);
        Input.SetAxis(lookY.inputAxis, 0f);
        Assert.Equal(89f, Mathf.Abs(p.FyRot), 3);
        Assert.Equal(89f, Mathf.Abs(Mathf.DeltaAngle(0f, p.Th.localEulerAngles.x)), 1);
    }

    [Fact]
    public void PickUpCarryThrowStoreAndTakeOut()
    {
        fpscontroller p = Game();
        pickupable item = InFront();
        Key(inputscript.IN.pickup, true);
        Frames(3);
        // The picked-up item also takes the selected inventory slot.
        Assert.Same(item, p.pickedUp);
        Assert.Same(item, p.inventory[p.selectedInv]);
        Frames(20);
        Assert.True((item.transform.position - p.TpickedUpParent.position).magnitude < 0.5f);
        Key(inputscript.IN.pickup, false);
        Frames(1);
        // Switching to slot 2 hides the carried item and empties the hand; slot 1 brings the same
        // item back active.
        Press(inputscript.IN.i2);
        Assert.Null(p.pickedUp);
        Assert.False(item.gameObject.activeInHierarchy);
        Press(inputscript.IN.i1);
        Assert.Same(item, p.pickedUp);
        Assert.True(item.gameObject.activeInHierarchy);

        // a longer hold throws harder
        float[] speed = new float[2];
        for (int n = 0; n < 2; n++)
        {
            // On the second pass the thrown item was already destroyed, so a fresh one is spawned
            // and picked up with a short 3-frame press before the throw is charged.
            if (p.pickedUp == null) { item = InFront(); Key(inputscript.IN.pickup, true); Frames(3); Key(inputscript.IN.pickup, false); Frames(2); }
            Key(inputscript.IN.pickup, true);
            // The charge is 8 frames on the first pass and 25 on the second, and the item's speed
            // is read 2 frames after release.
            Frames(n == 0 ? 8 : 25);
            Key(inputscript.IN.pickup, false);
            Frames(2);
            Assert.Null(p.pickedUp);
            speed[n] = item.RB.velocity.magnitude;
            Object.Destroy(item.gameObject);
        }
        Assert.True(speed[1] > speed[0]);
    }

    [Fact]
    public void TheBodyKeyBurpsFartsAndShitsByItsRatiosAndEachSoundEnds()
    {
        fpscontroller p = Game();
        survivalscript s = p.survival;
        // A one-sample silent clip is put on both sources before each press, so any clip change
        // after the press shows which sound played. Resetting shit to its maximum each loop lets a
        // lower value mark a shit.
        AudioClip none = AudioClip.Create("none", 1, 1, 44100, false);
        int burps = 0, farts = 0, shits = 0;
        for (int i = 0; i < 200; i++)
        {
            s.shit = s.maxShit;
            p.SBurp.clip = p.SFart.clip = none;
            Press(inputscript.IN.burp);
            Assert.False(p.SBurp.isPlaying || p.SFart.isPlaying);
            if (s.shit < s.maxShit) shits++;
            else if (p.SFart.clip != none) farts++;
            else if (p.SBurp.clip != none) burps++;
        }
        // Over 200 presses, burps must fall between 75 and 125, and shits must outnumber farts.
        Assert.InRange(burps, 75, 125);
        Assert.True(farts > 0 && shits > farts && burps + farts + shits == 200);
    }

    [Fact]
    public void TheScreenshot3DKeyWritesTheImageAndItsDepthImage()
    {
        fpscontroller p = Game();
        Press(inputscript.IN.screenshot3D, 5);
        // The file name is built from the save path and the screenshot's sdate; both the image and
        // its _depth companion must exist.
        string shot = pathscript.path() + "/Screenshots/TLDscrnsht_" + p.screenshot.sdate;
        Assert.True(System.IO.File.Exists(shot + ".png") && System.IO.File.Exists(shot + "_depth.png"));
        Assert.False(p.screenshot.ps.enabled);
    }

    [Fact]
    public void DamageKillsTheSinglePlayerAndReturnsToTheMenuAndAHardLandingHurts()
    {
        fpscontroller p = Game();
        // The instant 30 takes hp to 70 at once. The gradual 20 has arrived after 250 frames,
        // leaving 50.
        p.survival.DamageInstant(30f, true);
        Assert.Equal(70f, p.survival.hp);
        p.survival.Damage(20f, true);
        Frames(250);
        Assert.Equal(50f, p.survival.hp, 1);

        // A 30 m drop must kill within 200 frames through the landing.
        p.transform.position += Vector3.up * 30f;
        for (int i = 0; i < 200 && !p.died; i++) Engine.Frame();
        Assert.True(p.died);
        p.Revive();
        Frames(5);
        Assert.False(p.died);
        Assert.Equal(p.survival.maxHp, p.survival.hp);

        // Damage of 150 kills and sets the scene's died flag. 50 * 15 frames, which is 15 s at the
        // 0.02 s frame time, must end in the menu scene.
        p.survival.DamageInstant(150f, true);
        Assert.True(p.died && mainscript.M.died);
        Frames(50 * 15);
        Assert.Equal("SceneMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void HoldingSleepPutsThePlayerToSleepTimeRunsFasterAndThePlayerWakes()
    {
        fpscontroller p = Game();
        mainscript M = mainscript.M;
        // Sixty-five frames of 1 s each pass game time quickly before the frame time goes back to
        // 0.02 and the sleep key is held.
        Engine.FrameTime = 1f;
        Frames(65);
        Engine.FrameTime = 0.02f;
        Key(inputscript.IN.sleep, true);
        for (int i = 0; i < 500 && !M.sleeping; i++) Engine.Frame();
        Key(inputscript.IN.sleep, false);
        Assert.True(M.sleeping);
        Frames(2);
        // While asleep time runs at twice the normal scale; the loop runs up to 2000 frames until
        // waking, after which the scale is 1 again.
        Assert.Equal(2f, Time.timeScale);
        for (int i = 0; i < 2000 && M.sleeping; i++) Engine.Frame();
        Assert.False(M.sleeping);
        Frames(2);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void TheHudShowsTheSurvivalValuesAndTheBoundKeys()
    {
        fpscontroller p = Game();
        mainscript.M.GSettings.survival = 1; // the needs hold still while read (the kept game mode file may say on)
        p.survival.hp = 61f; p.survival.food = 42f; p.survival.water = 33f; p.survival.shit = 12f;
        Frames(1);
        menuhandler menu = mainscript.M.menu;
        Assert.Equal(p.survival.hp, menu.SHp.value);
        Assert.Equal(p.survival.food, menu.SFood.value);
        Assert.Equal(p.survival.water, menu.SWater.value);
        Assert.Equal(p.survival.shit, menu.SShit.value);
        InFront();
        Frames(2);
        Assert.True(menu.GPickup.activeSelf);
        // The pickup hint shown for an item in front begins with the pickup key's bound name in
        // brackets.
        Assert.StartsWith(" [" + settingsscript.s.S.inputs[(int)inputscript.IN.pickup].GetName() + "]: ", menu.TextPickup.text);
    }

    [Fact]
    public void PendingAmountsArriveAtTheDigestSpeedAndStopAtTheirMaximum()
    {
        fpscontroller p = Game();
        survivalscript s = p.survival;
        mainscript.M.GSettings.survival = 1;
        s.food = 90f; s.hp = 80f; s.water = 50f;
        float bladder = p.bladder.F.GetAmount();
        // Eating 30 at food 90 arrives gradually: 95 after 50 frames, then maxFood after 250 more,
        // with the pending toEat dropped to 0 once food is full.
        s.Eat(30f, 0f, 0f, 0f);
        s.Drink(0.4f);
        Frames(50);
        Assert.Equal(95f, s.food, 1);
        // Drinking 0.4 moves 0.4 times waterToPiss into the bladder within the 50 frames.
        Assert.Equal(bladder + 0.4f * s.waterToPiss, p.bladder.F.GetAmount(), 3);
        Frames(250);
        Assert.Equal(s.maxFood, s.food, 1);
        Assert.Equal(0f, s.toEat, 3);

        // Instant healing of 50 from below full stops at maxHp. Gradual healing also stops there,
        // and its pending toHp runs down to 0.
        s.HealInstant(50f, true);
        Assert.Equal(s.maxHp, s.hp);
        s.hp = 80f;
        s.Heal(50f, true);
        Frames(500);
        Assert.Equal(s.maxHp, s.hp);
        Assert.Equal(0f, s.toHp, 3);
    }

    [Fact]
    public void SurvivalOffKeepsTheNeedsAndSkipsUnforcedChangesAndOnTheyRunDownAndStarvingHurts()
    {
        fpscontroller p = Game();
        survivalscript s = p.survival;
        mainscript.M.GSettings.survival = 1;
        s.food = 50f; s.water = 50f; s.hp = 50f;
        // Unforced changes are skipped with survival at 1, so all three needs stay at 50 through
        // 100 frames.
        s.Damage(10f, false); s.DamageInstant(10f, false); s.Heal(10f, false); s.HealInstant(10f, false);
        Frames(100);
        Assert.Equal((50f, 50f, 50f), (s.food, s.water, s.hp));
        // Forced, 10 of damage and 5 of healing leave 50 - 10 + 5 = 45.
        s.DamageInstant(10f, true);
        s.Heal(5f, true);
        Frames(100);
        Assert.Equal(45f, s.hp, 3);

        // With survival at 2 and food at 0, food stays at 0 and never goes negative. Over 100
        // frames of 0.02 s, or 2 s, water drops by 2 * waterLoss and hp by 2 * starveDamage.
        mainscript.M.GSettings.survival = 2;
        s.food = 0f;
        Frames(100);
        Assert.Equal(0f, s.food);
        Assert.Equal(50f - 2f * s.waterLoss, s.water, 2);
        Assert.Equal(45f - 2f * s.starveDamage, s.hp, 2);
    }

    [Fact]
    public void HpReachingZeroKillsOnceAndTheDeadNeedNothing()
    {
        fpscontroller p = Game();
        survivalscript s = p.survival;
        s.DamageInstant(100f, true);
        Assert.True(p.died);
        p.Revive();
        // The loop waits out godModeTillGrounded after the revive, so the next damage counts.
        for (int i = 0; i < 100 && p.godModeTillGrounded; i++) Engine.Frame();
        // A high digest speed lets the pending 150 of damage arrive within 60 frames, and hp stops
        // at 0 rather than going negative.
        s.digestSpeed = 100f;
        s.Damage(150f, true);
        Frames(60);
        Assert.True(p.died);
        Assert.Equal(0f, s.hp);

        float died = mainscript.M.deathTime, food = s.food;
        Frames(50);
        s.DamageInstant(10f, true);
        // Later damage does not kill again: deathTime keeps its value, hp stays 0, and food is not
        // used up while dead.
        Assert.Equal(died, mainscript.M.deathTime);
        Assert.Equal((0f, food), (s.hp, s.food));
    }

    [Fact]
    public void MassAddsWhatHangsInItWithoutABodyAndAHeldItemWeighsOneTillDropped()
    {
        fpscontroller p = Game();
        pickupable item = InFront();
        item.mass.mass = 5f;
        massScript Hang(string n, float mass, Transform parent, bool body = false)
        {
            GameObject g = new GameObject(n);
            g.transform.SetParent(parent, false);
            if (body) g.AddComponent<Rigidbody>();
            massScript m = g.AddComponent<massScript>();
            m.mass = mass;
            return m;
        }
        massScript mounted = Hang("mounted", 2f, item.transform);
        Transform box = new GameObject("box").transform;
        box.SetParent(item.transform, false);
        Hang("stored", 3f, box);
        Hang("loose", 100f, item.transform, true);
        mounted.Upd();
        // The item's body mass adds up 5 of its own, 2 mounted and 3 stored one level deeper, for
        // 10. The 100 on a child with its own Rigidbody is left out.
        Assert.Equal(10f, item.RB.mass);

        Key(inputscript.IN.pickup, true);
        Frames(3);
        Key(inputscript.IN.pickup, false);
        Frames(2);
        Assert.Same(item, p.pickedUp);
        mounted.Upd();
        // While held, the item's body weighs 1; thrown by the 8-frame press, it goes back to 10.
        Assert.Equal(1f, item.RB.mass);
        Press(inputscript.IN.pickup, 8);
        Assert.Null(p.pickedUp);
        Assert.Equal(10f, item.RB.mass);

        // A second AddRB returns false because the mounted part already has a body. While it does,
        // its 2 leaves the item's Mass() at 8, and after removal, a frame later, the total is 10
        // again.
        Assert.True(mounted.AddRB());
        Assert.Equal(2f, mounted.RB.mass);
        Assert.False(mounted.AddRB());
        Assert.Equal(8f, item.mass.Mass());
        mounted.RemoveRB();
        Frames(1);
        Assert.Null(mounted.GetComponent<Rigidbody>());
        Assert.Equal(10f, item.mass.Mass());
    }

    // A gun held in the right hand, looking steeply down, does not push the player
    [Fact]
    public void AGunInTheRightHandLookingSteeplyDownLeavesThePlayerWhereHeStands()
    {
        fpscontroller p = Game();
        pickupable gun = Hold<pickupable>("gun");
        Press(inputscript.IN.recenter);
        Assert.Same(gun, p.inHandP);
        Look(p.Cam.transform.position + p.transform.forward + Vector3.down * 2.14f); // 65 degrees down
        Vector3 a = p.transform.position;
        Frames(100);
        // Over 100 frames, the player may drift at most 5 cm horizontally.
        Assert.True(Flat(p.transform.position, a) < 0.05f);
    }

    // The canned food's three bites give its food once and the finished can is gone; drinking from the
    // canister gives the water it loses
    [Fact]
    public void TheCannedFoodGivesItsFoodOnceAndTheCanisterTheWaterItLoses()
    {
        fpscontroller p = Game();
        survivalscript s = p.survival;
        mainscript.M.GSettings.survival = 1;
        s.food = 50f;
        ediblescript food = Hold<ediblescript>("cannedfood");
        // Five presses are more than the can's three bites. Food must still rise by foodValue
        // once, and the finished can must be destroyed, which Unity's == reports as null, with
        // nothing left held.
        for (int i = 0; i < 5; i++) Press(inputscript.IN.lmb);
        Frames(400);
        Assert.Equal(50f + food.foodValue, s.food, 2);
        Assert.True(food == null && p.pickedUp == null);

        s.water = 50f;
        tankscript can = Hold<tankscript>("canister");
        float full = can.F.GetAmount();
        // Holding the use button for 100 frames drinks; the canister must lose over 5, and water
        // must gain exactly what it lost.
        Press(inputscript.IN.lmb, 100);
        Frames(200);
        Assert.True(full - can.F.GetAmount() > 5f);
        Assert.Equal(50f + full - can.F.GetAmount(), s.water, 2);

        s.water = s.maxWater; // with full water, the bladder gains what he drinks, once
        float bladder = p.bladder.F.GetAmount(), left = can.F.GetAmount();
        Press(inputscript.IN.lmb, 50);
        Frames(200);
        Assert.True(left - can.F.GetAmount() > 1f);
        // With water already full, what the canister loses goes to the bladder, within 0.01.
        Assert.Equal(left - can.F.GetAmount(), p.bladder.F.GetAmount() - bladder, 2);
        Assert.Empty(Engine.Errors);
    }
}
