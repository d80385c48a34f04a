using System;

/// <summary>A world position in doubles; a Dictionary key of the save, so it compares by value.</summary>
[Serializable]
public struct doublecoord : IEquatable<doublecoord>
{
    public double x, y, z;

    public bool Equals(doublecoord o) { return x == o.x && y == o.y && z == o.z; }
    public override bool Equals(object o) { return o is doublecoord c && Equals(c); }
    public override int GetHashCode() { return HashCode.Combine(x, y, z); }
}
