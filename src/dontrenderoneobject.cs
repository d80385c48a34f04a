/*
 * Hides renderer r from this camera only, then restores whatever enabled state it had before.
 */
using UnityEngine;

public class dontrenderoneobject : MonoBehaviour {
    public Renderer r;
    bool asd;
    void OnPreCull()
    {
        asd = r.enabled;
        r.enabled = false;
    }
    void OnPostRender()
    {
        r.enabled = asd;
    }
}
