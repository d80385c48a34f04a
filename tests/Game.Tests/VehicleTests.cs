using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using F = mainscript.fluidenum;

// Issue 10: vehicles, tanks and lights. Each test builds the car (or tank, lamp) it needs beside the
// world singletons the vehicle scripts read, and drives it with the device input.
public class VehicleTests : IDisposable
{
    readonly string dir = Path.Combine(Path.GetTempPath(), "g10-" + Guid.NewGuid().ToString("N"));
    readonly string oldPersistent = Environment.GetEnvironmentVariable("GAME_PERSISTENT_PATH");
    readonly mainscript M;

    public VehicleTests()
    {
        Environment.SetEnvironmentVariable("GAME_PERSISTENT_PATH", dir);
        Engine.Reset();
        GameObject w = new GameObject("world");
        w.SetActive(false);
        M = mainscript.M = w.AddComponent<mainscript>();
        M.Cars = new List<carscript>();
        M.sleepModifier = 1f;
        M.defConsumption = 0.5f;
        M.tempDifferenceModifier = 10f;
        M.maxCarVelocity = 200f;
        M.pourSpeed = 10f;
        M.fluids = new mainscript.fluidtype[6];
        for (int i = 0; i < 6; i++)
            M.fluids[i] = new mainscript.fluidtype { type = (F)i, lname = ls.w.empty };
        M.napszak = w.AddComponent<napszakvaltakozas>();
        M.napszak.temp = 20f;
        settingsscript.s = w.AddComponent<settingsscript>();
        settingsscript.s.S = new settingsscript.setting();
        savedatascript.d = w.AddComponent<savedatascript>();
        savedatascript.d.properties = new saveproperties();
        new GameObject("input").AddComponent<inputscript>();
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("GAME_PERSISTENT_PATH", oldPersistent);
        Directory.Delete(dir, true);
    }

    static T Child<T>(Component parent, string name) where T : Component
    {
        GameObject g = new GameObject(name);
        if (parent != null)
            g.transform.SetParent(parent.transform, false);
        return g.AddComponent<T>();
    }

    static Transform Node(Component parent, string name)
    {
        Transform t = new GameObject(name).transform;
        t.SetParent(parent.transform, false);
        return t;
    }

    static void Frames(int n)
    {
        for (int i = 0; i < n; i++)
            Engine.Frame();
    }

    static void Press(KeyCode k)
    {
        Input.SetKey(k, true);
        Engine.Frame();
        Input.SetKey(k, false);
        Engine.Frame();
    }

    // A car with one driven, steered and braked wheel, a running-ready engine, 12 l of fuel in a 40 l
    // tank, reverse/neutral/two forward gears and a driver seat.
    carscript Car(out seatscript seat)
    {
        Rigidbody rb = new GameObject("car").AddComponent<Rigidbody>();
        rb.useGravity = false;
        carscript c = rb.gameObject.AddComponent<carscript>();
        c.RB = rb;
        c.gears = Array.ConvertAll(new[] { -3f, 0f, 3f, 1.5f }, r => new carscript.gearData { ratio = r });
        c.brakeForce = 1000f;
        c.steerAngle = 30f;
        c.wheels.Add(new carscript.kerek { W = Child<WheelCollider>(c, "wheel"), driven = true, steered = true });
        c.Engine = Child<enginescript>(c, "engine");
        c.Engine.temp = 20f;
        c.Engine.consumption.fluids.Add(new mainscript.fluid(F.gas, 1f));
        c.Tank = Child<tankscript>(c, "tank");
        c.Tank.F.maxC = 40f;
        c.Tank.F.fluids.Add(new mainscript.fluid(F.gas, 12f));
        c.gearstick = Child<gearstickScript>(c, "gearstick");
        c.gearstick.seqUAngle = 20f;
        c.gearstick.seqUTime = 0.1f;
        c.gearstick.seqCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        c.gearstick.Transmission = new GameObject("lever").transform;
        seat = Child<seatscript>(c, "seat");
        seat.Car = c;
        seat.driverSeat0 = true;
        return c;
    }

    [Fact]
    public void UseOnSeatSeatsPlayerAndGetOutPutsHimBesideTheCar()
    {
        carscript car = Car(out seatscript seat);
        seat.sitPos = seat.transform;
        car.gameObject.AddComponent<massScript>();
        GameObject pg = new GameObject("player");
        pg.SetActive(false);
        fpscontroller p = pg.AddComponent<fpscontroller>();
        p.M = M;
        p.input = inputscript.i;
        p.mass = pg.AddComponent<massScript>();
        p.C = new Collider[0];
        p.RB = pg.AddComponent<Rigidbody>();
        p.Tb = pg.transform;
        p.Th = p.THeadLean = p.TStandHeadPos = p.CamParent = Node(p, "head");
        Engine.Frame();

        p.GetIn(seat);
        Assert.True(seat.inUse && car.driving && car.isPlayerDriving);
        Assert.Same(car, p.Car);
        Assert.Same(seat.sitPos, p.transform.parent);

        Input.SetKey(KeyCode.E, true);
        Engine.Frame();
        p.GetOut(new Vector3(2f, 0f, 0f));
        Assert.Null(p.Car);
        Assert.False(seat.inUse || car.driving || car.isPlayerDriving);
        Assert.Null(p.transform.parent);
        Assert.Equal(new Vector3(2f, 0f, 0f), p.transform.position);
    }

    [Fact]
    public void DrivingRunsEngineGearsWheelsFuelAndDistance()
    {
        carscript car = Car(out seatscript seat);
        seat.GetIn();
        Engine.Frame();
        Press(KeyCode.I);
        Assert.True(car.ignition);
        Assert.Equal(car.Engine.idleRpm, car.Engine.rpm);

        Input.SetKey(KeyCode.LeftControl, true);
        Press(KeyCode.Alpha1);
        Input.SetKey(KeyCode.LeftControl, false);
        Assert.Equal(1, car.gear);
        Frames(10);
        Assert.Equal(20f, car.gearstick.Transmission.localEulerAngles.y, 2);

        Input.SetKey(KeyCode.W, true);
        Frames(10);
        Assert.True(car.Engine.rpm > car.Engine.idleRpm);
        Assert.True(car.wheels[0].W.motorTorque > 0f);
        float fuel = car.Tank.F.GetAmount();
        car.RB.velocity = car.transform.forward * 10f;
        Frames(50);
        Assert.Equal(36f, car.speed, 1);
        Assert.Equal(0.01f, car.distance, 3);
        Assert.True(mainscript.DistanceRead() > 0.009f);
        Assert.True(car.Tank.F.GetAmount() < fuel);
        Assert.True(car.Engine.temp > 20f);

        Input.SetKey(KeyCode.W, false);
        Input.SetKey(KeyCode.S, true);
        Frames(2);
        Assert.Equal(1000f, car.wheels[0].W.brakeTorque);

        car.Tank.F.fluids[0].amount = 0.001f;
        Frames(5);
        Assert.Equal(0f, car.Engine.rpm);
    }

    static tankcapscript Cap(float amount, F type)
    {
        tankscript t = new GameObject("tank").AddComponent<tankscript>();
        t.F.maxC = 40f;
        t.F.fluids.Add(new mainscript.fluid(type, amount));
        tankcapscript c = Child<tankcapscript>(t, "cap");
        c.Tank = t;
        c.ps = c.gameObject.AddComponent<ParticleSystem>();
        c.sps = Child<ParticleSystem>(c, "sps");
        c.SSource = c.gameObject.AddComponent<AudioSource>();
        c.GOpen = new List<GameObject>();
        c.GClosed = new List<GameObject>();
        c.radius = 2f;
        c.defPourAngle = 30f;
        c.valve = 1f;
        return c;
    }

    [Fact]
    public void OpenCapTiltedPastPourAngleFillsAnotherOpenCap()
    {
        ls lang = new GameObject("language").AddComponent<ls>();
        lang.Load("English");
        new GameObject("CustomSpace");
        tankcapscript from = Cap(12f, F.gas), to = Cap(4f, F.water);
        Assert.Equal("12 / 40 liter", from.GetCapString().Split('\n')[0]);
        from.valve = 0f;
        Engine.Frame();

        from.valve = 1f;
        from.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
        Engine.Frame();
        Assert.True(from.poured > 0f);
        Assert.Equal(12f - from.poured, from.Tank.F.GetAmount(), 4);
        from.gameObject.AddComponent<tankcapparticledetectionscript>().T = from;
        from.GetComponent<tankcapparticledetectionscript>().Tankolas(to, 1);
        Assert.Equal(4f + from.poured, to.Tank.F.GetAmount(), 4);
        Assert.True(to.Tank.F.GetPercent(F.gas) > 0f && to.Tank.F.GetPercent(F.water) > 0.9f);
    }

    [Fact]
    public void StreamFillsOnlyAnOpenTankUpToItsSizeAndADirectPourTakesOnlyWhatFits()
    {
        new GameObject("CustomSpace");
        tankcapscript from = Cap(12f, F.gas), to = Cap(38f, F.water);
        from.noPour = to.noPour = true;
        Engine.Frame();
        tankcapparticledetectionscript stream = from.gameObject.AddComponent<tankcapparticledetectionscript>();
        stream.T = from;
        from.poured = 4f;
        to.valve = 0f;
        stream.Tankolas(to, 1);
        Assert.Equal(38f, to.Tank.F.GetAmount());
        to.valve = 1f;
        stream.Tankolas(to, 1);
        Assert.Equal(40f, to.Tank.F.GetAmount(), 4);
        Assert.Equal(0.05f, to.Tank.F.GetPercent(F.gas), 4);

        // The player's pour: what does not fit stays in the source.
        to.Tank.F.fluids[0].amount = 37f;
        to.Tank.F.pour(from.Tank.F, 4f, true);
        Assert.Equal(40f, to.Tank.F.GetAmount(), 4);
        Assert.Equal(11f, from.Tank.F.GetAmount(), 4);
    }

    [Fact]
    public void ManualGearsShiftOnlyWithClutchAndNeutralOrClutchCarriesNoTorque()
    {
        carscript car = Car(out seatscript seat);
        seat.GetIn();
        Engine.Frame();
        Press(KeyCode.I);
        Press(KeyCode.Alpha1);
        Assert.Equal(0, car.gear);
        Input.SetKey(KeyCode.W, true);
        Frames(3);
        Assert.True(car.Engine.rpm > car.Engine.idleRpm);
        Assert.Equal(0f, car.wheels[0].W.motorTorque);

        Input.SetKey(KeyCode.LeftControl, true);
        Press(KeyCode.Alpha4);
        Assert.Equal(2, car.gear);
        Assert.Equal(0f, car.wheels[0].W.motorTorque);
        Press(KeyCode.R);
        Assert.Equal(-1, car.gear);
        Input.SetKey(KeyCode.LeftControl, false);
        Frames(2);
        Assert.True(car.wheels[0].W.motorTorque < 0f);
    }

    [Fact]
    public void AutoShiftTakesFirstOnThrottleFollowsTheRevsAndBrakeAtAStopBacksUp()
    {
        settingsscript.s.S.BAutoShift = true;
        M.autoShiftStopSpeed = 1f;
        carscript car = Car(out seatscript seat);
        seat.GetIn();
        Engine.Frame();
        Press(KeyCode.I);
        Input.SetKey(KeyCode.W, true);
        Frames(2);
        Assert.Equal(1, car.gear);
        car.Engine.rpm = 5900f;
        Engine.Frame();
        Assert.Equal(2, car.gear);
        Input.SetKey(KeyCode.W, false);
        car.Engine.rpm = 1000f;
        Frames(2);
        Assert.Equal(1, car.gear);

        // In reverse the brake pedal drives and nothing brakes.
        Input.SetKey(KeyCode.S, true);
        Frames(2);
        Assert.Equal(-1, car.gear);
        Assert.True(car.wheels[0].W.motorTorque < 0f);
        Assert.Equal(0f, car.wheels[0].W.brakeTorque);
    }

    [Fact]
    public void KeyStartsOnlyOnTheEnginesFuelAndWaterInTheTankCutsTheTorque()
    {
        carscript car = Car(out seatscript seat);
        car.Tank.F.fluids[0].type = F.water;
        seat.GetIn();
        Engine.Frame();
        Press(KeyCode.I);
        Assert.True(car.ignition);
        Assert.Equal(0f, car.Engine.rpm);

        Press(KeyCode.I);
        car.Tank.F.ChangeOne(12f, F.gas);
        Press(KeyCode.I);
        Assert.Equal(car.Engine.idleRpm, car.Engine.rpm);
        Input.SetKey(KeyCode.LeftControl, true);
        Press(KeyCode.Alpha1);
        Input.SetKey(KeyCode.LeftControl, false);
        Input.SetKey(KeyCode.W, true);
        Frames(2);
        Assert.Equal(0.5f * car.Engine.maxNm * 3f, car.wheels[0].W.motorTorque, 0);
    }

    [Fact]
    public void LightsCycleHeadlightsFollowPowerAndLampsSwitch()
    {
        carscript car = Car(out seatscript seat);
        headlightscript h = Child<headlightscript>(car, "headlight");
        h.energyMove = 10f;
        h.states = new List<headlightscript.lightState>();
        for (int i = 0; i < 3; i++)
            h.states.Add(new headlightscript.lightState { intensity = i, L = Child<Light>(h, "L" + i), R = Child<MeshRenderer>(h, "R" + i) });
        h.electronics = h.gameObject.AddComponent<electronicsscript>();
        seat.GetIn();
        Engine.Frame();
        Press(KeyCode.L);
        Frames(15);
        Assert.Equal(1, car.lampak);
        Assert.Equal(1, h.currentState);
        Assert.True(h.states[1].L.enabled && !h.states[0].L.enabled);
        Assert.Equal(0f, h.states[1].L.intensity);
        Press(KeyCode.I);
        Frames(2);
        Assert.Equal(1f, h.electronics.output);
        Assert.Equal(1f, h.states[1].L.intensity);

        flashlightscript f = new GameObject("flashlight").AddComponent<flashlightscript>();
        GameObject g = new GameObject("glass");
        g.SetActive(false);
        breakablescript glass = g.AddComponent<breakablescript>();
        f.Lamps.Add(new flashlightscript.Lamp { L = Child<Light>(f, "bulb"), breakable = glass });
        f.Lamps.Add(new flashlightscript.Lamp { L = Child<Light>(f, "bulb2") });
        Engine.Frame();
        f.TURN();
        Assert.True(f.ON && f.Lamps[0].L.enabled);
        f.Break(glass);
        Assert.False(f.Lamps[0].L.enabled);
        Assert.True(f.Lamps[1].L.enabled);
        f.TURN();
        Assert.False(f.ON || f.Lamps[1].L.enabled);
        f.TURN();
        Assert.True(f.Lamps[1].L.enabled && !f.Lamps[0].L.enabled);
    }

    [Fact]
    public void MetersDebugCanvasRearLightsAndPlateShowTheCar()
    {
        carscript car = Car(out seatscript seat);
        meterscript meter = Child<meterscript>(car, "meter");
        meter.mutatok.Add(new meterscript.mutato { tipus = "kmh", T = Node(meter, "needle"), maxAngle = 180f, maxValue = 180f, axis = Vector3.up });
        meter.mutatok.Add(new meterscript.mutato { tipus = "fuel" });
        meter.szamlapok.Add(new meterscript.szamlap { tipus = "distance", value = 100f, text = Child<TextMeshPro>(meter, "odo"), format = "{0:0.00}" });
        carDebugCanvScript dbg = Child<carDebugCanvScript>(car, "debug");
        dbg.car = car;
        foreach (string n in new[] { "Tkmh", "TTank", "TDistance", "Tgear", "TmotorRpm", "Ttemp" })
            typeof(carDebugCanvScript).GetField(n).SetValue(dbg, Child<Text>(dbg, n));
        rearlights rear = Child<rearlights>(car, "rear");
        rear.car = car;
        rear.FLampOn = new Material((Shader)null); rear.RLampOn = new Material((Shader)null);
        rear.FLamp = new Renderer[] { Child<MeshRenderer>(rear, "brake") };
        rear.RLamp = new Renderer[] { Child<MeshRenderer>(rear, "reverse") };
        rear.HLamp = new Renderer[0]; rear.RLight = new GameObject[0]; rear.FLight = new GameObject[0];
        rendszamscript plate = Child<rendszamscript>(car, "plate");
        plate.text = plate.gameObject.AddComponent<TextMeshPro>();
        seat.GetIn();
        car.RB.velocity = car.transform.forward * 25f;
        Engine.Frame();
        Press(KeyCode.I);
        Frames(50);

        Assert.Equal(90f, meter.mutatok[0].T.localEulerAngles.y, 1);
        Assert.Equal(0.3f, meter.mutatok[1].value, 2);
        Assert.StartsWith("100.0", meter.szamlapok[0].text.text);
        Assert.Equal("090", dbg.Tkmh.text);
        Assert.Equal("N", dbg.Tgear.text);
        Assert.Equal(string.Format("{0:0000}", car.Engine.rpm), dbg.TmotorRpm.text);
        Assert.StartsWith("11.", dbg.TTank.text);
        Assert.Equal(string.Format("{0:000.000} km", car.distance), dbg.TDistance.text);
        Assert.Null(rear.FLamp[0].sharedMaterial);

        Input.SetKey(KeyCode.S, true);
        Input.SetKey(KeyCode.LeftControl, true);
        Press(KeyCode.R);
        Assert.Same(rear.FLampOn, rear.FLamp[0].sharedMaterial);
        Assert.Same(rear.RLampOn, rear.RLamp[0].sharedMaterial);
        Assert.Matches(new Regex("^[A-Z]{3}-[0-9]{3}$"), plate.text.text);
    }

    [Fact]
    public void TrailerFollowsCarBrakeLampAndPedalsDriveBicycle()
    {
        carscript car = Car(out seatscript seat);
        car.brakeLamp = Child<flashlightscript>(car, "brakelamp");
        utanfutoscript trailer = new GameObject("trailer").AddComponent<utanfutoscript>();
        trailer.gameObject.AddComponent<Rigidbody>().useGravity = false;
        trailer.CenterOfMass = Node(trailer, "com");
        trailer.CenterOfMassAttached = Node(trailer, "comAttached");
        trailer.CenterOfMassAttached.localPosition = new Vector3(0f, 0f, 1.5f);
        trailer.wheels = new List<WheelCollider> { Child<WheelCollider>(trailer, "twheel") };
        trailer.brakeForce = 500f;
        seat.GetIn();
        Engine.Frame();
        trailer.RefreshCenterOffMass(true, null);
        trailer.brake = car.brakeLamp;
        Assert.Equal(new Vector3(0f, 0f, 1.5f), trailer.RB.centerOfMass);
        Press(KeyCode.I);
        Input.SetKey(KeyCode.S, true);
        Frames(2);
        Assert.True(car.brakeLamp.ON);
        Assert.Equal(500f, trailer.wheels[0].brakeTorque);
        Input.SetKey(KeyCode.S, false);
        Frames(2);
        Assert.Equal(0f, trailer.wheels[0].brakeTorque);

        GameObject pg = new GameObject("player");
        pg.SetActive(false);
        M.player = pg.AddComponent<fpscontroller>();
        M.player.PedalingRpm = 60f;
        M.player.PedalingNm = 40f;
        bikepedalscript bike = Child<bikepedalscript>(null, "bike");
        bike.seat = Child<seatscript>(bike, "saddle");
        bike.seat.inUse = bike.playerUse = true;
        bike.WHDriven = new[] { Child<WheelCollider>(bike, "rear") };
        bike.DrivenWheelSlots = new partslotscript[0];
        bike.pedals = bike.pedalsInverse = bike.pedalFeetHolder = bike.Axis = new Transform[0];
        bike.ratio = 2f;
        bike.gas_tap = 1f;
        bike.pedalInputDebounce = 0.5f;
        Input.SetKey(KeyCode.W, true);
        Frames(3);
        Assert.Equal(20f, bike.WHDriven[0].motorTorque, 3);
    }
}
