using UnityEngine;

/// <summary>
/// A mirror on an item: FStart gives it its own render texture and material (copies of mainscript's
/// defaults) and joins it to mainscript's mirrors; it leaves them when the item is gone.
/// </summary>
public class mirrorscript : MonoBehaviour
{
    public mainscript.mirror mirror;

    public void FStart()
    {
        RenderTexture def = mainscript.M.defMirrorTexture;
        mirror.rt = new RenderTexture(def.width, def.height, def.depth);
        mirror.C.targetTexture = mirror.rt;
        mirror.mat = new Material(mainscript.M.defMirrorMaterial);
        mirror.mat.SetTexture("_MainTex", mirror.rt);
        mirror.R.material = mirror.mat;
        mainscript.M.Mirrors.Add(mirror);
    }

    void OnDestroy()
    {
        if (mainscript.M != null)
            mainscript.M.Mirrors.Remove(mirror);
    }
}
