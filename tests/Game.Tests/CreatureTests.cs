using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Play;

// Issue 11: the enemy, senses, rabbits and spawners. A small world without gravity (the stand-in has no
// ground response): mainscript, sns and the player's body, as the game scene holds them.
public class CreatureTests
{
    static T Add<T>(GameObject g) where T : Component
    {
        T c = g.AddComponent<T>();
        foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
            if (f.GetValue(c) == null && f.FieldType.IsArray)
                f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
            else if (f.GetValue(c) == null && typeof(IList).IsAssignableFrom(f.FieldType))
                f.SetValue(c, Activator.CreateInstance(f.FieldType));
        return c;
    }

    static Transform Child(GameObject g, string name, Vector3 at)
    {
        Transform t = new GameObject(name).transform;
        t.SetParent(g.transform, false);
        t.localPosition = at;
        return t;
    }

    static void Frames(int n)
    {
        for (int i = 0; i < n; i++) Engine.Frame();
    }

    static fpscontroller World(int peaceful = 1)
    {
        Engine.Reset();
        Physics.gravity = Vector3.zero;
        GameObject g = new GameObject("main");
        g.SetActive(false);
        mainscript M = mainscript.M = Add<mainscript>(g);
        M.GSettings = new gamemodesettingsscript.gamemodesettings { survival = 2, peacefulEnemies = peaceful };
        M.Audio = Engine.Prefab("audio");
        M.Audio.AddComponent<AudioSource>();
        Add<stimulscript>(M.Audio);
        sns.s = Add<sns>(g);
        sns.s.lobby = Add<snl>(g);
        GameObject p = new GameObject("Player");
        BoxCollider body = p.AddComponent<BoxCollider>();
        body.size = new Vector3(0.6f, 2f, 0.6f);
        body.center = new Vector3(0f, 0.8f, 0f);
        fpscontroller player = M.player = p.AddComponent<fpscontroller>();
        player.enabled = false;
        player.Th = Child(p, "Th", new Vector3(0f, 1.6f, 0f));
        player.survival = Add<survivalscript>(p);
        return player;
    }

    static newAiScript Enemy(Vector3 at)
    {
        GameObject g = new GameObject("Enemy");
        g.transform.position = at;
        g.transform.rotation = Quaternion.LookRotation(-at);
        var ai = Add<newAiScript>(g);
        ai.rb = g.AddComponent<Rigidbody>();
        ai.head = Child(g, "head", new Vector3(0f, 1.5f, 0f));
        ai.target = Child(g, "target", Vector3.zero);
        ai.TVoice = Child(g, "voice", Vector3.zero);
        ai.TVoiceClose = Child(g, "voiceClose", Vector3.zero);
        ai.TVoiceOpen = Child(g, "voiceOpen", Vector3.zero);
        ai.newParent = Child(g, "dead", Vector3.zero);
        ai.SourceVoice = Child(g, "source", Vector3.zero).gameObject.AddComponent<AudioSource>();
        AudioClip clip = AudioClip.Create("voice", 1, 1, 44100, false);
        ai.Sound_Idle = ai.Sound_Chase = ai.Sound_Notice = ai.Sound_Death = ai.Sound_Attack = new[] { clip };
        ai.sensU = ai.sensH = ai.sensD = ai.sensG = ai.sensCanGetUp = Add<sens>(Child(g, "sens", Vector3.zero).gameObject);
        ai.anim = Add<newAiAnim>(g);
        ai.col = g.AddComponent<CapsuleCollider>();
        ai.colDuck = ai.colStand = Child(g, "colTemplate", Vector3.zero).gameObject.AddComponent<CapsuleCollider>();
        ai.colDuck.enabled = false;
        ai.ragdol = Add<ragdollactivatescript>(g);
        GameObject bone = Child(g, "bone", new Vector3(0f, 1f, 0f)).gameObject;
        Collider rc = bone.AddComponent<BoxCollider>();
        rc.enabled = false;
        bone.AddComponent<Rigidbody>().isKinematic = true;
        ai.ragdol.ragdollColliders = new[] { rc };
        ai.ragdol.animColliders = new Collider[] { ai.col };
        foreach (Transform t in g.GetComponentsInChildren<Transform>()) t.gameObject.layer = 23;
        ai.breakable = Add<breakablescript>(g);
        ai.breakable.newAI = ai;
        ai.breakable.health = 50f;
        ai.breakable.noGib = ai.breakable.noDestroy = true;
        ai.breakable.clips = new[] { clip };
        ai.lm = ~0;
        ai.fov = 90f; ai.range = 30f; ai.chaseTimeMin = ai.chaseTimeMax = 100f; ai.idleVoiceMaxTime = ai.chaseVoiceMaxTime = 100f;
        ai.minSpeed = ai.maxSpeed = 1f; ai.maxVelocity = 0.8f; ai.velocityChange = 5f; ai.rotSpeed = 5f; ai.targetDist = 0.2f;
        ai.duckDebounceSpeedUp = 5f; ai.duckDebounceSpeedDown = 1f; ai.damage = 20f; ai.headRotLimit = 60f;
        ai.avoidRayX = ai.avoidRayY = 1; ai.avoidRayVertical = 2f; ai.avoidRayRange = 3f; ai.rayAttackDistRange = 2f;
        ai.startPatrolTimeMin = ai.startPatrolTimeMax = 100f;
        return ai;
    }

    [Fact]
    public void TheEnemyThatSeesThePlayerChasesAndHurtsItButNotWithPeacefulEnemies()
    {
        for (int peaceful = 1; peaceful <= 2; peaceful++)
        {
            fpscontroller p = Game();
            mainscript.M.GSettings.peacefulEnemies = peaceful; // as the game mode menu's switch sets it
            GameObject fedo = itemdatabase.d.items[newRandomStuffSpawnScript.SelectItem("fedo", true)];
            Assert.Same(fedo, UnityEngine.Object.FindObjectOfType<fedospawnscript>().prefab);
            Vector3 at = p.transform.position + p.transform.forward * 4f + Vector3.up;
            newAiScript ai = UnityEngine.Object.Instantiate(fedo, at, Quaternion.LookRotation(-p.transform.forward)).GetComponent<newAiScript>();
            ai.GetComponent<tosaveitemscript>().FStart();
            Frames(150);
            Assert.Equal(peaceful == 1, ai.isChasing);
            Assert.Equal(peaceful == 1, p.survival.hp + p.survival.toHp < 100f);
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void ASoundIsHeardWithinRangeAndFieldOfViewAndNotWithoutEars()
    {
        World();
        GameObject g = new GameObject("Rabbit");
        sensorScript s = Add<sensorScript>(g);
        s.isOn = s.ear = true; s.range = 10f; s.fov = 60f; s.rayCount = 1;
        sensoryscript senses = Add<sensoryscript>(g);
        senses.sensors = new[] { s };
        AudioClip clip = AudioClip.Create("shot", 44100, 1, 44100, false);
        mainscript.PlayClipAtPoint(clip, new Vector3(0f, 0f, 6f), 0.7f);
        mainscript.PlayClipAtPoint(clip, new Vector3(0f, 0f, 30f), 1f);
        mainscript.PlayClipAtPoint(clip, new Vector3(0f, 0f, -5f), 1f);
        Frames(1);
        s.Scan();
        stimul heard = Assert.Single(s.stimuls);
        Assert.Equal(stimulType.sound, heard.tipus);
        Assert.Equal(0.7f, heard.strength);
        Assert.Equal(6f, heard.pos.z);

        senses.LooseEars();
        s.Scan();
        Assert.Empty(s.stimuls);
        Assert.False(senses.hasEars);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ASavedRabbitTumbleweedAndCrateComeBackFromTheSaveAsThemselvesWithTheRabbitsSizeAndHealth()
    {
        fpscontroller p = Game();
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
        rabbit.SetBasedOnSize(1.25f);
        rabbit.breakable.TryBreakShoot(1f, Vector3.forward);
        rabbit.senses.LooseEars();
        int[] keys = new[] { rabbit.gameObject, weed, crate }.Select(o => o.GetComponent<tosaveitemscript>().idInSave).ToArray();
        mainscript.M.menu.saveScreen.Save(new Texture2D(320, 180), "creatures");
        mainscript.M.menu.PressedMainMenu();
        Frames(3);
        mainmenuscript.mainmenu.PressedLoadGame("creatures");
        Frames(3);

        tosaveitemscript[] back = keys.Select(k => savedatascript.d.toSaveStuff[k]).ToArray();
        Assert.Equal(new[] { "rabbit(Clone)", "tumbleweed(Clone)", "devcrate(Clone)" }, back.Select(t => t.name));
        nyulscript r = back[0].nyul;
        Assert.Equal(1.25f, r.size);
        Assert.Equal(Vector3.one * 1.25f, r.transform.localScale);
        Assert.Equal(11.5f, r.breakable.shootHealth);
        Assert.False(r.senses.hasEars);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void SpawnersPutCreaturesNearThePlayerAndTimedSpawningStopsAndStarts()
    {
        fpscontroller p = World();
        BoxCollider ground = new GameObject("Ground").AddComponent<BoxCollider>();
        ground.size = new Vector3(1000f, 1f, 1000f);
        ground.transform.position = new Vector3(0f, -0.5f, 0f);
        GameObject gen = new GameObject("Generation");
        aispawn a = gen.AddComponent<aispawn>();
        a.prefab = Engine.Prefab("Rabbit");
        a.minTime = a.maxTime = 1f;
        fedospawnscript f = gen.AddComponent<fedospawnscript>();
        f.prefab = Engine.Prefab("Fedo");
        Func<string, GameObject[]> spawned = n => UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(o => o.name.StartsWith(n + "(Clone)")).ToArray();

        a.STOP();
        a.TrySpawn();
        f.DoSpawn();
        foreach (GameObject o in spawned("Rabbit").Concat(spawned("Fedo")))
        {
            Vector3 d = o.transform.position - p.transform.position;
            Assert.InRange(new Vector2(d.x, d.z).magnitude, 20f, 80f);
            Assert.InRange(o.transform.position.y, 0f, 1f);
        }
        Assert.Single(spawned("Fedo"));
        Assert.Single(spawned("Rabbit"));
        Frames(100);
        Assert.Single(spawned("Rabbit"));
        a.START();
        Frames(60);
        Assert.Equal(2, spawned("Rabbit").Length);
        Assert.Empty(Engine.Errors);
    }

    // A creature that senses everything around it within 50 m, and a source of one stimulus.
    static aiscript Creature()
    {
        GameObject g = new GameObject("Creature");
        sensorScript s = Add<sensorScript>(g);
        s.isOn = s.eye = s.ear = s.nose = true; s.range = 50f; s.fov = 181f; s.rayCount = 1;
        aiscript ai = Add<aiscript>(g);
        ai.senses = Add<sensoryscript>(g);
        ai.senses.sensors = new[] { s };
        return ai;
    }

    static stimul Source(Vector3 at, stimulType t, float strength)
    {
        GameObject g = new GameObject("Source");
        g.transform.position = at;
        stimulscript st = Add<stimulscript>(g);
        st.visible = st.smell = true;
        st.stimuls.Add(new stimul(at, t, strength));
        return st.stimuls[0];
    }

    [Fact]
    public void ACreatureFleesAThreatGoesTowardWhatItLikesFollowsTheStrongerAndStopsWhenDead()
    {
        World();
        aiscript ai = Creature();
        Source(new Vector3(0f, 0f, 10f), stimulType.threat, 1f);
        stimul food = Source(new Vector3(10f, 0f, 0f), stimulType.smell, 1.5f);
        Frames(25);
        Vector3 a = ai.transform.position;
        Assert.True(a.z < -1.5f && Mathf.Abs(a.x) < 0.01f, a.ToString());
        food.strength = 3f;
        Frames(25);
        Assert.True(ai.transform.position.x - a.x > 0.8f, ai.transform.position.ToString());

        ai.Die(false);
        a = ai.transform.position;
        Frames(10);
        Assert.Equal(a, ai.transform.position);
        Assert.False(ai.senses.alive || ai.senses.sensors[0].isOn);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AnOverrideLeadsForItsTimeFromWhenItIsSetThenTheSensesLeadAgain()
    {
        World();
        aiscript ai = Creature();
        ai.overRideTime = 1f;
        Source(new Vector3(0f, 0f, 10f), stimulType.threat, 1f);
        Frames(100);
        Vector3 a = ai.transform.position;
        ai.overRideStimul = new stimul(a + Vector3.right * 10f, stimulType.smell, 0.1f);
        Frames(25);
        Assert.True(ai.transform.position.x - a.x > 0.8f, ai.transform.position.ToString());
        Frames(30);
        Assert.Null(ai.overRideStimul);
        a = ai.transform.position;
        Frames(10);
        Assert.True(ai.transform.position.z < a.z - 0.5f && ai.transform.position.x - a.x < 0.2f, ai.transform.position.ToString());
    }

    [Fact]
    public void WithoutEyesNothingIsSeenButSoundsAreAndASilencedSourceIsNotHeard()
    {
        World();
        GameObject g = new GameObject("Rabbit");
        sensorScript s = Add<sensorScript>(g);
        s.isOn = s.eye = s.ear = true; s.range = 20f; s.fov = 60f; s.rayCount = 1;
        sensoryscript senses = Add<sensoryscript>(g);
        senses.sensors = new[] { s };
        stimul seen = Source(new Vector3(0f, 0f, 5f), stimulType.sight, 1f);
        stimulscript radio = Add<stimulscript>(new GameObject("Radio"));
        radio.transform.position = new Vector3(1f, 0f, 6f);
        radio.SetAudioValue(0.7f);
        Frames(1);
        s.Scan();
        Assert.Equal(2, s.stimuls.Count);

        senses.LooseEyes();
        s.Scan();
        Assert.Equal(stimulType.sound, Assert.Single(s.stimuls).tipus);
        Assert.True(senses.hasEars && !senses.hasEyes);
        radio.SetAudioValue(0f);
        s.Scan();
        Assert.Empty(s.stimuls);
        radio.SetAudioValue(0.4f);
        s.Scan();
        Assert.Equal(0.4f, Assert.Single(s.stimuls).strength);
        Assert.Empty(Engine.Errors);
    }
}
