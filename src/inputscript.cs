/*
 * Each frame, every binding takes the strongest value among its keys. Edge flags come from
 * comparing that value with the last frame, and the named fields are then copied out of those
 * arrays by IN index. GetKey and GetKeyDown read the same arrays.
 */
using UnityEngine;

/// <summary>
/// Turns the key bindings in settingsscript.s.S.inputs into the values the scripts read, once a
/// frame. A binding's position in inputs is its IN value.
/// </summary>
public class inputscript : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; with more than one instance, the last one to wake is the one the others read.
    /// </summary>
    public static inputscript i;
    // The numbered uses in the scripts fix the positions: 7 look X, 8 left mouse, 11 run, 14 use,
    // 15 pickup, 16 reload, 17 mount, 18 push, 19 recenter (tab), 20 lean, 25 glue, 31-34 slots,
    // 35 scroll, 49-67 the vehicle. free45..free48 are read by nothing.
    public enum IN
    {
        forward, backward, left, right, jump, duck, lookY, lookX, lmb, move, rotate, run, move2, look,
        use, pickup, reload, mount, push, recenter, lean, cam, map, zoom, smoke, glue, hum, burp, piss,
        target, point, i1, i2, i3, i4, scroll, sleep, hidehud, removesunglasses, smalldropcam,
        screenshot3D, screenshot360, camera360, voicechat, vrRecenter, free45, free46, free47, free48,
        throttle, brake, steerLeft, steerRight, clutch, handbrake, upshift, downshift, reverse, neutral,
        gear1, gear2, gear3, gear4, gear5, gear6, ignition, horn, lights
    }
    public float forward, backward, left, right, lookX, lookY, scroll, steer, throttle;
    public bool lmb, lmbDown, rmb, mmb, use, useDown, useUp, jump, jumpDown, duck, duckDown, duckUp, run;
    public bool lean, leanDown, leanUp, recenter, recenterDown, recenterUp, reload, reloadDown, reloadUp;
    public bool pickup, pickupUp, mount, mountDown, mountUp, glueDown, glueUp, push, pushDown;
    public bool cam, camDown, camUp, mapDown, zoom, smoke, hum, burp, burpDown, piss, target, targetDown, targetUp;
    public bool point, i1, i1Up, i2, i2Up, i3, i3Up, i4, i4Up, sleep, hidehudDown, removesunglassesUp;
    public bool bclutch, keyLooking, usingComputer;
    // Set by PressedContinue: everything reads as released until every bound key is let go.
    public bool waitRelease;
    /// <summary>
    /// Indexed like inputs: value is signed, held means nonzero, and down or up is true only on the
    /// frame that held changes.
    /// </summary>
    float[] value = new float[0];
    bool[] held = new bool[0], down = new bool[0], up = new bool[0];

    void Awake()
    {
        i = this;
    }

    void Update()
    {
        settingsscript.input[] inputs = settingsscript.s.S.inputs;
        // Resizing clears every array, so a key held across a change in the binding count reports
        // down again in that frame.
        if (held.Length != inputs.Length)
        {
            value = new float[inputs.Length];
            held = new bool[inputs.Length];
            down = new bool[inputs.Length];
            up = new bool[inputs.Length];
        }
        bool any = false;
        for (int n = 0; n < inputs.Length; n++)
        {
            float v = 0f;
            foreach (settingsscript.key k in inputs[n].keys)
            {
                float kv = k.Value();
                // Keeps the largest magnitude with its sign: keys giving 0.4 and -0.9 yield -0.9,
                // and on a tie the earlier key stays.
                if (Mathf.Abs(kv) > Mathf.Abs(v)) v = kv;
                // Keys bound to an inputAxis do not count, so an axis resting off zero does not
                // keep waitRelease set.
                any |= kv != 0f && string.IsNullOrEmpty(k.inputAxis);
            }
            // Zeroing after the read means a key held when waitRelease is set gives one up edge
            // and then stays released.
            if (waitRelease) v = 0f;
            bool h = v != 0f;
            down[n] = h && !held[n];
            up[n] = !h && held[n];
            held[n] = h;
            value[n] = v;
        }
        // Cleared only after a frame with no non-axis key active; that frame's values are still
        // zeroed.
        if (!any) waitRelease = false;

        forward = V(IN.forward); backward = V(IN.backward); left = V(IN.left); right = V(IN.right);
        lookX = V(IN.lookX); lookY = V(IN.lookY); scroll = V(IN.scroll);
        // A right value of 1 and a left value of 0.3 give a steer of 0.7.
        steer = V(IN.steerRight) - V(IN.steerLeft); throttle = V(IN.throttle);
        // rmb and mmb come from the move and rotate bindings.
        lmb = H(IN.lmb); lmbDown = D(IN.lmb); rmb = H(IN.move); mmb = H(IN.rotate);
        use = H(IN.use); useDown = D(IN.use); useUp = U(IN.use);
        jump = H(IN.jump); jumpDown = D(IN.jump);
        duck = H(IN.duck); duckDown = D(IN.duck); duckUp = U(IN.duck); run = H(IN.run);
        lean = H(IN.lean); leanDown = D(IN.lean); leanUp = U(IN.lean);
        recenter = H(IN.recenter); recenterDown = D(IN.recenter); recenterUp = U(IN.recenter);
        reload = H(IN.reload); reloadDown = D(IN.reload); reloadUp = U(IN.reload);
        pickup = H(IN.pickup); pickupUp = U(IN.pickup);
        mount = H(IN.mount); mountDown = D(IN.mount); mountUp = U(IN.mount);
        glueDown = D(IN.glue); glueUp = U(IN.glue); push = H(IN.push); pushDown = D(IN.push);
        cam = H(IN.cam); camDown = D(IN.cam); camUp = U(IN.cam); mapDown = D(IN.map);
        zoom = H(IN.zoom); smoke = H(IN.smoke); hum = H(IN.hum); burp = H(IN.burp); burpDown = D(IN.burp);
        piss = H(IN.piss); target = H(IN.target); targetDown = D(IN.target); targetUp = U(IN.target);
        point = H(IN.point); sleep = H(IN.sleep); hidehudDown = D(IN.hidehud);
        removesunglassesUp = U(IN.removesunglasses);
        i1 = H(IN.i1); i1Up = U(IN.i1); i2 = H(IN.i2); i2Up = U(IN.i2);
        i3 = H(IN.i3); i3Up = U(IN.i3); i4 = H(IN.i4); i4Up = U(IN.i4);
        bclutch = H(IN.clutch); keyLooking = H(IN.look);
    }

    /// <summary>
    /// A binding index past the end of inputs reads as 0 or false, so a shorter list leaves the
    /// later actions idle.
    /// </summary>
    float V(IN _in) { return (int)_in < value.Length ? value[(int)_in] : 0f; }
    bool H(IN _in) { return (int)_in < held.Length && held[(int)_in]; }
    bool D(IN _in) { return (int)_in < down.Length && down[(int)_in]; }
    bool U(IN _in) { return (int)_in < up.Length && up[(int)_in]; }

    public bool GetKey(IN _in) { return H(_in); }

    public bool GetKeyDown(IN _in) { return D(_in); }

    /// <summary>
    /// The click or key that closed the menu must not act in the game.
    /// </summary>
    public void PressedContinue()
    {
        // Takes effect on the next Update, which then zeroes every binding.
        waitRelease = true;
    }
}
