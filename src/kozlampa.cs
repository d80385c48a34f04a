/*
 * Manages a lamp. FStart levels the object's facing, registers GLight in mainscript.M.lights and
 * sets its state. Update then keeps the lamp lit only while electronics.output exceeds
 * mainscript.lightTurnOffValue and both global lamp flags are on, using output as intensity.
 * OnDestroy unregisters GLight.
 */
using System.Collections.Generic;
using UnityEngine;

public class kozlampa : MonoBehaviour
{
    public GameObject GLight;
    public Light LLight;
    public electronicsscript electronics;
    public void FStart()
    {
        // Removes any tilt: a forward of (0, 0.5, 1) becomes (0, 0, 1).
        transform.forward = Vector3.ProjectOnPlane(transform.forward, Vector3.up);
        mainscript.M.lights.Add(GLight);
        this.GLight.SetActive(mainscript.M.kozlampakOn && mainscript.M.kozlampakSwitchedOn);
        LLight.intensity = electronics.output;
    }

    // Update is called once per frame
    void Update()
    {
        if (electronics.output > mainscript.lightTurnOffValue)
        {
            this.GLight.SetActive(mainscript.M.kozlampakOn && mainscript.M.kozlampakSwitchedOn);
            LLight.intensity = electronics.output;
        }
        else
        {
            GLight.SetActive(false);
        }

    }
    private void OnDestroy()
    {
        if (mainscript.M.lights.Contains(GLight))
            mainscript.M.lights.Remove(GLight);
    }


}
