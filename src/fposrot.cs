/*
 * Pairs a double-precision position with three float rotation components.
 */
using System;

[Serializable]
public struct fposrot
{
    public double px, py, pz;
    public float rx, ry, rz;
}
