using UnityEngine;

/// <summary>
/// Gives the terrain this building's flat base: within flatRange the ground is at the base's
/// height, and it blends back to the terrain by blendRange.
/// </summary>
public class terrainHeightAlignToBuildingScript : MonoBehaviour
{
    public float flatRange;
    public float blendRange;
    public float yOffset;
    public Vector3 coord;

    /// <summary>
    /// Registers the base at the current position with the generator and, unless _noRefresh,
    /// rebuilds the tiles it reaches.
    /// </summary>
    public void FStart(bool _noRefresh)
    {
        coord = new Vector3((float)(transform.position.x - mainscript.M.mainWorld.coord.x), (float)(transform.position.y - mainscript.M.mainWorld.coord.y) + yOffset, (float)(transform.position.z - mainscript.M.mainWorld.coord.z));
        if (!TerrainGenerator.TG.buildings.Contains(this))
            TerrainGenerator.TG.buildings.Add(this);
        if (!_noRefresh)
            TerrainGenerator.TG.Refresh(new Vector2(coord.x, coord.z), blendRange);
    }

    void OnDestroy()
    {
        if (TerrainGenerator.TG != null && TerrainGenerator.TG.buildings.Remove(this))
            TerrainGenerator.TG.Refresh(new Vector2(coord.x, coord.z), blendRange);
    }
}
