/*
 * Drives the game scene through Play's helpers and checks its creatures: the fedo enemy chasing,
 * hurting and dying, the rabbit's sensors hearing and seeing stimuli, rabbits fleeing threats and
 * heading for food, spawning from the developer panel, and creatures coming back from a save. Each
 * test starts a game with Game(), directly or through Rabbit(), then steps it with Frames and
 * asserts on positions, flags and health. Rabbit and Source build a lone rabbit and a stimulus
 * source, and Gun and Fire load a gun and shoot it. Most tests end by asserting that Engine.Errors
 * is empty.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

// The enemy, senses, rabbits and spawners of the game scene.
public class CreatureTests
{
    // The scene's rabbit, put down facing +z a hundred metres from the player, out of reach of its stimuli.
    static aiscript Rabbit()
    {
        fpscontroller p = Game();
        // The offset is along world -z, not the player's facing; starting 1000 m up lets the ray
        // come down onto the terrain there, so ground.point is on its surface.
        Physics.Raycast(p.transform.position + new Vector3(0f, 1000f, -100f), Vector3.down, out RaycastHit ground);
        // The scene's aispawn prefab is put 0.3 m above the ground so it drops onto it;
        // Quaternion.identity is what makes it face +z.
        GameObject g = UnityEngine.Object.Instantiate(UnityEngine.Object.FindObjectOfType<aispawn>().prefab, ground.point + Vector3.up * 0.3f, Quaternion.identity);
        // FStart is called by hand after Instantiate, as for every object this file instantiates
        // itself.
        g.GetComponent<tosaveitemscript>().FStart();
        Frames(40);
        return g.GetComponent<aiscript>();
    }

    // A source of one stimulus, seen (or smelled, for a smell) where it is.
    static stimul Source(Vector3 at, stimulType t, float strength)
    {
        stimulscript st = new GameObject("Source").AddComponent<stimulscript>();
        st.transform.position = at;
        // Only a smell source is flagged smell and left unseen; every other type is visible.
        st.visible = t != stimulType.smell;
        st.smell = t == stimulType.smell;
        st.stimuls.Add(new stimul(at, t, strength));
        return st.stimuls[0];
    }

    [Fact]
    public void TheEnemyThatSeesThePlayerChasesAndHurtsItButNotWithPeacefulEnemies()
    {
        // Runs once per setting, each pass on a fresh game: with 1 the enemy must chase and hurt
        // the player, with 2 it must do neither.
        for (int peaceful = 1; peaceful <= 2; peaceful++)
        {
            fpscontroller p = Game();
            mainscript.M.GSettings.peacefulEnemies = peaceful; // as the game mode menu's switch sets it
            // Takes the fedo from the item table and checks it is the same prefab fedospawnscript
            // spawns, so the test covers the enemy the world uses.
            GameObject fedo = itemdatabase.d.items[newRandomStuffSpawnScript.SelectItem("fedo", true)];
            Assert.Same(fedo, UnityEngine.Object.FindObjectOfType<fedospawnscript>().prefab);
            // 4 m ahead of the player and 1 m up, turned by LookRotation(-forward) to face him.
            Vector3 at = p.transform.position + p.transform.forward * 4f + Vector3.up;
            newAiScript ai = UnityEngine.Object.Instantiate(fedo, at, Quaternion.LookRotation(-p.transform.forward)).GetComponent<newAiScript>();
            ai.GetComponent<tosaveitemscript>().FStart();
            Frames(150);
            Assert.Equal(peaceful == 1, ai.isChasing);
            // hp and toHp are summed, so a total under 100 means the player took damage.
            Assert.Equal(peaceful == 1, p.survival.hp + p.survival.toHp < 100f);
            // A shot of 60 must kill it outright: ragdoll colliders on, the main collider off and
            // the ragdoll's bodies no longer kinematic.
            ai.breakable.TryBreakShoot(60f, Vector3.back);
            Assert.True(ai.died && ai.ragdol.ragdollColliders[0].enabled && !ai.col.enabled);
            Assert.False(ai.ragdol.ragdollColliders[0].GetComponent<Rigidbody>().isKinematic);
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void ASoundIsHeardWithinRangeAllRoundAndNotWithoutEars()
    {
        aiscript r = Rabbit();
        mainscript.M.AIDisable = true; // the developer panel's switch: the senses alone
        sensorScript s = r.senses.sensors[0];
        Vector3 o = r.transform.position, f = r.transform.forward;
        AudioClip clip = AudioClip.Create("shot", 44100, 1, 44100, false);
        // Three sounds: 0.7 at 6 m ahead, 1 at 30 m ahead and 1 at 5 m behind; the expected
        // strengths {0.7, 1} are the 6 m one and the one behind, so 30 m is out of range and
        // direction does not matter.
        mainscript.PlayClipAtPoint(clip, o + f * 6f, 0.7f);
        mainscript.PlayClipAtPoint(clip, o + f * 30f, 1f);
        mainscript.PlayClipAtPoint(clip, o - f * 5f, 1f);
        Frames(1);
        s.Scan();
        Assert.Equal(new[] { 0.7f, 1f }, s.stimuls.Select(h => h.strength));
        Assert.All(s.stimuls, h => Assert.Equal(stimulType.sound, h.tipus));
        // The first entry must lie within 1 cm of the nearer source ahead.
        Assert.True(Vector3.Distance(o + f * 6f, s.stimuls[0].pos) < 0.01f);

        // After LooseEars the same scan finds nothing, though the clips were played the same way.
        r.senses.LooseEars();
        s.Scan();
        Assert.Empty(s.stimuls);
        Assert.False(r.senses.hasEars);
        // a sound louder than 1 carries further than one of 1
        AudioSource one = mainscript.PlayClipAtPoint(clip, o, 1f).GetComponent<AudioSource>();
        AudioSource loud = mainscript.PlayClipAtPoint(clip, o, 1.2f).GetComponent<AudioSource>();
        Assert.True(loud.maxDistance > one.maxDistance);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ASavedRabbitTumbleweedAndCrateComeBackFromTheSaveAsThemselvesWithTheRabbitsSizeAndHealth()
    {
        fpscontroller p = Game();
        // Places a prefab 3 m along world z and 1 m up from the player, at x of -2, 0 or 2 so the
        // three stand apart.
        GameObject Put(GameObject prefab, float x)
        {
            GameObject g = UnityEngine.Object.Instantiate(prefab, p.transform.position + new Vector3(x, 1f, 3f), Quaternion.identity);
            g.GetComponent<tosaveitemscript>().FStart();
            return g;
        }
        nyulscript rabbit = Put(UnityEngine.Object.FindObjectOfType<aispawn>().prefab, -2f).GetComponent<nyulscript>();
        GameObject weed = Put(UnityEngine.Object.FindObjectOfType<thumbleweedMain>().prefab, 0f);
        GameObject crate = Put(itemdatabase.d.items[newRandomStuffSpawnScript.SelectItem("devcrate", true)], 2f);
        Frames(2);
        // Size 1.25, a shot of 1, lost ears and death give the rabbit the state the load must
        // restore; the asserts below check each.
        rabbit.SetBasedOnSize(1.25f);
        rabbit.breakable.TryBreakShoot(1f, Vector3.forward);
        rabbit.senses.LooseEars();
        rabbit.AI.Die(true);
        // The idInSave keys are taken before saving so the reloaded objects can be found by the
        // same keys in toSaveStuff.
        int[] keys = new[] { rabbit.gameObject, weed, crate }.Select(o => o.GetComponent<tosaveitemscript>().idInSave).ToArray();
        mainscript.M.menu.saveScreen.Save(new Texture2D(320, 180), "creatures");
        // Goes to the main menu and loads the named save, three frames each, as a player would.
        mainscript.M.menu.PressedMainMenu();
        Frames(3);
        mainmenuscript.mainmenu.PressedLoadGame("creatures");
        Frames(3);

        tosaveitemscript[] back = keys.Select(k => savedatascript.d.toSaveStuff[k]).ToArray();
        Assert.Equal(new[] { "rabbit(Clone)", "tumbleweed(Clone)", "devcrate(Clone)" }, back.Select(t => t.name));
        nyulscript r = back[0].nyul;
        Assert.Equal(1.25f, r.size);
        // Size 1.25 shows as a localScale of 1.25 on every axis.
        Assert.Equal(Vector3.one * 1.25f, r.transform.localScale);
        Assert.Equal(11.5f, r.breakable.shootHealth);
        // Ears and life stay lost while the eyes, never touched, remain.
        Assert.False(r.senses.hasEars || r.senses.alive);
        Assert.True(r.senses.hasEyes);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheDeveloperPanelsButtonsSpawnCreaturesOnTheGroundNearThePlayerAndStoppedSpawningWaits()
    {
        fpscontroller p = Game();
        kaposztaleves panel = mainscript.M.menu.Kaposztaleves;
        // Stops the scene's spawner so only the panel's creatures exist; the last check shows it
        // stays stopped for 100 frames.
        UnityEngine.Object.FindObjectOfType<aispawn>().STOP();
        // Finds spawned creatures by the clone name, n plus (Clone), across every transform in the
        // scene.
        Func<string, GameObject[]> spawned = n => UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(o => o.name == n + "(Clone)").ToArray();
        panel.ForceSpawnAI();
        panel.ForceSpawnFedo();
        Assert.Single(spawned("fedo"));
        Assert.Single(spawned("rabbit"));
        foreach (GameObject o in spawned("rabbit").Concat(spawned("fedo")))
        {
            Vector3 d = o.transform.position - p.transform.position;
            // Horizontal distance only: the xz part of the offset must be 20 to 80 m.
            Assert.InRange(new Vector2(d.x, d.z).magnitude, 20f, 80f);
            // The creature must be within 2 m above a collider whose name starts with Terrain.
            Assert.True(Physics.Raycast(o.transform.position, Vector3.down, out RaycastHit ground, 2f));
            Assert.StartsWith("Terrain", ground.collider.name);
        }
        Frames(100);
        Assert.Single(spawned("rabbit"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ARabbitFleesAThreatThenGoesTowardFoodAndStopsWhenDead()
    {
        aiscript ai = Rabbit();
        Vector3 o = ai.transform.position;
        // Threat 15 m ahead on +z with strength 1, smell 10 m to +x with strength 1.5.
        Source(o + new Vector3(0f, 0f, 15f), stimulType.threat, 1f);
        Source(o + new Vector3(10f, 0f, 0f), stimulType.smell, 1.5f);
        Frames(10);
        Vector3 a = ai.transform.position;
        // After 10 frames z must have fallen by over 0.1 m, away from the threat.
        Assert.True(a.z < o.z - 0.1f, a.ToString());
        Frames(100);
        // Over the next 100 frames x must rise by over 1 m, toward the smell.
        Assert.True(ai.transform.position.x > a.x + 1f, ai.transform.position.ToString());

        ai.Die(false);
        // Forty frames to come to rest, then under 1 cm of movement over ten more.
        Frames(40);
        a = ai.transform.position;
        Frames(10);
        Assert.True(Vector3.Distance(a, ai.transform.position) < 0.01f);
        Assert.False(ai.senses.alive || ai.senses.sensors[0].isOn);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AnOverrideLeadsForItsTimeFromWhenItIsSetThenTheSensesLeadAgain()
    {
        aiscript ai = Rabbit();
        Vector3 o = ai.transform.position;
        Source(o + new Vector3(0f, 0f, 10f), stimulType.threat, 1f);
        Frames(20);
        Vector3 a = ai.transform.position;
        // The override points 10 m to +x of where the rabbit is now and, at strength 0.1, is
        // weaker than the threat yet must lead.
        ai.overRideStimul = new stimul(a + Vector3.right * 10f, stimulType.smell, 0.1f);
        Frames(50);
        Assert.True(ai.transform.position.x - a.x > 0.8f, ai.transform.position.ToString());
        // Waits up to 500 frames for the override to clear itself; the next assert fails if it
        // never does.
        for (int i = 0; i < 500 && ai.overRideStimul != null; i++) Frames(1);
        Assert.Null(ai.overRideStimul);
        a = ai.transform.position;
        Frames(20);
        // Once it clears, the threat leads again: z falls by over 0.3 m in 20 frames.
        Assert.True(ai.transform.position.z < a.z - 0.3f, ai.transform.position.ToString());
    }

    [Fact]
    public void WithoutEyesNothingIsSeenButSoundsAreAndASilencedSourceIsNotHeard()
    {
        aiscript r = Rabbit();
        mainscript.M.AIDisable = true;
        sensorScript s = r.senses.sensors[0];
        Vector3 o = r.transform.position;
        // A sight source 5 m ahead and a radio 6 m ahead and 1 m to the side playing at 0.7: one
        // seen, one heard.
        Source(o + new Vector3(0f, 0f, 5f), stimulType.sight, 1f);
        stimulscript radio = new GameObject("Radio").AddComponent<stimulscript>();
        radio.transform.position = o + new Vector3(1f, 0f, 6f);
        radio.SetAudioValue(0.7f);
        Frames(1);
        s.Scan();
        Assert.Equal(2, s.stimuls.Count);

        r.senses.LooseEyes();
        s.Scan();
        // Without eyes only the radio's sound remains.
        Assert.Equal(stimulType.sound, Assert.Single(s.stimuls).tipus);
        Assert.True(r.senses.hasEars && !r.senses.hasEyes);
        // At 0 the radio is not heard; 0.4 brings it back with strength 0.4, so the strength
        // follows the audio value.
        radio.SetAudioValue(0f);
        s.Scan();
        Assert.Empty(s.stimuls);
        radio.SetAudioValue(0.4f);
        s.Scan();
        Assert.Equal(0.4f, Assert.Single(s.stimuls).strength);
        Assert.Empty(Engine.Errors);
    }

    // The gun of the item table, loaded as loot spawns it, in the right hand.
    static weaponscript Gun()
    {
        weaponscript gun = Hold<weaponscript>("gun");
        gun.GetComponent<tosaveitemscript>().RandomSpawned();
        Press(inputscript.IN.recenter);
        return gun;
    }

    // One shot with the trigger key, the gun's own line (beside the eye) laid on the point once it has swung round.
    static void Fire(weaponscript gun, Vector3 at)
    {
        Look(at);
        Frames(30);
        // The aim point is shifted by the gun-to-camera offset so the gun's line, parallel to the
        // view, passes through at: with the gun 0.3 m right of the camera, the eye looks 0.3 m
        // left of the target.
        Look(at + mainscript.M.player.Cam.transform.position - gun.transform.position);
        Frames(30);
        Press(inputscript.IN.lmb);
    }

    // The panel's enemy falls to a few shots of a loaded gun, with its ragdoll on.
    [Fact]
    public void TheEnemyFromThePanelFallsToAFewShotsOfTheGunWithItsRagdollOn()
    {
        Game();
        mainscript.M.menu.Kaposztaleves.ForceSpawnFedo();
        newAiScript ai = UnityEngine.Object.FindObjectOfType<newAiScript>();
        weaponscript gun = Gun();
        // Up to six shots, each aimed 1 m above the enemy's position, stopping once it has died.
        for (int i = 0; i < 6 && !ai.died; i++) Fire(gun, ai.transform.position + Vector3.up);
        Assert.True(ai.died && ai.ragdol.ragdollColliders[0].enabled);
        // The exact ammo left pins how many rounds were spent.
        Assert.Equal(27f, gun.ammo.GetAmmo());
        Assert.Empty(Engine.Errors);
    }

    // The idle enemy stands; the player walking up to and past it leaves it whole, and its attack hurts him.
    [Fact]
    public void AnIdleEnemyStandsAndThePlayerWalkingPastDoesNotBreakItButItsAttackHurtsHim()
    {
        fpscontroller p = Game();
        mainscript.M.GSettings.peacefulEnemies = 2; // the game mode's switch: it neither sees nor attacks
        mainscript.M.menu.Kaposztaleves.ForceSpawnFedo();
        newAiScript ai = UnityEngine.Object.FindObjectOfType<newAiScript>();
        // After 50 frames to settle, 100 more must move it under 5 cm and turn it under 1 degree.
        Frames(50);
        Vector3 at = ai.transform.position;
        Quaternion rot = ai.transform.rotation;
        Frames(100);
        Assert.True(Vector3.Distance(at, ai.transform.position) < 0.05f && Quaternion.Angle(rot, ai.transform.rotation) < 1f);

        // Switched to 1 so it may attack while the player walks into it.
        mainscript.M.GSettings.peacefulEnemies = 1;
        Look(ai.head.position);
        Key(inputscript.IN.forward, true);
        // Walks up for at most 600 frames, until within 0.5 m, then 100 more frames pressing
        // forward into it.
        for (int i = 0; i < 600 && Vector3.Distance(p.transform.position, ai.transform.position) > 0.5f; i++) Frames(1);
        Frames(100);
        Key(inputscript.IN.forward, false);
        Frames(50);
        // It must neither die nor break from the contact, yet the player must have taken damage.
        Assert.False(ai.died || ai.breakable.destroyed);
        Assert.True(p.survival.hp + p.survival.toHp < 100f);
        Assert.Empty(Engine.Errors);
    }

    // A rabbit that sees the player walk up runs away, and keeps running ahead while he follows.
    [Fact]
    public void ARabbitSeeingThePlayerWalkUpRunsAwayAndKeepsRunningWhileHeFollows()
    {
        fpscontroller p = Game();
        mainscript.M.menu.Kaposztaleves.ForceSpawnAI();
        aiscript r = UnityEngine.Object.FindObjectOfType<aiscript>();
        Key(inputscript.IN.forward, true);
        // Walks toward the rabbit, re-aiming at it each pass, for at most 1500 passes until within
        // 19 m.
        for (int i = 0; i < 1500 && Vector3.Distance(p.transform.position, r.transform.position) > 19f; i++) Look(r.transform.position);
        Vector3 o = r.transform.position;
        // Then 250 passes of following: the rabbit must move over 8 m from that spot and stay over
        // 15 m from the player.
        for (int i = 0; i < 250; i++) Look(r.transform.position);
        Key(inputscript.IN.forward, false);
        Assert.True(Vector3.Distance(o, r.transform.position) > 8f);
        Assert.True(Vector3.Distance(p.transform.position, r.transform.position) > 15f);
        Assert.Empty(Engine.Errors);
    }

    // A shot rabbit lies dead, and comes back dead from the save by Continue.
    [Fact]
    public void AShotRabbitLiesDeadAndComesBackDeadByContinue()
    {
        Game();
        mainscript.M.menu.Kaposztaleves.ForceSpawnAI();
        nyulscript r = UnityEngine.Object.FindObjectOfType<nyulscript>();
        Fire(Gun(), r.transform.position);
        Frames(100);
        // The rabbit must still exist but not be alive, then stay within 1 cm over 50 frames.
        Assert.True(r != null && !r.senses.alive);
        Vector3 at = r.transform.position;
        Frames(50);
        Assert.True(Vector3.Distance(at, r.transform.position) < 0.01f);
        mainscript.M.menu.saveScreen.Save(new Texture2D(320, 180), "rabbit");
        mainscript.M.menu.PressedMainMenu();
        Frames(3);
        // Returns through the main menu and Continue, not by loading the save by name.
        mainmenuscript.mainmenu.PressedContinue();
        Frames(3);
        r = UnityEngine.Object.FindObjectOfType<nyulscript>();
        Assert.False(r.senses.alive || r.senses.sensors[0].isOn);
        // One rabbit counted in total and none alive.
        Assert.Equal((1, 0), (mainscript.M.nyulAll, mainscript.M.nyulAlive));
        Assert.Empty(Engine.Errors);
    }

    // An enemy left alone walks to a new patrol spot after its patrol time.
    [Fact]
    public void AnIdleEnemyLeftAloneWalksToANewPatrolSpotAfterItsPatrolTime()
    {
        Game();
        mainscript.M.GSettings.peacefulEnemies = 2; // it neither sees nor chases the player
        mainscript.M.menu.Kaposztaleves.ForceSpawnFedo();
        newAiScript ai = UnityEngine.Object.FindObjectOfType<newAiScript>();
        Frames(50);
        Vector3 at = ai.transform.position;
        // Waits up to 3000 frames for it to stray over 2 m from where it stood after settling.
        for (int i = 0; i < 3000 && Vector3.Distance(at, ai.transform.position) < 2f; i++) Frames(1);
        Assert.True(Vector3.Distance(at, ai.transform.position) > 2f);
        Assert.Empty(Engine.Errors);
    }
}
