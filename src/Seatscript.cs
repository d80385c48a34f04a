/*
 * A seat component that sets or clears a car's driving flags as someone gets in or out, and keeps
 * a multiplayer driving flag alive for one second after its last refresh. GetIn and GetOut act on
 * driver slot 0, slot 1, or both, depending on which flags the seat has set. A seat with neither
 * flag only changes inUse. The seat looks up its Rigidbody from its parents at start. If the seat
 * is destroyed while its scene is still loaded, any fpscontroller under it is made to get out
 * first.
 */
using UnityEngine;

public class seatscript : MonoBehaviour
{
    public int seatID;
    public int defPose;
    public Transform LHpos, RHpos, LLpos, RLpos;
    public bool cantPushFromSeat;
    public bool usePushForceModifier;
    public float pushForce;
    public bool rootOrigin;
    public bool gyroOrigin;
    public bool lookInsteadOfLean;
    public Rigidbody RB;
    public tosaveitemscript tosave;
    public float minGetUpAnlge;
    public seatscript mainseat;
    public float getOutHeight;
    public bool drivingActive;
    public bool driverSeat0, driverSeat1;
    public bool showSleepText;
    public Transform sitPos;
    public bool limitLessRot;
    public float rotLimit, defYrot;
    public bool relativeRotLimit;
    public float getUpLimit;
    public bool getUpForward, getUpLeft, getUpRight, getUpBack, getUpUp, getUpDown;
    public seatscript ForwardSeat, RightSeat, BackSeat, LeftSeat;
    public bool inUse;
    public bool inUseMulti;
    public float inUseMultiTime;
    public carscript Car;
    public bool BcantSitAngle;
    public float FcantSitAngle;

    void Update()
    {
        // inUseMulti acts as a timed lease measured from inUseMultiTime. While it holds, the car's
        // multi-driving flag is set again every frame. Example: with inUseMultiTime at 10.0, the
        // flag is refreshed until the first frame after 11.0, and then the lease ends.
        if (inUseMulti)
        {
            if (Car != null)
            {
                if (driverSeat0)
                    Car.isMultiDriving = true;
                if (driverSeat1)
                    Car.isMultiDriving2 = true;
            }
            if (Time.time - inUseMultiTime > 1)
                inUseMulti = false;
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        // Takes the nearest Rigidbody on this object or a parent. setcenterofmass.UnPause
        // overwrites this field after it rebuilds a body.
        RB = GetComponentInParent<Rigidbody>();
    }

    public void GetIn()
    {
        inUse = true;
        if (Car != null)
        {
            if (driverSeat0)
            {
                Car.driving = true;
                Car.isPlayerDriving = true;
            }
            if (driverSeat1)
            {
                Car.driving2 = true;
                Car.isPlayerDriving2 = true;
            }
        }
    }
    public void GetOut()
    {
        inUse = false;
        if (Car != null)
        {
            if (driverSeat0)
            {
                Car.driving = false;
                Car.isPlayerDriving = false;
            }
            if (driverSeat1)
            {
                Car.driving2 = false;
                Car.isPlayerDriving2 = false;
            }
        }
    }

    public void UpdMass()
    {
        massScript _mass = GetComponentInParent<massScript>();
        if (_mass != null)
            _mass.Upd();
    }
    private void OnDestroy()
    {
        // Skipped while the scene is unloading, so no get-out logic runs during teardown.
        if (!gameObject.scene.isLoaded)
            return;
        fpscontroller _fpscontroller = GetComponentInChildren<fpscontroller>();
        // Only a controller that still holds a seat is made to get out, and it stays at its
        // current position.
        if (_fpscontroller != null && _fpscontroller.seat != null)
            _fpscontroller.GetOut(_fpscontroller.transform.position, true);
    }
}
