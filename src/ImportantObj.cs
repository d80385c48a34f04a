using System;
using Unity.Collections;
using UnityEngine;

/// <summary>
///    This class impersonates a random object that needs RandTerrain.
///    This way, the transform can be inputted into the toGenerateWithRandTerrain class
/// </summary>
/// <param name="T">Transform of the object</param>
/// <param name="noSnapPos">UnSnapped transform position (if the TerrainSetting's tilesize does not cover the whole world)</param>
/// <param name="pos">Transform position relative to the generator</param>
/// <param name="distantPos">Transform position for distant terrain relative to the generator</param>
/// <param name="distantPos2">Transform position for distant terrain 2 relative to the generator</param>
/// <param name="lastPos">Last Terrain position</param>
/// <param name="lastDistantPos">Last Terrain position distant</param>
/// <param name="lastDistantPos2">Last Terrain position distant 2</param>
/// <param name="ToGenerate">How many terrains are left to generate in the current call</param>
/// <param name="ToGenerateDistant">How many distant terrains are left to generate in the current call</param>
/// <param name="ToGenerateDistant2">How many distant terrains 2 are left to generate in the current call</param>
/// <param name="lastRoadPos">Last position on road</param>
[Serializable]
public class ImportantObj
{
    public Transform T;
    public Vector2 noSnapPos;
    public Vector2 lastPos;
    public Vector2 pos;
    public Vector2 lastDistantPos;
    public Vector2 distantPos;
    public Vector2 lastDistantPos2;
    public Vector2 distantPos2;
    public Vector2 lastRoadPos;
    public int ToGenerate;
    public int ToGenerateDistant;
    public int ToGenerateDistant2;

    private Vector3 currentPos;

    public ImportantObj()
    {
        // The Vector3 converts to Vector2 keeping x and y, so both start at twice
        // roadGenScript.controlDist.
        lastRoadPos = roadGenScript.controlDist * Vector3.one * 2;
    }

    public void UpdCoords(TerrainSetting Terrain, Transform world, int d)
    {
        // Local space of the world transform, so moving the world root does not shift these
        // coordinates.
        currentPos = world.InverseTransformPoint(T.position);
        noSnapPos = new Vector2(currentPos.x, currentPos.z);
        // d picks the tier: 0 is near, 1 is distant, anything else is distant 2.
        if (d == 0)
        {
            // Snaps to the nearest multiple of tileSize: with 100, 149 gives 100 and 151 gives
            // 200. RoundToInt rounds halves to even, so 250 gives 200.
            pos = new Vector2(Mathf.RoundToInt(noSnapPos.x / Terrain.tileSize) * Terrain.tileSize, Mathf.RoundToInt(noSnapPos.y / Terrain.tileSize) * Terrain.tileSize);
            if (pos != lastPos)
                ToGenerate = Terrain.terrainNeeded - 1;
            lastPos = pos;
        }
        else if (d == 1)
        {
            distantPos = new Vector2(Mathf.RoundToInt(noSnapPos.x / Terrain.tileSize) * Terrain.tileSize, Mathf.RoundToInt(noSnapPos.y / Terrain.tileSize) * Terrain.tileSize);
            if (distantPos != lastDistantPos)
                ToGenerateDistant = Terrain.terrainNeeded - 1;
            lastDistantPos = distantPos;
        }
        else
        {
            distantPos2 = new Vector2(Mathf.RoundToInt(noSnapPos.x / Terrain.tileSize) * Terrain.tileSize, Mathf.RoundToInt(noSnapPos.y / Terrain.tileSize) * Terrain.tileSize);
            if (distantPos2 != lastDistantPos2)
                ToGenerateDistant2 = Terrain.terrainNeeded - 1;
            lastDistantPos2 = distantPos2;
        }
    }
}
