using UnityEngine;

/// <summary>
/// Plays a footstep for the ground under it: wood or road by the surface hit, otherwise the
/// terrain colour picks desert (red), winter (blue) or grass. Loudness scales the clip volume.
/// </summary>
public class stepSoundScript : MonoBehaviour
{
    public float rayLength = 2f;

    public void Step(float _loudness)
    {
        mainscript.walkSoundType tipus = Ground();
        mainscript.PlayClipAtPoint(mainscript.GetWalkClip(tipus), transform.position, mainscript.GetWalkVolume(tipus) * _loudness, true);
    }

    mainscript.walkSoundType Ground()
    {
        RaycastHit hit;
        if (Physics.Raycast(transform.position + Vector3.up * 0.5f, Vector3.down, out hit, rayLength, mainscript.M.floorLayerMask))
        {
            if (hit.collider.gameObject.tag == "Wood")
                return mainscript.walkSoundType.wood;
            if (hit.collider.gameObject.tag == "Metal" || hit.collider.GetComponentInParent<roadscript>() != null)
                return mainscript.walkSoundType.road;
        }
        if (TerrainGenerator.TG == null)
            return mainscript.walkSoundType.grass;
        Color c = TerrainGenerator.TG.GetTerrainColor(transform.position, true);
        if (c.r > 0.5f)
            return mainscript.walkSoundType.desert;
        if (c.b > 0.5f)
            return mainscript.walkSoundType.winter;
        return mainscript.walkSoundType.grass;
    }
}
