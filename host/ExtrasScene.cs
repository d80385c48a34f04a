// "SceneNewRandom": ambience, the developer beacons and spawn helpers, the display scripts, the mirror and the speed gauge.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering.PostProcessing;
using TMPro;
using static Build;

public static partial class Scenes
{
    static void Extras(mainscript M, GameObject main, fpscontroller p)
    {
        var d = main.GetComponent<itemdatabase>();
        var s = M.terrainGenerationSettings;
        var t = Object.FindObjectOfType<temporaryTurnOffGeneration>();
        GameObject start = M.world.Find("StartArea").gameObject;

        // ambience: an emitter in the start area and on each building; the flyer a building spawns (forced or on Halloween)
        Ambience(start);
        foreach (GameObject b in d.buildings) Ambience(b);
        M.randomFlyerPrefab = Flyer();
        Register(M.randomFlyerPrefab);

        // a standing mirror: its prefab in the item table, one put in the start area when a new game starts
        M.minFov = 30f; M.maxFov = 60f; M.minDist = 1f; M.maxDist = 20f;
        Register(Mirror(Prefab("mirror")));
        GameObject mirror = Mirror(Obj("Mirror", start, false));
        mirror.transform.localPosition = new Vector3(0f, 0f, 4f);
        mirror.GetComponent<tosaveitemscript>().manualStart = true;
        mirror.GetComponent<tosaveitemscript>().id = T(d.items.Last(i => i.name == "mirror")).id;
        s.EnableAfterStart = (s.EnableAfterStart ?? new GameObject[0]).Append(mirror).ToArray();

        // developer beacons (building 0 red, tower 1 blue) on the saved prefabs and the start area, with the outlines the switch shows
        M.devBaconTextColors = new[] { Color.red, Color.blue };
        M.devOutlineColor = Color.white; M.devWeaponOutlineColor = Color.green; M.devNpcOutlineColor = Color.yellow; M.devBuriedOutlineColor = Color.gray;
        M.devOutlineWidth = M.devWeaponOutlineWidth = M.devNpcOutlineWidth = M.devBuriedOutlineWidth = 3f;
        foreach (GameObject g in d.items.Concat(d.buildings).Concat(new[] { t.AISPAWN.prefab, t.FEDOSPAWN.prefab }))
        {
            var bs = g.GetComponent<buildingscript>();
            if (!g.GetComponent<tosaveitemscript>()) continue;
            var b = Beacon(g, bs ? developerBaconScript.baconType.building : developerBaconScript.baconType.tower);
            if (bs) bs.bacon = b;
        }
        Beacon(start, developerBaconScript.baconType.building);

        // the spawn helpers: a set of spawn points showing item previews in the editor
        var points = Obj("SpawnPoints", start).Add<spawnitemeditmodescript>();
        Obj("SpawnPoint", points.gameObject).Add<spawnpointeditmodescript>().prefab = d.items[0];

        // the player camera's antialiasing and its mirror updates, and the serial speed gauge
        p.mainCam.gameObject.Add<camscript>("pcam depth heathaze").updMirrors = true;
        var aa = p.mainCam.gameObject.Add<pplayermelle>();
        aa.layer = p.mainCam.gameObject.AddComponent<PostProcessLayer>();
        M.pplayers = new List<pplayermelle> { aa };
        M.AntialiasingJitterSpread = 0.75f; M.AntialiasingStationaryBlending = 0.95f; M.AntialiasingMotionBlending = 0.85f; M.AntialiasingSharpness = 0.25f;
        var gauge = main.Add<speedWriteScript>();
        gauge.angleMultiplier = 2f; gauge.maxWrite = 255f;
    }

    /// <summary>A random one-shot emitter with day clips by day and night clips by night.</summary>
    static void Ambience(GameObject parent)
    {
        var a = Obj("Ambience", parent).Add<soundplayscript>();
        a.SSource = a.gameObject.AddComponent<AudioSource>();
        a.findNap = true;
        a.nappal = a.este = true;
        a.maxLerpNappal = a.maxLerpEste = 1f;
        a.clipsNappal = new List<AudioClip> { (AudioClip)Art(typeof(AudioClip), "ambienceday") };
        a.clipsEste = new List<AudioClip> { (AudioClip)Art(typeof(AudioClip), "ambiencenight") };
        a.minTime = 5f; a.maxTime = 20f; a.chance = 0.5f;
        a.minVolume = 0.5f; a.maxVolume = 1f; a.minPitch = 0.9f; a.maxPitch = 1.1f;
    }

    /// <summary>The bird that flies to random points around where it was spawned.</summary>
    static GameObject Flyer()
    {
        GameObject g = Prefab("randomflyer");
        g.AddComponent<SphereCollider>().radius = 0.3f;
        g.AddComponent<Rigidbody>().useGravity = false;
        Saved(g);
        var f = g.Add<randomFlyer>();
        f.minTime = 2f; f.maxTime = 6f; f.maxRangeFromStart = 30f; f.minRange = 5f; f.maxRange = 20f;
        f.minSpeed = 3f; f.maxSpeed = 8f; f.velocityLerp = 2f; f.rotLerp = 2f;
        f.soundMinVolume = 0.5f; f.soundMaxVolume = 1f; f.soundMinTime = 5f; f.soundMaxTime = 15f; f.soundMinPitch = 0.9f; f.soundMaxPitch = 1.1f;
        return g;
    }

    /// <summary>A standing mirror: a saved object whose glass (facing back along -z) has its own camera.</summary>
    static GameObject Mirror(GameObject g)
    {
        var save = Saved(g);
        GameObject glass = Obj("Glass", g);
        glass.transform.localPosition = new Vector3(0f, 1.5f, 0f);
        glass.transform.localRotation = Quaternion.FromToRotation(Vector3.up, Vector3.back);
        var ms = glass.Add<mirrorscript>();
        ms.mirror = new mainscript.mirror { R = glass.AddComponent<MeshRenderer>(), T = glass.transform, C = Obj("Camera", glass).AddComponent<Camera>() };
        ms.mirror.CT = ms.mirror.C.transform;
        save.mirrorsStart = new List<mirrorscript> { ms };
        return g;
    }

    /// <summary>A developer beacon: its name and coordinate labels, shown by the developer panel's switch.</summary>
    static developerBaconScript Beacon(GameObject parent, developerBaconScript.baconType type)
    {
        var b = Obj("DevBeacon", parent).Add<developerBaconScript>();
        b.btype = type;
        b.textName = Obj("Name", b.gameObject).AddComponent<TextMeshPro>();
        b.textCoord = Obj("Coord", b.gameObject).AddComponent<Text>();
        b.g = new[] { b.textName.gameObject, b.textCoord.gameObject };
        return b;
    }
}
