using UnityEngine;

/// <summary>
/// Receives a usablescript's position as a -1..1 input value.
/// </summary>
public class inputconnect : MonoBehaviour
{
    public float value;

    public void Upd(float _value)
    {
        value = _value;
    }
}
