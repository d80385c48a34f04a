using System;
using UnityEngine;

/// <summary>
/// One thing a creature can sense: where, what kind and how strong.
/// </summary>
[Serializable]
public class stimul
{
    public Vector3 pos;
    public stimulType tipus;
    public float strength;

    public stimul(Vector3 _pos, stimulType _tipus, float _strength)
    {
        pos = _pos;
        tipus = _tipus;
        strength = _strength;
    }
}
