using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Remembers the items that sat under this object and were unparented (tosaveitemscript.Awake), so
/// they can be moved along with it.
/// </summary>
public class childmoverscript : MonoBehaviour
{
    public List<Transform> childs = new List<Transform>();

    public void Move(Vector3 _v)
    {
        foreach (Transform t in childs)
        {
            // Children still parented here already moved with this object.
            if (t != null && t.parent != transform)
                t.position += _v;
        }
    }
}
