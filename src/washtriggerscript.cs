using UnityEngine;

/// <summary>
/// Something that is washed or rubbed by a brush; repairValue gathers the work until its owner
/// (ginlampscript) consumes it.
/// </summary>
public class washtriggerscript : MonoBehaviour
{
    public float repairValue;

    public bool Wash(int _cleaningType, float _value, drotkefescript _kefe)
    {
        repairValue += _value;
        return true;
    }
}
