// "SceneNewRandom": the start cars, the radio stations, the custom station and the music box.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Build;

public static partial class Scenes
{
    /// <summary>A start car at the scene's root, inactive until the start keeps it (or its prefab): one layout for every car type (its name, StartCar01.., tells the type).</summary>
    static GameObject Car(string name, bool prefab = false)
    {
        GameObject g = prefab ? Prefab(name) : Obj(name, null, false);
        g.transform.position = new Vector3(5f, 1f, 5f);
        var c = g.Add<carscript>("interior");
        System.Enum.TryParse("car" + name.Substring(8).TrimEnd('S'), out c.carType);
        c.RB = g.AddComponent<Rigidbody>();
        c.RB.mass = 1000f;
        var body = g.AddComponent<BoxCollider>();
        body.center = new Vector3(0f, 0.45f, 0f); body.size = new Vector3(1.8f, 0.3f, 4f); // the floor, below the seat
        g.Add<massScript>().mass = 1000f;
        var v = g.Add<visszarako>();
        v.rb = true; v.RB = c.RB;
        c.gears = System.Array.ConvertAll(new[] { -3.5f, 0f, 3.5f, 2.2f, 1.5f, 1.1f }, r => new carscript.gearData { ratio = r * 4f }); // with a final drive of 4: 6000 rpm at 57, 90, 132 and 180 km/h
        c.brakeForce = 3000f; c.handbrakeForce = 3000f; c.steerAngle = 30f;
        c.BhandBrake = true; // parked with the handbrake on

        // the driver's seat (left front), the four wheels (rear driven, front steered)
        var seat = Obj("Seat", g).Add<seatscript>("tosave mainseat ForwardSeat RightSeat BackSeat LeftSeat");
        seat.transform.localPosition = new Vector3(-0.4f, 0.8f, 0f);
        seat.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.4f, 0.6f);
        seat.Car = c; seat.driverSeat0 = true;
        seat.sitPos = At("SitPos", seat.gameObject, 0.2f);
        seat.rotLimit = 120f;
        Interior(g, new Vector3(0f, 1.2f, 0f), new Vector3(1.8f, 1.2f, 2.4f)); // the cabin, over the seats
        for (int i = 0; i < 4; i++)
        {
            var w = Obj("Wheel" + i, g).AddComponent<WheelCollider>();
            w.transform.localPosition = new Vector3(i % 2 == 0 ? -0.8f : 0.8f, 0.35f, i < 2 ? 1.3f : -1.3f);
            w.radius = 0.35f; w.suspensionDistance = 0.2f;
            c.wheels.Add(new carscript.kerek { W = w, driven = i >= 2, steered = i < 2, handbrake = i >= 2 });
        }

        // engine, fuel tank with its cap, gearstick
        c.Engine = Obj("Engine", g).Add<enginescript>();
        c.Engine.consumption.fluids.Add(new mainscript.fluid(mainscript.fluidenum.gas, 1f));
        c.Tank = Obj("Tank", g).Add<tankscript>("buildingid");
        c.Tank.F.maxC = 40f;
        c.Tank.F.fluids.Add(new mainscript.fluid(mainscript.fluidenum.gas, 30f));
        var cap = Obj("Cap", c.Tank.gameObject).Add<tankcapscript>("col player buildingid");
        cap.transform.localPosition = new Vector3(0.9f, 0.7f, -1.5f);
        cap.transform.localRotation = Quaternion.Euler(-90f, 0f, 0f); // its forward out of the filler, as the canister's: on its wheels the car never pours
        cap.gameObject.AddComponent<BoxCollider>().size = Vector3.one * 0.1f;
        cap.Tank = c.Tank; c.Tank.TC.Add(cap);
        cap.canToggle = true; cap.radius = 0.6f; cap.defPourAngle = 90f; cap.maxRate = 1f; cap.maxSpeed = 1f; cap.tuneSpeed = 1f;
        c.gearstick = Obj("Gearstick", g).Add<gearstickScript>();
        c.gearstick.seqCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        c.gearstick.seqUAngle = 20f; c.gearstick.seqDAngle = -20f; c.gearstick.seqUTime = c.gearstick.seqDTime = c.gearstick.seqNTime = 0.2f;

        // lights: the headlights (off, low, high) on the car's electronics, the brake lamp, the rear lights
        var el = Obj("Electronics", g).Add<electronicsscript>("headlight");
        var h = Obj("Headlights", g).Add<headlightscript>();
        h.transform.localPosition = new Vector3(0f, 0.8f, 2f);
        h.electronics = el; h.energyMove = 4f;
        h.states = new List<headlightscript.lightState>();
        for (int i = 0; i < 3; i++) h.states.Add(new headlightscript.lightState { intensity = i });
        c.brakeLamp = Obj("BrakeLamp", g).Add<flashlightscript>();
        c.brakeLamp.Lamps.Add(new flashlightscript.Lamp { L = Obj("Bulb", c.brakeLamp.gameObject).AddComponent<Light>() });
        var rear = Obj("RearLights", g).Add<rearlights>("utanfuto part currentCar");
        rear.car = c;
        rear.FLamp = new Renderer[] { Obj("BrakeGlass", rear.gameObject).AddComponent<MeshRenderer>() };
        rear.RLamp = new Renderer[] { Obj("ReverseGlass", rear.gameObject).AddComponent<MeshRenderer>() };
        rear.HLamp = new Renderer[] { Obj("TailGlass", rear.gameObject).AddComponent<MeshRenderer>() };

        // the meters, the speed text (the developer panel's switch) and the debug canvas, the number plate
        var meter = Obj("Meters", g).Add<meterscript>();
        foreach (var (t, max) in new[] { ("kmh", 180f), ("rpm", 8000f), ("fuel", 1f), ("temp", 150f) })
            meter.mutatok.Add(new meterscript.mutato { tipus = t, maxValue = max, maxAngle = 270f, axis = Vector3.forward });
        meter.szamlapok.Add(new meterscript.szamlap { tipus = "distance", format = "{0:00000.0}" });
        c.KmhObj = Obj("Kmh", g);
        c.KmhObj.AddComponent<Text>();
        c.DebugObj = Obj("DebugCanvas", g);
        c.DebugObj.AddComponent<Canvas>();
        c.DebugObj.Add<carDebugCanvScript>().car = c;
        Obj("Plate", g).Add<rendszamscript>("tosave sameAsThis");

        // the car radio on the dashboard, on the car's electronics
        var r = Obj("Radio", g).Add<radioscript>("tosave");
        r.transform.localPosition = new Vector3(0f, 1.4f, 0.6f);
        r.electronics = el;
        r.Bvolume = Knob("Volume", r.gameObject, new Vector3(-0.1f, 0f, 0f), 0.05f);
        r.Btune = Knob("Tune", r.gameObject, new Vector3(0.1f, 0f, 0f), 0.05f);
        r.BChangeAMFM = Knob("Band", r.gameObject, Vector3.zero, 0.05f);
        r.Bvolume.tuneAble = r.Btune.tuneAble = true; r.BChangeAMFM.turnable = true; r.BChangeAMFM.maxTurnState = 1;
        r.FMmin = 87.5f; r.FMmax = 108f; r.FMStep = 0.1f; r.AMmin = 530f; r.AMmax = 1610f; r.AMStep = 10f;
        r.vSpeed = 0.1f; r.turnVolume = 1f;
        r.SS = r.gameObject.Child<AudioSource>("SS"); r.SS.clip = (AudioClip)Art(typeof(AudioClip), "static"); r.SS.loop = true; // the static's placeholder clip

        // the save script, started with the car: its place, fuel, seat, radio, meters, plate and the car's own state
        var save = Saved(g);
        save.manualStart = true; seat.tosave = save;
        save.car = c; save.engine = c.Engine; save.tanks = new[] { c.Tank }; save.seats = new[] { seat };
        save.radio = r; save.meter = meter; save.rendszam = g.GetComponentInChildren<rendszamscript>();
        return g;
    }

    /// <summary>A knob or handle the player looks at and turns.</summary>
    static usablescript Knob(string name, GameObject parent, Vector3 at, float size)
    {
        GameObject g = Obj(name, parent);
        g.transform.localPosition = at;
        g.AddComponent<BoxCollider>().size = Vector3.one * size;
        var u = g.Add<usablescript>("childGetValue anim building");
        u.turnedEvent = new UnityEngine.Events.UnityEvent();
        return u;
    }

    /// <summary>The radio stations: two FM stations of short blank music and talk clips; the custom station (the player's own files) on AM.</summary>
    static void Radio(mainscript M, GameObject main)
    {
        M.radioChs = new List<mainscript.radioCH> { Station("fm90", 90f, 3, 2), Station("fm100", 100f, 2, 2) };
        var custom = Station("custom", 1000f, 0, 0);
        custom.custom = true;
        M.radioChsAM = new List<mainscript.radioCH> { custom };
        M.customRadio = Obj("CustomRadio", main).Add<custommusicscript>();
    }

    /// <summary>A station of music and talk clips of 2 s each.</summary>
    static mainscript.radioCH Station(string name, float fr, int music, int talk)
    {
        var ch = new mainscript.radioCH { name = name, FR = fr, music = new List<AudioClip>(), talk = new List<AudioClip>(), musicHoliday = new List<mainscript.holiday>(), talkHoliday = new List<mainscript.holiday>() };
        for (int i = 0; i < music; i++) { ch.music.Add(AudioClip.Create(name + "music" + i, 2000, 1, 1000, false)); ch.musicHoliday.Add(mainscript.holiday.none); }
        for (int i = 0; i < talk; i++) { ch.talk.Add(AudioClip.Create(name + "talk" + i, 2000, 1, 1000, false)); ch.talkHoliday.Add(mainscript.holiday.none); }
        return ch;
    }

    /// <summary>The music box item: cranking its handle plays data/musicbox.txt, or without that file its own tune.</summary>
    static GameObject MusicBox()
    {
        GameObject g = Item("musicbox");
        var u = Knob("Crank", g, new Vector3(0f, 0f, -0.6f), 0.2f);
        u.rotateAble = true; u.minX = u.minY = -1e9f; u.maxX = u.maxY = 1e9f;
        var b = g.Add<musicboxscript>();
        b.use = u;
        b.readFromFile = true;
        b.defprogram = new List<string> { "c41 d41 e41 f41 g42 g42 a41 a41 a41 a41 g44" };
        b.pauseTime = 0.25f; b.sensModifier = 0.1f; b.volume = 1f;
        b.clip = AudioClip.Create("note", 22050, 1, 44100, false); // a note sounds 0.5 s
        return g;
    }
}
