/*
 * Fog is off only while this camera renders; afterwards BFog from the settings is restored.
 */
using UnityEngine;

public class disablefogoncamera : MonoBehaviour {

    void OnPreRender()
    {
        RenderSettings.fog = false;
    }
    void OnPostRender()
    {
        RenderSettings.fog = settingsscript.s.S.BFog;
    }
}
