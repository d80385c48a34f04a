/*
 * Maps part condition state 0 to 4 onto two wheel slip values; state 2 gives the midpoint of each
 * min–max range, and states outside 0 to 4 are clamped.
 */
using UnityEngine;

public class gumiscript : MonoBehaviour
{
    public partconditionscript pc;

    public float radius;

    public float slip1;

    public float slip2;

    public void Refresh()
    {
        slip1 = Mathf.Lerp(mainscript.M.WheelSlip1Min, mainscript.M.WheelSlip1Max, Mathf.InverseLerp(0f, 4f, (float)pc.state));
        slip2 = Mathf.Lerp(mainscript.M.WheelSlip2Min, mainscript.M.WheelSlip2Max, Mathf.InverseLerp(0f, 4f, (float)pc.state));
    }
}
