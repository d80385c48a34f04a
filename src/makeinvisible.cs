using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// On a camera: while make is set, the renderers in R (and those of the parentScript ones, each by
/// its own make) are hidden for this camera's render and shown again after it.
/// </summary>
public class makeinvisible : MonoBehaviour
{
    public bool make = true;
    public List<Renderer> R = new List<Renderer>();
    public List<makeinvisible> parentScript = new List<makeinvisible>();

    void OnPreCull()
    {
        Set(false);
    }

    void OnPostRender()
    {
        Set(true);
    }

    void Set(bool _visible)
    {
        if (make)
        {
            foreach (Renderer r in R)
            {
                if (r != null)
                    r.enabled = _visible;
            }
        }
        foreach (makeinvisible p in parentScript)
        {
            if (p != null && p != this)
                p.Set(_visible);
        }
    }
}
