/*
 * Each frame, Update picks where the driving values come from: this player's keys, the last values
 * another player sent, or a push grip when nobody drives. It then eases the steering, drives the
 * engine through RunEngine and updates the brake lamp, horn and speed display. FixedUpdate keeps
 * speed and distance. Changes made locally go to the network through sns.s only when multiplayer
 * is on and setid is set. The UpdMulti methods apply received values without sending them back.
 */
using System;
using System.Collections.Generic;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A vehicle. While a driver seat is in use it reads the driving inputs (or the values another
/// player sends), runs the engine and gearbox, and puts motor torque, brake torque and steer angle
/// on its wheels. gears[0] is reverse, gears[1] neutral, so gear g uses gears[g + 1].
/// </summary>
public class carscript : MonoBehaviour
{
    /// <summary>
    /// Gear ratio: engine rpm is wheel rpm times it, and motor torque is scaled by it; a zero ratio
    /// disengages the engine.
    /// </summary>
    [Serializable]
    public class gearData
    {
        public float ratio;
    }
    /// <summary>
    /// Driven wheels share the motor torque, steered wheels take the steer angle, and handbrake
    /// wheels also get handbrake torque; a wheel with a slot is enabled only while a wheel part
    /// sits in it.
    /// </summary>
    [Serializable]
    public class kerek
    {
        public WheelCollider W;
        public partslotscript slot;
        public bool driven, steered, handbrake;
    }
    /// <summary>
    /// GotDirty turns the dirt on; nothing here turns it off again.
    /// </summary>
    [Serializable]
    public class bloodData
    {
        public bool ON;
        public GameObject G;
        public void GotDirty()
        {
            ON = true;
            if (G != null)
                G.SetActive(true);
        }
    }

    public Rigidbody RB;
    public itemdatabase.CarType carType;
    /// <summary>
    /// carid names this car in every network message, and nothing is sent while setid is false.
    /// </summary>
    public int carid;
    public bool setid;
    public List<kerek> wheels = new List<kerek>();
    public gearData[] gears = new gearData[0];
    /// <summary>
    /// SetGear keeps gear within -1..gears.Length - 2.
    /// </summary>
    public int gear;
    public float steerAngle, steerSpeed = 3f;
    public float steer, gas, brake, clutch, horn, handbrake, prevHandBrake;
    public bool BhandBrake;
    public float brakeForce, handbrakeForce;
    /// <summary>
    /// Copied from ignition at the start of each Update and used for the brake lamp.
    /// </summary>
    public bool ignition, localIgnition;
    public int lampak;
    public tankscript Tank;
    public enginescript Engine;
    public gearstickScript gearstick;
    public flashlightscript brakeLamp;
    public interiorLightScript interior;
    public AudioSource hornSource;
    public bloodData blood = new bloodData();
    public Transform CustomSpace;
    public GameObject KmhObj, DebugObj;
    public Transform LHDrivePos, RHDrivePos, LLDrivePos, RLDrivePos;
    public bool driving, driving2, isPlayerDriving, isPlayerDriving2, isMultiDriving, isMultiDriving2;
    public float groundSoundM = 1f, springSoundM = 1f, springPitchM = 1f, slideAngle = 15f, maxSlideVolumeSpeed = 10f;
    public float speed, distance;
    /// <summary>
    /// While locked, the player's input is ignored and Lock makes the body kinematic.
    /// </summary>
    public bool locked;

    /// <summary>
    /// steer eases toward steerTarget; lastShift spaces out automatic shifts.
    /// </summary>
    float steerTarget, lastShift;
    /// <summary>
    /// Last values received from a remote driver, used only while a multi flag is set.
    /// </summary>
    float multiSteer, multiHorn, multiGas, multiBrake, multiClutch;
    bikepedalscript bike;
    pushgripable[] grips;
    Text kmhText;

    /// <summary>
    /// steerTarget starts at steer so the wheels don't swing on the first frame.
    /// </summary>
    void Start()
    {
        if (RB == null)
            RB = GetComponent<Rigidbody>();
        mainscript.M.Cars.Add(this);
        if (KmhObj != null)
        {
            KmhObj.SetActive(mainscript.M.Showkmh);
            kmhText = KmhObj.GetComponentInChildren<Text>(true);
        }
        bike = GetComponentInChildren<bikepedalscript>();
        grips = GetComponentsInChildren<pushgripable>();
        steerTarget = steer;
        UpdWheelLockSize();
    }

    void OnDestroy()
    {
        if (mainscript.M)
            mainscript.M.Cars.Remove(this);
    }

    void FixedUpdate()
    {
        if (RB == null)
            return;
        // km/h, and km driven; the player's own driving also goes to the stats.
        speed = RB.velocity.magnitude * 3.6f;
        // Example: at 10 m/s speed is 36 km/h, and a 0.02 s step adds 10 × 0.02 × 0.001 = 0.0002
        // km.
        float d = RB.velocity.magnitude * Time.fixedDeltaTime * 0.001f;
        distance += d;
        if (isPlayerDriving || isPlayerDriving2)
            mainscript.DistanceWrite(d);
    }

    void Update()
    {
        localIgnition = ignition;
        // The seats set the multi flags every frame a remote player sits in them.
        bool multiDriven = isMultiDriving || isMultiDriving2;
        // The flags are read before being cleared, so a remote driver keeps control only while a
        // seat sets them again each frame.
        isMultiDriving = isMultiDriving2 = false;
        bool playerDriven = (isPlayerDriving || isPlayerDriving2) && !locked;
        if (playerDriven)
            ReadInput();
        else if (multiDriven)
        {
            steerTarget = multiSteer;
            horn = multiHorn;
            gas = multiGas;
            brake = multiBrake;
            clutch = multiClutch;
        }
        else
        {
            // With no driver, clutch keeps its last value; if several push grips are in use, the
            // last one in the list steers.
            gas = brake = horn = 0f;
            foreach (pushgripable pg in grips)
                if (pg != null && pg.inuse)
                    steerTarget = pg.steerValue;
        }
        // Example: with steerSpeed 3 and a 0.02 s frame, steer moves 0.06 per frame, so going from
        // 0 to 1 takes about 17 frames.
        steer = Mathf.MoveTowards(steer, steerTarget, steerSpeed * Time.deltaTime);
        handbrake = BhandBrake ? 1f : 0f;
        if (handbrake != prevHandBrake)
        {
            prevHandBrake = handbrake;
            // The handbrake is sent only when it changes; floats are sent every frame below.
            if (playerDriven && mainscript.M.multi && setid)
                sns.s.SCarHandbrake(carid, handbrake);
        }
        RunEngine();
        // The lamp is switched only when its state differs from the wanted one, so TurnOn and
        // TurnOff run once per change.
        if (brakeLamp != null && brakeLamp.ON != (localIgnition && brake > 0.01f))
        {
            if (brakeLamp.ON)
                brakeLamp.TurnOff(false);
            else
                brakeLamp.TurnOn(false);
        }
        if (hornSource != null)
        {
            if (horn > 0f && !hornSource.isPlaying)
                hornSource.Play();
            else if (horn <= 0f && hornSource.isPlaying)
                hornSource.Stop();
        }
        if (kmhText != null)
            kmhText.text = string.Format("{0:0}", speed);
        if (playerDriven && mainscript.M.multi && setid)
            sns.s.SCarFloats(carid, steer, horn, gas, brake, clutch, bike != null ? bike.gas : 0f);
    }

    void ReadInput()
    {
        inputscript i = inputscript.i;
        gas = i.throttle;
        brake = i.GetKey(inputscript.IN.brake) ? 1f : 0f;
        horn = i.GetKey(inputscript.IN.horn) ? 1f : 0f;
        steerTarget = i.steer;
        if (i.GetKeyDown(inputscript.IN.ignition))
            Ignition(!ignition, true);
        if (i.GetKeyDown(inputscript.IN.handbrake))
            BhandBrake = !BhandBrake;
        if (i.GetKeyDown(inputscript.IN.lights))
            Lights();
        settingsscript.setting S = settingsscript.s.S;
        // With automatic clutch the clutch stays at 0, so a gear with a non-zero ratio is always
        // engaged.
        if (S.BAutoClutch || S.BAutoShift)
        {
            clutch = 0f;
            if (S.BAutoShift)
                AutoShift();
            else if (i.GetKeyDown(inputscript.IN.upshift))
                SetGear(gear + 1, true);
            else if (i.GetKeyDown(inputscript.IN.downshift))
                SetGear(gear - 1, true);
        }
        else
        {
            clutch = i.bclutch ? 1f : 0f;
            // Manual gears change only while the clutch is held; the six keys from gear1 on select
            // gears 1 to 6, and SetGear clamps any gear the car lacks.
            if (i.bclutch)
            {
                if (i.GetKeyDown(inputscript.IN.reverse))
                    SetGear(-1, true);
                if (i.GetKeyDown(inputscript.IN.neutral))
                    SetGear(0, true);
                for (int g = 0; g < 6; g++)
                    if (i.GetKeyDown(inputscript.IN.gear1 + g))
                        SetGear(g + 1, true);
            }
        }
    }

    /// <summary>
    /// Throttle takes a gear from neutral or reverse, the brake at a stop selects reverse (where
    /// throttle and brake swap), and the rpm moves the forward gears up and down.
    /// </summary>
    void AutoShift()
    {
        // Example: idle 800 and max 6000 rpm shift up above 5480 and down below 2360, at most once
        // per autoShiftMinTime.
        if (Engine != null && Time.time - lastShift >= mainscript.M.autoShiftMinTime)
        {
            if (gear <= 0 && gas > 0f)
                SetGear(1, true);
            else if (gear >= 0 && brake > 0f && speed < mainscript.M.autoShiftStopSpeed)
                SetGear(-1, true);
            else if (gear > 0 && Engine.rpm > Mathf.Lerp(Engine.idleRpm, Engine.maxRpm, 0.9f))
                SetGear(gear + 1, true);
            else if (gear > 1 && Engine.rpm < Mathf.Lerp(Engine.idleRpm, Engine.maxRpm, 0.3f))
                SetGear(gear - 1, true);
        }
        if (gear == -1)
        {
            // In reverse the brake key drives and the throttle brakes; the swap is repeated every
            // frame spent in reverse.
            float g = gas;
            gas = brake;
            brake = g;
        }
    }

    void SetGear(int g, bool send)
    {
        // Example: with 8 gears the highest gear is 6, and a request for 9 becomes 6.
        g = Mathf.Clamp(g, -1, gears.Length - 2);
        if (g == gear)
            return;
        if (gearstick != null)
        {
            // The gearstick animation follows the direction of the change; neutral has its own.
            if (g == 0)
                gearstick.ShiftN();
            else if (g > gear)
                gearstick.ShiftU();
            else
                gearstick.ShiftD();
        }
        gear = g;
        lastShift = Time.time;
        // Received gears come in with send false, so they are not echoed back.
        if (send && mainscript.M.multi && setid)
            sns.s.SCarGear(carid, gear);
    }

    /// <summary>
    /// Turning the key on starts the engine when the tank can feed it; off stops it.
    /// </summary>
    void Ignition(bool on, bool send)
    {
        ignition = on;
        bool start = false;
        if (Engine != null)
        {
            if (!on)
                Engine.rpm = 0f;
            else if (Engine.rpm <= 0f && Tank != null && Tank.F.canRun(Engine.consumption, 1f) > 0f)
            {
                Engine.rpm = Engine.idleRpm;
                start = true;
                if (gearstick != null)
                    gearstick.Kick();
            }
        }
        if (send && mainscript.M.multi && setid)
            sns.s.SCarIgnition(carid, ignition, start, Engine != null ? Engine.rpm : 0f);
    }

    void Lights()
    {
        // Cycles 0, 1, 2, 0; every headlight switches its own state on each press.
        lampak = (lampak + 1) % 3;
        foreach (headlightscript h in GetComponentsInChildren<headlightscript>())
            h.SwitchState();
        if (mainscript.M.multi && setid)
            sns.s.SCarLamp(carid, lampak, interior != null ? interior.data.state : 0);
    }

    /// <summary>
    /// The engine revs freely toward the throttle's rpm and follows the wheels when a gear is
    /// engaged; it burns fuel by rpm and stops when the tank can no longer feed it.
    /// </summary>
    void RunEngine()
    {
        float motor = 0f;
        if (Engine != null && Engine.rpm > 0f)
        {
            // The fuel factor from the tank also scales the torque, and without a tank it is 0,
            // which stops the engine.
            float fuel = Tank != null ? Tank.F.canRun(Engine.consumption, 1f) : 0f;
            if (!ignition || fuel <= 0f)
                Engine.rpm = 0f;
            else
            {
                float ratio = gears[gear + 1].ratio;
                // Clutch above 0.5 or a zero ratio leaves the engine free; otherwise it is locked
                // to the wheels.
                float engage = ratio == 0f ? 0f : 1f - clutch;
                float rpm = Mathf.MoveTowards(Engine.rpm, Mathf.Lerp(Engine.idleRpm, Engine.maxRpm, gas), mainscript.rpmChange * Time.deltaTime);
                if (engage > 0.5f)
                    rpm = Mathf.Abs(WheelRpm() * ratio);
                Engine.rpm = Mathf.Clamp(rpm, Engine.idleRpm, Engine.maxRpm);
                // Torque is cut when the unclamped rpm reaches maxRpm, so the wheels can't push
                // the engine faster.
                if (rpm < Engine.maxRpm)
                    motor = gas * Engine.maxNm * fuel * ratio * engage;
                // Consumption grows with rpm: at half of maxRpm it is half of defConsumption per
                // second.
                Tank.F.ChangeWithoutMix(-mainscript.M.defConsumption * Engine.rpm / Engine.maxRpm * Time.deltaTime);
                Tank.Upd(false);
            }
        }
        int n = 0;
        foreach (kerek k in wheels)
            if (k.driven && k.W.enabled)
                n++;
        foreach (kerek k in wheels)
        {
            // Without an engine (a bicycle) the pedals drive the wheels.
            if (k.driven && Engine != null)
                k.W.motorTorque = motor / Mathf.Max(n, 1);
            // Brake torque goes to every wheel, handbrake torque only to handbrake wheels.
            k.W.brakeTorque = brake * brakeForce + (k.handbrake ? handbrake * handbrakeForce : 0f);
            if (k.steered)
                k.W.steerAngle = steer * steerAngle;
        }
    }

    float WheelRpm()
    {
        float r = 0f;
        int n = 0;
        foreach (kerek k in wheels)
        {
            if (k.driven && k.W.enabled)
            {
                r += k.W.rpm;
                n++;
            }
        }
        // Average over enabled driven wheels, 0 when there are none, which makes an engaged engine
        // drop to idle.
        return n == 0 ? 0f : r / n;
    }

    /// <summary>
    /// A vehicle stored in another is frozen in place until it is let go.
    /// </summary>
    public void Lock(bool _lock)
    {
        locked = _lock;
        if (RB != null)
            RB.isKinematic = _lock;
    }

    /// <summary>
    /// After a part change: a wheel slot's collider works only with a wheel in it, sized by that
    /// wheel.
    /// </summary>
    public void UpdWheelLockSize()
    {
        foreach (kerek k in wheels)
        {
            // Wheels without a slot keep their collider and radius as set.
            if (k.slot == null)
                continue;
            wheelscript w = k.slot.part != null ? k.slot.part.p.wheel : null;
            k.W.enabled = w != null;
            if (w != null)
            {
                w.Refresh();
                k.W.radius = w.radius;
            }
        }
    }

    /// <summary>
    /// Only stored here; Update applies them while a remote driver's flag is set.
    /// </summary>
    public void UpdMultiValues(CSteamID _sid, float _steer, float _horn, float _gas, float _brake, float _clutch, float _bikeGas)
    {
        multiSteer = _steer;
        multiHorn = _horn;
        multiGas = _gas;
        multiBrake = _brake;
        multiClutch = _clutch;
        if (bike != null)
            bike.multiGas = _bikeGas;
    }

    public void UpdMultiHandbrake(float _handbrake)
    {
        BhandBrake = _handbrake > 0.5f;
        // prevHandBrake is set too, so Update sees no change and doesn't send the value back.
        handbrake = prevHandBrake = _handbrake;
    }

    public void UpdMultiGear(int _gear)
    {
        SetGear(_gear, false);
    }

    public void UpdMultiIgnition(bool _ignition, bool _start, float _rpm)
    {
        // Applied as received, without the fuel check a local ignition makes.
        ignition = _ignition;
        if (Engine != null)
            Engine.rpm = _rpm;
        if (_start && gearstick != null)
            gearstick.Kick();
    }

    public void UpdMultiSendAll()
    {
        // All five messages are sent without checking multi or setid; the caller decides when.
        sns.s.SCarFloats(carid, steer, horn, gas, brake, clutch, bike != null ? bike.gas : 0f);
        sns.s.SCarHandbrake(carid, handbrake);
        sns.s.SCarLamp(carid, lampak, interior != null ? interior.data.state : 0);
        sns.s.SCarGear(carid, gear);
        sns.s.SCarIgnition(carid, ignition, false, Engine != null ? Engine.rpm : 0f);
    }
}
