/*
 * Drives the game scene's start car, a thrown crate and a fuel canister through the Play helpers:
 * bound keys are held or pressed, frames are stepped, and speed, heading, position, breakage or
 * fluid amounts are checked. InFirst is the shared setup for the driving tests and leaves the
 * player seated in the start car in first gear. Each driving test calls it first and then adds
 * throttle or steering.
 */
using UnityEngine;
using Xunit;
using static Play;
using F = mainscript.fluidenum;

// Wheels that push, collision messages and particle collisions, through the game scene's car, items and caps.
public class PhysicsTests
{
    [Fact]
    public void StartCarDrivesOnItsWheelsAndTheBrakeStopsIt()
    {
        carscript car = InFirst();
        Assert.Equal(1, car.gear);
        // Speed is sampled after 50 frames and again after 50 more. It must have grown by over 1,
        // so the car is still pulling and not just rolling, and its displacement along its own
        // forward axis must exceed 1 m.
        Vector3 a = car.transform.position;
        Key(inputscript.IN.throttle, true);
        Frames(50);
        float v = car.speed;
        Frames(50);
        Assert.True(v > 1f && car.speed > v + 1f);
        Assert.True(Vector3.Dot(car.transform.position - a, car.transform.forward) > 1f);
        // Throttle is let go before braking, so the brake alone must bring speed under 0.1 within
        // 50 frames.
        Key(inputscript.IN.throttle, false);
        Key(inputscript.IN.brake, true);
        Frames(50);
        Assert.True(car.speed < 0.1f);
    }

    [Fact]
    public void CrateThrownHardBreaksABreakableAndSoftlyDoesNot()
    {
        fpscontroller p = Game();
        // The same throw is charged for 8 and then 33 frames, and the check below expects only the
        // 33-frame hold to break the box.
        foreach (int hold in new[] { 8, 33 })
        {
            Spawn("item0", p.Cam.transform.position + p.Cam.transform.forward * 1.5f);
            Frames(1);
            Press(inputscript.IN.pickup, 3);
            pickupable crate = p.pickedUp;
            Assert.NotNull(crate);
            Key(inputscript.IN.pickup, true);
            Frames(hold);
            breakablescript b = Spawn("breakablecrate", p.Cam.transform.position + p.Th.forward * 2.6f).GetComponent<breakablescript>(); // near: the light 1 m box slows in the air
            Key(inputscript.IN.pickup, false);
            Frames(20);
            Assert.Equal(hold > 8, b.destroyed);
            // Removes the thrown crate before the next pass spawns a fresh one in front of the
            // player.
            Object.Destroy(crate.gameObject);
        }
        // After the loop a gibscript object must exist, left by the hard throw's break.
        Assert.NotNull(Object.FindObjectOfType<gibscript>());
    }

    // A canister held upright over the car's open cap pours nothing; tipped past level forward, back and sideways, the
    // car gains what it loses, to its last drop.
    [Fact]
    public void CanisterOverTheCarsOpenCapPoursOnlyTippedAndAllOfItGoesIn()
    {
        fpscontroller p = Game();
        carscript car = mainscript.M.Cars[0];
        p.GetIn(car.GetComponentInChildren<seatscript>());
        tankcapscript to = car.Tank.TC[0];
        to.USE();
        GameObject can = Spawn("canister", Vector3.zero);
        // Kinematic, the canister stays wherever each pass puts it instead of falling onto the
        // car.
        can.GetComponent<Rigidbody>().isKinematic = true;
        tankcapscript from = can.GetComponentInChildren<tankcapscript>();
        from.USE();
        // Slot 0 of the canister is filled with 1.5 of gas, and that total is read as full on the
        // next line.
        from.Tank.F.fluids[0] = new mainscript.fluid(F.gas, 1.5f);
        float gas = car.Tank.F.GetAmount(), full = from.Tank.F.GetAmount();
        foreach (Vector3 tip in new[] { Vector3.zero, new Vector3(170f, 0f, 0f), new Vector3(-170f, 0f, 0f), new Vector3(0f, 0f, 170f) })
        {
            // The rotation is set before the move below, because the offset is taken from the
            // cap's already rotated position; this puts the canister's cap 0.5 m above the car's
            // cap.
            can.transform.rotation = Quaternion.Euler(tip);
            can.transform.position += to.transform.position + Vector3.up * 0.5f - from.transform.position;
            float left = from.Tank.F.GetAmount();
            // A pass runs at most 300 frames and stops once the canister is empty; the upright and
            // forward/back passes also stop at 40 frames, so only the last, sideways pass can
            // drain it.
            for (int i = 0; i < 300 && from.Tank.F.GetAmount() > 0f && (tip.z != 0f || i < 40); i++) Engine.Frame();
            Assert.Equal(tip == Vector3.zero, from.Tank.F.GetAmount() == left);
            // Checks the totals so far: what the canister has lost since full must equal what the
            // car gained, within 0.01.
            Assert.Equal(full - from.Tank.F.GetAmount(), car.Tank.F.GetAmount() - gas, 0.01f); // the last frame's drop lands after the canister has emptied
        }
        Assert.Equal(0f, from.Tank.F.GetAmount());
        Assert.Empty(Engine.Errors);
    }

    // The start car at full throttle and steered, from the driver's seat in first gear; parked, it stays on its wheels.
    static carscript InFirst()
    {
        fpscontroller p = Game();
        carscript car = mainscript.M.Cars[0];
        p.GetIn(car.GetComponentInChildren<seatscript>());
        Press(inputscript.IN.handbrake);
        Press(inputscript.IN.ignition);
        Key(inputscript.IN.clutch, true);
        // Gear 1 is selected while the clutch is held, and the clutch is let up afterwards.
        Press(inputscript.IN.gear1);
        Key(inputscript.IN.clutch, false);
        return car;
    }

    [Fact]
    public void FullThrottleInFirstKeepsGainingSpeedPastHalfThrottle()
    {
        var v = new float[2];
        for (int i = 0; i < 2; i++)
        {
            carscript car = InFirst();
            // Replaces the throttle binding with a single axis, so the value set on Vertical acts
            // as the pedal: 0.5 on the first pass and 1 on the second.
            settingsscript.s.S.inputs[(int)inputscript.IN.throttle].keys = new[] { new settingsscript.key { inputAxis = "Vertical" } }; // a pedal
            Input.SetAxis("Vertical", i == 0 ? 0.5f : 1f);
            Frames(100);
            v[i] = car.speed;
            Assert.True(car.wheels[2].W.motorTorque > 0f);
        }
        // After 100 frames, full throttle must be over 1.5 times the half-throttle speed.
        Assert.True(v[1] > v[0] * 1.5f);
    }

    [Fact]
    public void SteeringLeftAndRightTurnsTheHeadingThatWay()
    {
        carscript car = InFirst();
        Key(inputscript.IN.throttle, true);
        Frames(100);
        // SignedAngle about up is negative for a left turn, so the sign makes each case require a
        // turn of over 15 degrees the chosen way.
        foreach (var (k, sign) in new[] { (inputscript.IN.steerLeft, -1f), (inputscript.IN.steerRight, 1f) })
        {
            Vector3 f = car.transform.forward;
            Key(k, true);
            Frames(60);
            Key(k, false);
            // The heading is read 20 frames after the key is let go.
            Frames(20);
            Assert.True(sign * Vector3.SignedAngle(f, car.transform.forward, Vector3.up) > 15f);
        }
    }

    [Fact]
    public void ParkedStartCarStaysWhereTheStartPutItOnItsWheels()
    {
        Game();
        carscript car = mainscript.M.Cars[0];
        Vector3 a = car.transform.position;
        Frames(250);
        // Only horizontal drift over 250 frames is checked, at under 5 cm, so the car may still
        // settle on its suspension.
        Assert.True(new Vector2(car.transform.position.x - a.x, car.transform.position.z - a.z).magnitude < 0.05f);
        int held = 0;
        foreach (carscript.kerek k in car.wheels)
        {
            if (!k.W.GetGroundHit(out WheelHit hit))
                continue;
            held++;
            Assert.True(k.W.transform.position.y - hit.point.y > k.W.radius + 0.05f); // its suspension, not the tyre's rest on the ground, holds it up
        }
        Assert.Equal(4, held);
        Assert.Empty(Engine.Errors);
    }
}
