using System;

/// <summary>A chunk key of the item chunks (x, z of the world in doubles).</summary>
[Serializable]
public struct doublecoord2 : IEquatable<doublecoord2>
{
    public double x, y;

    public bool Equals(doublecoord2 o) { return x == o.x && y == o.y; }
    public override bool Equals(object o) { return o is doublecoord2 c && Equals(c); }
    public override int GetHashCode() { return HashCode.Combine(x, y); }
}
