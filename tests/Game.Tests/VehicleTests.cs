using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Play;
using F = mainscript.fluidenum;
using IN = inputscript.IN;

// The start car of a new game from the menu, driven with the keys the settings bind; tanks and lights.
public class VehicleTests
{
    public VehicleTests()
    {
        Engine.Reset();
        Scenes.Register();
    }

    static void Press(IN k)
    {
        Key(k, true);
        Engine.Frame();
        Key(k, false);
        Engine.Frame();
    }

    // A new game from the menu with car03 (or the type given) chosen and a fixed seed (or the one given): the start car it keeps.
    internal static carscript Game(itemdatabase.CarType type = itemdatabase.CarType.car03, string seed = "4242")
    {
        SceneManager.LoadScene("SceneMenu");
        Frames(3);
        mainmenuscript.mainmenu.IFseedTMP.text = seed;
        mainmenuscript.mainmenu.chSeed();
        mainmenuscript.mainmenu.chCar((int)type);
        mainmenuscript.mainmenu.PressedLoadScene("SceneNewRandom");
        Frames(2);
        for (int i = 0; i < 300 && mainscript.M.player.RB.isKinematic; i++) Engine.Frame();
        Frames(50);
        return Object.FindObjectOfType<carscript>();
    }

    // The player steps d beside the point and looks at it.
    internal static void Face(Vector3 at, float d)
    {
        fpscontroller p = mainscript.M.player;
        Vector3 side = Vector3.ProjectOnPlane(p.transform.position - at, Vector3.up).normalized;
        p.transform.position = new Vector3(at.x, p.transform.position.y, at.z) + side * d;
        Frames(30);
        LookAt(at);
    }

    // The player (standing or seated) turns his head to the point, aiming again while his head settles.
    internal static void LookAt(Vector3 at)
    {
        fpscontroller p = mainscript.M.player;
        for (int i = 0; i < 3; i++)
        {
            Vector3 dir = at - p.Cam.transform.position, flat = Vector3.ProjectOnPlane(dir, p.transform.up);
            if (p.seat != null) p.FxRot = Vector3.SignedAngle(p.transform.forward, flat, p.transform.up);
            else p.transform.rotation = Quaternion.LookRotation(flat);
            p.FyRot = -Mathf.Asin(Vector3.Dot(dir.normalized, p.transform.up)) * Mathf.Rad2Deg;
            Frames(1);
        }
    }

    // Looks at the driver's seat and taps use.
    internal static seatscript GetIn(carscript car)
    {
        seatscript seat = car.GetComponentInChildren<seatscript>();
        Face(seat.transform.position, 1.2f);
        Press(IN.use);
        Frames(20);
        return seat;
    }

    // Holding the clutch, the gear key.
    static void Shift(IN gear)
    {
        Key(IN.clutch, true);
        Press(gear);
        Key(IN.clutch, false);
    }

    [Fact]
    public void UseOnTheSeatSeatsThePlayerAndGetOutPutsHimBesideTheCar()
    {
        carscript car = Game();
        fpscontroller p = mainscript.M.player;
        Assert.Equal(itemdatabase.CarType.car03, car.carType);
        Assert.True(car.gameObject.activeInHierarchy);
        Assert.True(TerrainGenerationSettings.staticReference.StartCar01 == null);
        seatscript seat = GetIn(car);
        Assert.True(seat.inUse && car.driving && car.isPlayerDriving);
        Assert.Same(car, p.Car);
        Assert.Same(seat.sitPos, p.transform.parent);
        float head = p.Th.position.y;

        Press(IN.use);
        Assert.Null(p.Car);
        // the places tried rise at most two steps above the head
        Assert.True(p.transform.position.y < head + 0.25f);
        Assert.False(seat.inUse || car.driving || car.isPlayerDriving);
        Assert.Null(p.transform.parent);
        Assert.InRange(Vector3.ProjectOnPlane(p.transform.position - seat.transform.position, Vector3.up).magnitude, 0.3f, 3f);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void DrivingRunsTheEngineMovesTheCarBurnsFuelAndTheBrakeAndAnEmptyTankStopIt()
    {
        carscript car = Game();
        GetIn(car);
        Press(IN.handbrake);
        Press(IN.ignition);
        Assert.True(car.ignition);
        Assert.Equal(car.Engine.idleRpm, car.Engine.rpm);
        Shift(IN.gear1);
        Assert.Equal(1, car.gear);
        Frames(10);
        Assert.Equal(car.gearstick.seqUAngle, car.gearstick.Transmission.localEulerAngles.y, 2);

        float fuel = car.Tank.F.GetAmount(), driven = mainscript.DistanceRead();
        Vector3 at = car.transform.position;
        Key(IN.throttle, true);
        Frames(100);
        Assert.True(car.Engine.rpm >= car.Engine.idleRpm); // in gear the engine follows the wheels
        Assert.True(Vector3.Dot(car.transform.position - at, car.transform.forward) > 1f);
        Assert.True(car.speed > 5f && car.distance > 0.001f);
        Assert.True(mainscript.DistanceRead() > driven);
        Assert.True(car.Tank.F.GetAmount() < fuel);

        Key(IN.throttle, false);
        Key(IN.brake, true);
        float v = car.speed;
        Frames(20);
        Assert.True(car.speed < v / 2f);
        Key(IN.brake, false);
        car.Tank.F.fluids.Clear();
        Frames(2);
        Assert.Equal(0f, car.Engine.rpm);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void LightsCycleWhileTheIgnitionIsOnAndTheMetersDebugCanvasAndBrakeLampShowTheCar()
    {
        carscript car = Game();
        GetIn(car);
        headlightscript h = car.GetComponentInChildren<headlightscript>();
        Press(IN.lights);
        Frames(30);
        Assert.Equal(1, h.currentState);
        Assert.True(h.states[1].L.enabled && !h.states[0].L.enabled);
        Assert.Equal(0f, h.states[1].L.intensity);
        Press(IN.ignition);
        Frames(2);
        Assert.Equal(h.states[1].intensity, h.states[1].L.intensity);
        Press(IN.lights);
        Frames(30);
        Assert.Equal(2, h.currentState);
        Assert.Equal(h.states[2].intensity, h.states[2].L.intensity);

        Shift(IN.gear1);
        Key(IN.throttle, true);
        Frames(50);
        meterscript meter = car.GetComponentInChildren<meterscript>();
        carDebugCanvScript dbg = car.GetComponentInChildren<carDebugCanvScript>();
        Assert.Equal(car.speed, meter.mutatok[0].value);
        Assert.Equal(car.speed / 180f * 270f, meter.mutatok[0].T.localEulerAngles.z, 2);
        Assert.Equal(car.Tank.F.GetAmount() / car.Tank.F.maxC, meter.mutatok[2].value, 4);
        Assert.Equal(car.distance, meter.szamlapok[0].value, 4);
        Assert.Equal(string.Format("{0:00000.0}", meter.szamlapok[0].value), meter.szamlapok[0].text.text);
        Assert.Equal(string.Format("{0:000}", car.speed), dbg.Tkmh.text);
        Assert.Equal("1", dbg.Tgear.text);
        Assert.Equal(string.Format("{0:0000}", car.Engine.rpm), dbg.TmotorRpm.text);

        rearlights rear = car.GetComponentInChildren<rearlights>();
        Key(IN.throttle, false);
        Key(IN.brake, true);
        Frames(2);
        Assert.True(car.brakeLamp.ON);
        Assert.Same(rear.FLampOn, rear.FLamp[0].sharedMaterial);
        Shift(IN.reverse);
        Assert.Same(rear.RLampOn, rear.RLamp[0].sharedMaterial);
        Key(IN.brake, false);
        Frames(2);
        Assert.False(car.brakeLamp.ON);
        Assert.Matches(new Regex("^[A-Z]{3}-[0-9]{3}$"), car.GetComponentInChildren<rendszamscript>().text.text);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ManualGearsShiftOnlyWithClutchAndNeutralOrClutchCarriesNoTorque()
    {
        carscript car = Game();
        GetIn(car);
        Press(IN.ignition);
        Press(IN.gear1);
        Assert.Equal(0, car.gear);
        Key(IN.throttle, true);
        Frames(3);
        Assert.True(car.Engine.rpm > car.Engine.idleRpm);
        Assert.Equal(0f, car.wheels[2].W.motorTorque);

        Key(IN.clutch, true);
        Press(IN.gear4);
        Assert.Equal(4, car.gear);
        Assert.Equal(0f, car.wheels[2].W.motorTorque);
        Press(IN.reverse);
        Assert.Equal(-1, car.gear);
        Key(IN.clutch, false);
        Frames(2);
        Assert.True(car.wheels[2].W.motorTorque < 0f);
    }

    // The start car with the auto shift on, its driver in: handbrake off, engine started, the throttle held.
    static carscript AutoShiftAway()
    {
        carscript car = Game();
        settingsscript.s.S.BAutoShift = true;
        GetIn(car);
        Press(IN.handbrake);
        Press(IN.ignition);
        Key(IN.throttle, true);
        return car;
    }

    [Fact]
    public void AutoShiftTakesFirstOnThrottleFollowsTheRevsAndBrakeAtAStopBacksUp()
    {
        carscript car = AutoShiftAway();
        Frames(2);
        Assert.Equal(1, car.gear);
        car.Engine.rpm = car.Engine.maxRpm * 0.99f;
        Engine.Frame();
        Assert.Equal(1, car.gear); // a shift waits autoShiftMinTime after the last
        Frames(25);
        car.Engine.rpm = car.Engine.maxRpm * 0.99f;
        Engine.Frame();
        Assert.Equal(2, car.gear);
        Key(IN.throttle, false);
        Frames(25);
        car.Engine.rpm = car.Engine.idleRpm;
        Engine.Frame();
        Assert.Equal(1, car.gear);

        // At a stop the brake pedal selects reverse, drives, and nothing brakes.
        car.RB.velocity = Vector3.zero;
        Key(IN.brake, true);
        Frames(27);
        Assert.Equal(-1, car.gear);
        Assert.True(car.wheels[2].W.motorTorque < 0f);
        Assert.Equal(0f, car.wheels[2].W.brakeTorque);
    }

    [Fact]
    public void KeyStartsOnlyOnTheEnginesFuelAndWaterInTheTankCutsTheTorque()
    {
        carscript car = Game();
        car.Tank.F.fluids[0] = new mainscript.fluid(F.water, 10f);
        GetIn(car);
        Press(IN.ignition);
        Assert.True(car.ignition);
        Assert.Equal(0f, car.Engine.rpm);

        Press(IN.ignition);
        car.Tank.F.ChangeOne(10f, F.gas);
        Press(IN.ignition);
        Assert.Equal(car.Engine.idleRpm, car.Engine.rpm);
        Shift(IN.gear1);
        Key(IN.throttle, true);
        Frames(2);
        Assert.Equal(0.5f * car.Engine.maxNm * car.gears[2].ratio / 2f, car.wheels[2].W.motorTorque, 0);
    }

    [Fact]
    public void TheBrakeLampBrakesTheTrailerPedalsDriveTheBicycleAndAFlashlightKeepsItsUnbrokenLamps()
    {
        carscript car = Game();
        utanfutoscript trailer = new GameObject("trailer").AddComponent<utanfutoscript>();
        trailer.gameObject.AddComponent<Rigidbody>().useGravity = false;
        trailer.CenterOfMass = new GameObject("com").transform;
        trailer.CenterOfMassAttached = new GameObject("comAttached").transform;
        trailer.CenterOfMassAttached.SetParent(trailer.transform, false);
        trailer.CenterOfMassAttached.localPosition = new Vector3(0f, 0f, 1.5f);
        trailer.wheels = new List<WheelCollider> { new GameObject("twheel").AddComponent<WheelCollider>() };
        trailer.brakeForce = 500f;
        GetIn(car);
        trailer.RefreshCenterOffMass(true, null);
        trailer.brake = car.brakeLamp;
        Assert.Equal(new Vector3(0f, 0f, 1.5f), trailer.RB.centerOfMass);
        Press(IN.ignition);
        Key(IN.brake, true);
        Frames(2);
        Assert.Equal(500f, trailer.wheels[0].brakeTorque);
        Key(IN.brake, false);
        Frames(2);
        Assert.Equal(0f, trailer.wheels[0].brakeTorque);

        fpscontroller p = mainscript.M.player;
        p.PedalingRpm = 60f;
        p.PedalingNm = 40f;
        bikepedalscript bike = new GameObject("bike").AddComponent<bikepedalscript>();
        bike.seat = car.GetComponentInChildren<seatscript>();
        bike.playerUse = true;
        bike.WHDriven = new[] { new GameObject("rear").AddComponent<WheelCollider>() };
        bike.DrivenWheelSlots = new partslotscript[0];
        bike.pedals = bike.pedalsInverse = bike.pedalFeetHolder = bike.Axis = new Transform[0];
        bike.ratio = 2f;
        bike.gas_tap = 1f;
        bike.pedalInputDebounce = 0.5f;
        Key(IN.throttle, true);
        Frames(3);
        Assert.Equal(20f, bike.WHDriven[0].motorTorque, 3);

        flashlightscript f = new GameObject("flashlight").AddComponent<flashlightscript>();
        GameObject g = new GameObject("glass");
        g.SetActive(false);
        breakablescript glass = g.AddComponent<breakablescript>();
        f.Lamps.Add(new flashlightscript.Lamp { L = new GameObject("bulb").AddComponent<Light>(), breakable = glass });
        f.Lamps.Add(new flashlightscript.Lamp { L = new GameObject("bulb2").AddComponent<Light>() });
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
    public void StreamFillsOnlyAnOpenTankUpToItsSizeAndADirectPourTakesOnlyWhatFits()
    {
        carscript car = Game();
        tankcapscript to = car.Tank.TC[0];
        tankcapscript from = Play.Spawn("canister", car.transform.position + Vector3.right * 3f).GetComponentInChildren<tankcapscript>();
        from.noPour = true;
        Engine.Frame();
        tankcapparticledetectionscript stream = from.ps.GetComponent<tankcapparticledetectionscript>();
        car.Tank.F.fluids[0].amount = 38f;
        from.poured = 4f;
        to.valve = 0f;
        stream.Tankolas(to, 1);
        Assert.Equal(38f, car.Tank.F.GetAmount());
        to.valve = 1f;
        stream.Tankolas(to, 1);
        Assert.Equal(40f, car.Tank.F.GetAmount(), 4);
        Assert.Equal(0.05f, car.Tank.F.GetPercent(F.water), 4);

        // The player's pour: what does not fit stays in the source.
        car.Tank.F.fluids[0].amount = 37f;
        car.Tank.F.pour(from.Tank.F, 4f, true);
        Assert.Equal(40f, car.Tank.F.GetAmount(), 4);
        Assert.Equal(9f, from.Tank.F.GetAmount(), 4);
    }

    // A new game starts with the player on foot, beside the scene's first start car; use at its seat seats him.
    [Fact]
    public void ANewGameStartsOnFootAndUseAtTheSeatSeatsThePlayer()
    {
        carscript car = Game(itemdatabase.CarType.car01);
        fpscontroller p = mainscript.M.player;
        Assert.True(p.seat == null && p.Car == null && p.lastCar == null && !p.Bsitting);
        seatscript seat = GetIn(car);
        Assert.True(p.Bsitting && seat.inUse);
        Assert.Same(seat, p.seat);
        Assert.Same(car, p.lastCar);
        Assert.Empty(Engine.Errors);
    }

    // A canister of the loot spot's spawn carried to the parked start car with the walk and pickup keys, both
    // caps opened with the use key, the canister lifted with the move button, turned and tipped with the rotate button and
    // the mouse, and its stream held on the car's cap: the tank gains what the canister pours.
    [Fact]
    public void ALootCanisterTippedOverTheCarsOpenedCapPoursItsFuelIntoTheTank()
    {
        carscript car = Game();
        fpscontroller p = mainscript.M.player;
        tankcapscript to = car.Tank.TC[0];
        GetIn(car);
        Press(IN.use); // in and out of the parked car first: out again, his rays still look past his own body to what lies low
        var spot = Object.Instantiate(itemdatabase.d.buildings[0], to.transform.position + car.transform.right * 4f + car.transform.forward * 3f, Quaternion.identity)
            .GetComponentInChildren<newRandomStuffSpawnScript>();
        tankscript can = null;
        while (can == null) { spot.Spawn(); can = System.Array.Find(Object.FindObjectsOfType<tankscript>(), t => t.name == "canister(Clone)"); }
        Assert.Equal(F.gas, Assert.Single(can.F.fluids).type);
        tankcapscript from = can.GetComponentInChildren<tankcapscript>();
        float full = can.F.GetAmount();
        Frames(40);
        Walk(() => can.transform.position, 2.5f);
        Look(from.transform.position);
        Press(IN.use);
        Take<tankscript>(can.gameObject);
        WalkToCap(car);
        Press(IN.use);
        Assert.True(from.valve > 0f && to.valve > 0f);
        Assert.Equal(full, can.F.GetAmount()); // carried upright, the open canister spills nothing

        p.FyRot = 0f;
        Drag(IN.move, () => new Vector3(0f, 5f), () => from.transform.position.y > to.transform.position.y + 0.5f);
        Drag(IN.rotate, () => new Vector3(-5f * Mathf.Sign(Vector3.SignedAngle(can.transform.forward, p.transform.forward, Vector3.up)), 0f),
            () => Vector3.Angle(Vector3.ProjectOnPlane(can.transform.forward, Vector3.up), p.transform.forward) < 2f);
        Drag(IN.rotate, () => new Vector3(0f, 5f), () => from.angle > 170f);
        Vector3 miss() => Vector3.ProjectOnPlane(to.transform.position - from.transform.position, Vector3.up);
        Drag(IN.move, () => Vector3.ClampMagnitude(new Vector3(Vector3.Dot(miss(), p.transform.right), 0f, Vector3.Dot(miss(), p.transform.forward)) * 20f, 5f),
            () => miss().magnitude < 0.005f && can.GetComponent<Rigidbody>().velocity.magnitude < 0.01f);
        float fuel = car.Tank.F.GetAmount(), left = can.F.GetAmount();
        Frames(100);
        Assert.True(car.Tank.F.GetAmount() > fuel + 0.5f);
        Assert.Equal(left - can.F.GetAmount(), car.Tank.F.GetAmount() - fuel, 3);
        Assert.Empty(Engine.Errors);
    }

    // Walks beside the car's fuel cap (a car not parked rolls away) and looks at it.
    static void WalkToCap(carscript car)
    {
        Transform cap = car.Tank.TC[0].transform;
        Walk(() => cap.position + car.transform.right, 0.2f);
        Look(cap.position);
    }

    // Walks with the forward key, turning toward the point, until within d of it.
    static void Walk(System.Func<Vector3> at, float d)
    {
        fpscontroller p = mainscript.M.player;
        Key(IN.forward, true);
        for (int i = 0; i < 600 && Vector3.ProjectOnPlane(at() - p.transform.position, Vector3.up).magnitude > d; i++)
        {
            p.transform.rotation = Quaternion.LookRotation(Vector3.ProjectOnPlane(at() - p.transform.position, Vector3.up));
            Engine.Frame();
        }
        Key(IN.forward, false);
        Frames(20);
    }

    // Holding a mouse button, moves the mouse (x, y and the wheel) as asked each frame until done.
    static void Drag(IN button, System.Func<Vector3> mouse, System.Func<bool> done)
    {
        string[] axes = { Axis(IN.lookX), Axis(IN.lookY), Axis(IN.scroll) };
        Key(button, true);
        for (int i = 0; i < 300 && !done(); i++)
        {
            Vector3 m = mouse();
            for (int a = 0; a < 3; a++) Input.SetAxis(axes[a], m[a]);
            Engine.Frame();
        }
        foreach (string a in axes) Input.SetAxis(a, 0f);
        Key(button, false);
        Frames(10);
    }

    static string Axis(IN k) => settingsscript.s.S.inputs[(int)k].keys[0].inputAxis;

    // The car's cap, looked at, names the fuel in its tank.
    [Fact]
    public void TheCarsCapTextNamesItsFuel()
    {
        carscript car = Game();
        WalkToCap(car);
        Frames(1);
        Assert.Equal("30 / 40 liter\n100% Gasoline", mainscript.M.player.capString);
    }

    // The start car put on a slope of 8-10 degrees of the scene's terrain sits on its four wheels; the handbrake
    // holds it, released (in neutral) it rolls down.
    [Fact]
    public void OnASlopeTheCarSitsOnFourWheelsTheHandbrakeHoldsItAndReleasedItRollsDown()
    {
        carscript car = OnSlope(1f);
        Vector3 uphill = car.transform.forward;
        Assert.All(car.wheels, k => Assert.True(k.W.isGrounded));
        Vector3 a = car.transform.position;
        Frames(500);
        Assert.True(Vector3.Distance(car.transform.position, a) < 0.03f);
        Press(IN.handbrake);
        Frames(100);
        Assert.Equal(0, car.gear);
        Assert.True(Vector3.Dot(car.transform.position - a, uphill) < -1f);
    }

    // Seated in the start car on a slope, his look finds the radio's knobs past his own body: scroll and use turn them.
    [Fact]
    public void SeatedInTheCarOnASlopeThePlayerTurnsTheRadiosKnobs()
    {
        carscript car = OnSlope(1f);
        Press(IN.ignition);
        radioscript r = car.GetComponentInChildren<radioscript>();
        foreach (usablescript k in new[] { r.Bvolume, r.Btune })
        {
            LookAt(k.transform.position);
            Key(IN.scroll, true);
            Frames(5);
            Key(IN.scroll, false);
        }
        LookAt(r.BChangeAMFM.transform.position);
        Press(IN.use);
        Assert.True(r.v > 0f && r.currentTeker > 0f && r.amfm);
    }

    // Parked nose-down on a slope with its fuel cap opened by the use key, the start car keeps its fuel.
    [Fact]
    public void ParkedNoseDownOnASlopeTheCarsOpenCapKeepsItsFuel()
    {
        carscript car = OnSlope(-1f);
        Press(IN.use);
        WalkToCap(car);
        Press(IN.use);
        float fuel = car.Tank.F.GetAmount();
        Frames(500);
        Assert.True(car.Tank.TC[0].valve > 0f);
        Assert.Equal(fuel, car.Tank.F.GetAmount());
    }

    // The start car (seed 1) with the player in its seat put on a slope of 8-10 degrees, nose up (1) or down (-1).
    static carscript OnSlope(float up)
    {
        carscript car = Game(seed: "1"); // a seed whose terrain has such slopes near the start (4242 has none over 6 degrees)
        GetIn(car);
        Vector3 uphill = Slope(car.transform.position, out Vector3 at);
        car.transform.position = at + Vector3.up * 0.3f;
        car.transform.rotation = Quaternion.LookRotation(uphill * up);
        Frames(100);
        return car;
    }

    // A spot of the terrain near the point, sloping 8-10 degrees alike under the whole car (found by rays from above); the way up it.
    static Vector3 Slope(Vector3 near, out Vector3 at)
    {
        for (int i = 0; i < 3600; i++)
        {
            at = near + new Vector3(i % 60 - 30, 0f, i / 60 - 30) * 3f;
            Physics.Raycast(at + Vector3.up * 100f, Vector3.down, out RaycastHit h, 200f);
            at = h.point;
            Vector3 n = h.normal;
            bool even = Vector3.Angle(n, Vector3.up) is > 8f and < 10f;
            for (int c = 0; c < 4 && even; c++)
                even = Physics.Raycast(at + new Vector3(c % 2 * 4f - 2f, 100f, c / 2 * 4f - 2f), Vector3.down, out h, 200f) && Mathf.Abs(Vector3.Dot(h.point - at, n)) < 0.02f;
            if (even) return Vector3.ProjectOnPlane(-n, Vector3.up).normalized;
        }
        throw new Xunit.Sdk.XunitException("no slope");
    }

    // At full throttle with the auto shift the engine revs up with the speed in first and the car shifts up to
    // second and third; the rpm meter shows the engine's rpm.
    [Fact]
    public void FullThrottleRevsTheEngineWithTheSpeedAndTheAutoShiftTakesSecondAndThird()
    {
        carscript car = AutoShiftAway();
        Frames(20);
        Assert.Equal(1, car.gear);
        float rpm = car.Engine.rpm, kmh = car.speed;
        Frames(20);
        Assert.True(car.gear == 1 && car.speed > kmh && car.Engine.rpm > rpm + 500f);
        var gears = new List<int>();
        for (int i = 0; i < 500 && car.gear < 3; i++) { Engine.Frame(); if (!gears.Contains(car.gear)) gears.Add(car.gear); }
        Assert.Equal(new[] { 1, 2, 3 }, gears);
        Assert.Equal(car.Engine.rpm, car.GetComponentInChildren<meterscript>().mutatok[1].value);
        Assert.Empty(Engine.Errors);
    }
}
