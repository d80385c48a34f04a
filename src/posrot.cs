using System;

/// <summary>A saved transform: position in doubles, Euler rotation in floats.</summary>
[Serializable]
public struct posrot
{
    public doublecoord pos;
    public coord rot;
}
