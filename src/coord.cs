/*
 * Holds three float components, x, y and z, as one serializable value.
 */
using System;

[Serializable]
public struct coord
{
    public float x, y, z;
}
