using UnityEngine;

/// <summary>
/// The player's swing of a held melee weapon: one swing on each fire press with the cursor
/// locked (as the guns fire), at most one a swingTime, reaching along this object's forward axis.
/// </summary>
public class weaponhandlingscript : MonoBehaviour
{
    public float swingTime;
    public float reach;
    float lastSwing = float.MinValue;

    public bool Swing()
    {
        if (!mainscript.M.player.input.lmbDown || !mainscript.M.crsrLocked || Time.time - lastSwing < swingTime)
            return false;
        lastSwing = Time.time;
        return true;
    }
}
