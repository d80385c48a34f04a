/*
 * Shows a render texture on a screen renderer. Upd sets R to a private copy of defMaterial when ON
 * and to OffMaterial when off, and Connect feeds the texture into that copy's emission map.
 */
using UnityEngine;
public class displayscript : MonoBehaviour
{
    public Material defMaterial;
    public Material OffMaterial;
    public Material material;
    public RenderTexture input;
    public Renderer R;
    public bool ON;
    public computerscript computer;
    public void Turned()
    {
        ON = !ON;
        Upd();
    }
    public void Upd()
    {
        if (material == null)
        {
            material = new Material(defMaterial);
        }
        if (ON)
        {
            R.material = material;
        }
        else
        {
            R.material = OffMaterial;
        }
    }

    void Start()
    {
        Upd();
    }
    public void Connect(computerscript c,RenderTexture _input)
    {
        computer = c;
        // Upd runs first so that material exists before SetTexture is called on it.
        Upd();
        input = _input;
        material.SetTexture("_EmissionMap", input);
    }
    public void Disconnect()
    {
        computer = null;
        Upd();
        material.SetTexture("_EmissionMap", null);
    }
}
