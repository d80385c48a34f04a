/*
 * Computes a 0 to 1 value for an interior from its doors, and registers its collider in
 * mainscript.M.interiorCols, refreshing interior triggers on Start and OnDestroy. GetValue sums
 * per-door contributions, adds the parent interior's value scaled by the connecting door, then
 * either normalizes by the door count or saturates to 1 once minDoorToMax is reached, capped by
 * maxAtengedes when nonzero. Start allocates the buffers GetValue writes into, so it must run
 * first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class interiorscript : MonoBehaviour
{
    public Collider col;
    public bool invert;
    public int minDoorToMax;
    public float maxAtengedes;
    public interiorscript parent;
    public bool removableDoor;
    public bool useValue;
    public float value;
	public List<usablescript> doors;
    public List<partslotscript> doorSlots;
    public bool[] invertindividual;
    public bool[] invertindividual2;
    public float[] dvalues;
    public float[] dvalues2;
    public usablescript parentDoor;
    public partslotscript parentDoorSlot;
    /// <summary>
    /// Door slots plus doors counted by the last GetValue call; the parent's share adds to v but
    /// not to this count.
    /// </summary>
    private float allDoors;
    public float lastValue;

    private void Start()
    {
        // Falls back to this object's collider; if there is none, nothing is registered.
        if (col == null)
        {
            col = GetComponent<Collider>();
        }

        if (col != null)
        {
            if (!mainscript.M.interiorCols.Contains(col))
            {
                mainscript.M.interiorCols.Add(col);
                mainscript.M.UpdInteriorTriggers();
            }
        }

        // Doors
        if (removableDoor)
        {
            dvalues = new float[doorSlots.Count];
            // An array set in the inspector is kept, so it must be at least as long as doorSlots.
            if (invertindividual == null || invertindividual.Length < 1)
            {
                invertindividual = new bool[doorSlots.Count];
            }
        }

        if (doors != null && doors.Count > 0)
        {
            dvalues2 = new float[doors.Count];
            if (invertindividual2 == null || invertindividual2.Length < 1)
            {
                invertindividual2 = new bool[doors.Count];
            }
        }
    }

    public float GetValue()
    {
        return GetValue(true);
    }

    /// <summary>
    /// When the caller is this interior's own parent, the parent is not added again, so two
    /// interiors naming each other as parent do not recurse endlessly.
    /// </summary>
    public float GetValue(interiorscript p)
    {
        if (p == parent)
        {
            return GetValue(false);
        }
        else
        {
            return GetValue(true);
        }
    }

    public float GetValue(bool useParent)
    {
        float v = 0;
        allDoors = 0;

        if (removableDoor)
        {
            allDoors = doorSlots.Count;
            for (int i = 0; i < doorSlots.Count; i++)
            {
                // Disabled slots add nothing to v but still count in allDoors, which lowers the
                // result.
                if (doorSlots[i].enabled)
                {
                    if (doorSlots[i].part != null)
                    {
                        if (doorSlots[i].part.p.usable != null)
                        {
                            dvalues[i] = doorSlots[i].part.p.usable.GetValue();
                            if (invertindividual[i])
                            {
                                dvalues[i] = 1 - dvalues[i];
                            }
                            // Doubling then clamping makes any value of 0.5 or more count as a
                            // full door; 0.3 gives 0.6.
                            v += Mathf.Clamp(dvalues[i] * 2, 0, 1);
                        }
                        else
                        {
                            // A part with no usable, like an empty slot, counts as a full 1.
                            v += 1;
                        }
                    }
                    else
                    {
                        v += 1;
                    }
                }
            }
        }

        if (doors != null && doors.Count > 0)
        {
            allDoors += doors.Count;
            for (int i = 0; i < doors.Count; i++)
            {
                dvalues2[i] = doors[i].GetValue();
                if (invertindividual2[i])
                {
                    dvalues2[i] = 1 - dvalues2[i];
                }
                v += Mathf.Clamp(dvalues2[i] * 2, 0, 1);
            }
        }


        if (useParent && parent != null)
        {
            float multi = 1;
            if (removableDoor)
            {
                // With removableDoor set, parentDoorSlot must be assigned; its part's usable
                // scales the parent's value in the same doubled and clamped way.
                if (parentDoorSlot.part != null)
                {
                    if (parentDoorSlot.part.p.usable != null)
                    {
                        multi = Mathf.Clamp(parentDoorSlot.part.p.usable.GetValue() * 2, 0, 1);
                    }
                    else
                    {
                        multi = 1;
                    }
                }
                else
                {
                    multi = 1;
                }
            }
            else if (parentDoor != null)
            {
                multi = Mathf.Clamp(parentDoor.GetValue() * 2, 0, 1);
            }
            else
            {
                multi = 1;
            }

            v += parent.GetValue(this) * multi;
        }

        // Once v reaches minDoorToMax, the result is 1, or maxAtengedes if that is nonzero and
        // smaller.
        if (minDoorToMax != 0 && v >= minDoorToMax)
        {
           
                if (maxAtengedes != 0)
                {
                    lastValue= (1 > maxAtengedes ? maxAtengedes : 1);
                    return lastValue;
                }
                else
                {
                    lastValue = 1;
                    return lastValue;
                }
            
        }
        else
        {
            float d = 0;
            // Clamping allDoors to at least 1 avoids dividing by zero, and InverseLerp clamps to
            // 0..1, so a parent share pushing v past allDoors still gives 1. For example, doors at
            // 0.25 and 0.7 give v = 0.5 + 1 = 1.5 with allDoors 2, so d = 0.75.
            d = Mathf.InverseLerp(0, Mathf.Clamp(allDoors, 1, 100), v);
            if (maxAtengedes != 0)
            {
                lastValue = (d > maxAtengedes ? maxAtengedes : d);
                return lastValue;
            }
            else
            {
                lastValue = d;
                return lastValue;
            }
        }
    }

    private void OnDestroy()
    {
        // The collider is removed and triggers refreshed only if it was registered.
        if (mainscript.M.interiorCols.Contains(col))
        {
            mainscript.M.interiorCols.Remove(col);
            mainscript.M.UpdInteriorTriggers();
        }
    }
}
