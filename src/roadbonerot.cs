/*
 * Three serializable float components, set together by the constructor.
 */
using System;

[Serializable]
public struct roadbonerot
{
    public float x, y, z;

    public roadbonerot(float _x, float _y, float _z)
    {
        x = _x;
        y = _y;
        z = _z;
    }
}
