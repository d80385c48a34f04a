/*
 * Drives a lamp with several selectable states, fading energy out of the current state before
 * switching and back in afterwards. SwitchState cycles to or picks a target state and enables the
 * component. Update lowers energy to 0, swaps currentState, raises energy to 1, then disables
 * itself. RefreshLights turns off every other state's lights and renderers. It sets the current
 * state's intensity to its base value times energy, scaled by electronics output when present.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class headlightscript : MonoBehaviour
{
    public Material MOFF;

    public float energy;

    public float energyMove;

    public List<lightState> states;

    public int currentState;

    public int switchToState;

    public electronicsscript electronics;

    private float localEnergy;

    /// <summary>
    /// A state can use a single light and renderer, lists of them, or both; the single renderer is
    /// only touched when L is set.
    /// </summary>
    [Serializable]
    public class lightState
    {
        public float intensity;

        public Light L;

        public List<Light> Ls;

        public Renderer R;

        public List<Renderer> Rs;

        public Material M;
    }

    public void SwitchState()
    {
        // Cycles with wrap-around; with 3 states, 2 goes to 0.
        switchToState++;
        if (switchToState >= states.Count)
        {
            switchToState = 0;
        }
        base.enabled = true;
    }

    public void SwitchState(int i)
    {
        // A request for the pending state or for the state already shown is ignored, so asking for
        // the current state during a fade toward another has no effect.
        if (i != switchToState && i != currentState)
        {
            switchToState = i;
            base.enabled = true;
        }
    }

    private void Start()
    {
        if ((bool)electronics)
        {
            electronics.headlight = this;
        }
        RefreshLights();
    }

    private void Update()
    {
        // Target reached: energy rises by energyMove per second, and the component disables itself
        // once energy is full so Update stops running.
        if (switchToState == currentState)
        {
            if (energy < 1f)
            {
                energy = Mathf.Clamp(energy + Time.deltaTime * energyMove, 0f, 1f);
                RefreshLights();
            }
            else
            {
                RefreshLights();
                base.enabled = false;
            }
            return;
        }
        // Still on the old state: energy fades down first, and the switch happens only at 0, so
        // the new state starts dark.
        if (energy > 0f)
        {
            energy = Mathf.Clamp(energy - Time.deltaTime * energyMove, 0f, 1f);
            RefreshLights();
        }
        else
        {
            RefreshLights();
            currentState = switchToState;
        }
    }

    public void RefreshLights()
    {
        localEnergy = energy;
        if ((bool)electronics)
        {
            localEnergy *= electronics.output;
        }
        for (int i = 0; i < states.Count; i++)
        {
            if (i != currentState)
            {
                if ((bool)states[i].L)
                {
                    states[i].L.enabled = false;
                    states[i].R.material = MOFF;
                }
                if (states[i].Ls != null)
                {
                    for (int j = 0; j < states[i].Ls.Count; j++)
                    {
                        states[i].Ls[j].enabled = false;
                    }
                }
                if (states[i].Rs != null)
                {
                    for (int k = 0; k < states[i].Rs.Count; k++)
                    {
                        states[i].Rs[k].material = MOFF;
                    }
                }
            }
        }
        if ((bool)states[currentState].L)
        {
            states[currentState].L.enabled = true;
            states[currentState].L.intensity = states[currentState].intensity * localEnergy;
            // The state's material is used only when energy is above 0 and M is set; otherwise
            // MOFF.
            states[currentState].R.material = ((localEnergy > 0f) ? (states[currentState].M ? states[currentState].M : MOFF) : MOFF);
        }
        if (states[currentState].Ls != null)
        {
            for (int l = 0; l < states[currentState].Ls.Count; l++)
            {
                states[currentState].Ls[l].enabled = true;
                states[currentState].Ls[l].intensity = states[currentState].intensity * localEnergy;
            }
        }
        if (states[currentState].Rs != null)
        {
            for (int m = 0; m < states[currentState].Rs.Count; m++)
            {
                states[currentState].Rs[m].material = ((localEnergy > 0f) ? (states[currentState].M ? states[currentState].M : MOFF) : MOFF);
            }
        }
    }
}
