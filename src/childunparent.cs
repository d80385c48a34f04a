using UnityEngine;

/// <summary>
/// Prefab root whose real item g (holding the tosaveitemscript) is let loose into the world.
/// </summary>
public class childunparent : MonoBehaviour
{
    public GameObject g;

    void Awake()
    {
        if (g != null)
            g.transform.parent = null;
    }
}
