/*
 * Turns throttle presses from a seated player into pedal rpm and drive torque for the driven wheel
 * colliders, and spins the pedal meshes to match. Each frame, Update averages wheel rpm over the
 * fitted wheel slots and converts it through ratio. It keeps a gas level alive for
 * pedalInputDebounce seconds after each press and caps pedal rpm at the wheel-side rpm. Drive
 * output is produced only when that cap applies. Every wheel then gets whichever is larger, the
 * global minimum torque or the output.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using NAudio.Wave;


public class bikepedalscript : MonoBehaviour
{
    public float lastTorque;
    public WheelCollider[] WHDriven;
    public partslotscript[] DrivenWheelSlots;
    public bool disabled;
    public bool playerUse;
    public seatscript seat;
    public Transform[] pedals;
    public Transform[] pedalsInverse;
    public Transform[] pedalFeetHolder;
    public int[] pedalAxisIndex;
    public Transform[] Axis;
    public float ratio;
    public float pedalingSpeedModifier;
    public float pedalInputDebounce;
    public float gas_press;
    public float gas_tap;
    public float rratio;
    public float gas;
    public float rpm;
    public float wrpm;
    public float awgrpm;
    public float debounce;
    public float output;
    public float lerp;
    public float multiGas;
    private void Update()
    {
        rratio = 1 / ratio;
        float allrpm = 0;
        foreach(WheelCollider wc in WHDriven)
        {
            allrpm += wc.rpm;
        }
        // The divisor is the count of filled slots, not WHDriven.Length. DrivenWheelsNum never
        // returns below 1, so this cannot divide by zero.
        awgrpm = allrpm / DrivenWheelsNum();
        wrpm = awgrpm * rratio;
        output = 0;
        if (debounce > 0)
        {
            debounce -= Time.deltaTime;
        }
        else
        {
            gas = 0f;
        }
            if (!disabled && playerUse && seat.inUse)
        {
            if (inputscript.i.throttle > 0)
            {
                gas = gas_tap * (inputscript.i.throttle);
                debounce = pedalInputDebounce;
            }
            
        }
        // multiGas is used once: if it exceeds this frame's gas it replaces it, then it is reset
        // to zero.
        if(gas < multiGas)
        {
            gas = multiGas;
            multiGas = 0f;
        }
        rpm = Mathf.Lerp(0, mainscript.M.player.PedalingRpm, gas);
        // Example: PedalingRpm 60 and gas 0.5 give rpm 30. With wrpm 20, rpm is capped to 20 and
        // output becomes PedalingNm*0.5*rratio split over the wheels. If the wheels turn faster,
        // output stays 0.
        if (rpm > wrpm)
        {
            rpm = wrpm;
            output = (mainscript.M.player.PedalingNm * gas * rratio)/DrivenWheelsNum();
        }
        // lerp is 0 right after a press and reaches 1 as debounce runs out, fading rpm toward
        // zero.
        lerp = Mathf.InverseLerp(pedalInputDebounce, 0, debounce);
        if (debounce > 0)
        {
            debounce -= Time.deltaTime;
            rpm = Mathf.Lerp(rpm, 0, lerp);
        }
        else
        {
            rpm = 0;
        }
        UpdPedals();
        if (!disabled)
        {
            foreach (WheelCollider wh in WHDriven)
            {
                wh.motorTorque = mainscript.minWheelMotorTorque;
                if(wh.motorTorque < output)
                {
                    wh.motorTorque = output;
                }
                lastTorque = wh.motorTorque;
            }
        }
    }

    public void UpdPedals()
    {
        if (rpm < 0)
            rpm = 0;
        // The pedals are turned once per Axis entry, so their rotation per frame scales with
        // Axis.Length.
        for (int a = 0; a < Axis.Length; a++)
        {
            for (int b = 0; b < pedals.Length; b++)
            {
                pedals[b].Rotate(rpm * pedalingSpeedModifier * Time.deltaTime, 0, 0);
            }
            for (int c = 0; c < pedalsInverse.Length; c++)
            {
                pedalsInverse[c].Rotate(-rpm * pedalingSpeedModifier * Time.deltaTime, 0, 0);
            }
        }
        for (int a = 0; a < pedalFeetHolder.Length; a++)
        {
            // Each foot holder copies the forward and up of the axis chosen by its pedalAxisIndex
            // entry.
            pedalFeetHolder[a].rotation = Quaternion.LookRotation(Axis[pedalAxisIndex[a]].forward, Axis[pedalAxisIndex[a]].up);
        }
    }
    /// <summary>
    /// Clamped to at least 1 so the divisions in Update stay defined when no wheel is fitted.
    /// </summary>
    public int DrivenWheelsNum()
    {
        int num = DrivenWheelsNum2();
        if (num < 1)
            num = 1;
        return num;
    }
    int DrivenWheelsNum2()
    {
        int num = 0;
        foreach (partslotscript p in DrivenWheelSlots)
        {
            if (p.part != null)
                num++;
        }
        return num;
    }
}
