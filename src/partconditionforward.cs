using UnityEngine;

/// <summary>
/// Points the wire brush at the partconditionscript of another object.
/// </summary>
public class partconditionforward : MonoBehaviour
{
    public partconditionscript condition;
}
