using UnityEngine;
using Xunit;
using static Play;
using F = mainscript.fluidenum;

// Issue 22: wheels that push, collision messages and particle collisions, through the game scene's car, items and caps.
public class PhysicsTests
{
    [Fact]
    public void StartCarDrivesOnItsWheelsAndTheBrakeStopsIt()
    {
        fpscontroller p = Game();
        carscript car = mainscript.M.Cars[0];
        p.GetIn(car.GetComponentInChildren<seatscript>());
        Press(inputscript.IN.ignition);
        Key(inputscript.IN.clutch, true);
        Press(inputscript.IN.gear1);
        Key(inputscript.IN.clutch, false);
        Assert.Equal(1, car.gear);
        Vector3 a = car.transform.position;
        Key(inputscript.IN.throttle, true);
        Frames(50);
        float v = car.speed;
        Frames(50);
        Assert.True(v > 1f && car.speed > v + 1f);
        Assert.True(Vector3.Dot(car.transform.position - a, car.transform.forward) > 1f);
        Key(inputscript.IN.throttle, false);
        Key(inputscript.IN.brake, true);
        Frames(50);
        Assert.True(car.speed < 0.1f);
    }

    [Fact]
    public void CrateThrownHardBreaksABreakableAndSoftlyDoesNot()
    {
        fpscontroller p = Game();
        foreach (int hold in new[] { 8, 33 })
        {
            Spawn("item0", p.Cam.transform.position + p.Cam.transform.forward * 1.5f);
            Frames(1);
            Press(inputscript.IN.pickup, 3);
            pickupable crate = p.pickedUp;
            Assert.NotNull(crate);
            Key(inputscript.IN.pickup, true);
            Frames(hold);
            breakablescript b = Spawn("breakablecrate", p.Cam.transform.position + p.Th.forward * 3f).GetComponent<breakablescript>();
            Key(inputscript.IN.pickup, false);
            Frames(20);
            Assert.Equal(hold > 8, b.destroyed);
            Object.Destroy(crate.gameObject);
        }
        Assert.NotNull(Object.FindObjectOfType<gibscript>());
    }

    [Fact]
    public void CanisterTiltedOverTheCarsOpenCapPoursIntoItsTank()
    {
        fpscontroller p = Game();
        carscript car = mainscript.M.Cars[0];
        p.GetIn(car.GetComponentInChildren<seatscript>());
        Press(inputscript.IN.handbrake);
        Assert.True(car.BhandBrake);
        tankcapscript to = car.Tank.TC[0];
        to.USE();
        GameObject can = Spawn("canister", Vector3.zero);
        can.GetComponent<Rigidbody>().isKinematic = true;
        can.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
        tankcapscript from = can.GetComponentInChildren<tankcapscript>();
        Frames(20);
        can.transform.position += to.transform.position + Vector3.up * 0.5f - from.transform.position;
        float gas = car.Tank.F.GetAmount(), water = from.Tank.F.GetAmount();
        from.USE();
        Frames(50);
        Assert.True(from.Tank.F.GetAmount() < water);
        Assert.True(car.Tank.F.GetAmount() > gas);
        Assert.True(car.Tank.F.GetPercent(F.water) > 0f && car.Tank.F.GetPercent(F.gas) > 0.95f);
        Assert.Empty(Engine.Errors);
    }
}
