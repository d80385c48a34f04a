/*
 * Describes one ring of terrain tiles around the origin and precomputes which tile positions to
 * fill. Upd converts a world draw distance into a tile count, derives mesh sizes and the number of
 * tiles needed, and then rebuilds PreComputedCoords. UpdJustDist keeps resolution and tile size.
 */
using UnityEngine;
using System;

[Serializable]
public struct TerrainSetting
{
    public int resolution, tileSize, drawDistance;
    public float YCoord;
    public int terrainNeeded, vertNum, trisNum, sideLength;
    public float removeDist;
    public int terrainNum;
    [HideInInspector]
    public Vector2[] PreComputedCoords;
    /// <summary>
    /// For example, draw distance 1000 and tile 100 give drawDistance 10, sideLength 21 and
    /// terrainNeeded 346. Remove distance 1200 is stored squared as 1,440,000 for squared-distance
    /// comparisons.
    /// </summary>
    public void Upd(int _resolution, int _tileSize, float _drawDistance,float _removeDistance) {

        resolution = _resolution;
        if(resolution < 4)
            resolution = 4;

        tileSize = _tileSize;

        drawDistance = (int)(_drawDistance / tileSize);
        if(drawDistance < 1)
            drawDistance = 1;

        removeDist = _removeDistance * _removeDistance;

        vertNum = resolution * resolution;
        // Two triangles of three indices per grid cell: resolution 32 gives 31 * 31 * 6 = 5766.
        trisNum = (resolution - 1) * (resolution - 1) * 6;

        terrainNeeded = Mathf.Max((int)(Mathf.Pow(drawDistance + 0.5f, 2) * Mathf.PI),5);

        sideLength = drawDistance * 2 + 1;

        // A floor of 4 keeps at least 16 grid points, enough for the minimum of 5 needed tiles.
        if(sideLength < 4)
        {
            sideLength = 4;
        }

        PreComputeTerrainCoords();
    }

    public void UpdJustDist(float _drawDistance, float _removeDistance)
    {
        Upd(resolution, tileSize, _drawDistance, _removeDistance);
    }

    /// <summary>
    /// Builds the sideLength² grid starting at -drawDistance * tileSize, bubble-sorts it by squared
    /// distance from the origin, and keeps the terrainNeeded nearest points in reverse order.
    /// </summary>
    private void PreComputeTerrainCoords()
    {
        Vector2[] coords = new Vector2[sideLength * sideLength];

        float dist = drawDistance * tileSize;

        Vector2 shift = new Vector2(-dist, -dist);

        int i = 0;

        for(int y = 0; y < sideLength; y++)
        {
            for(int x = 0; x < sideLength; x++)
            {
                coords[i] = new Vector2(x * tileSize, y * tileSize) + shift;
                i++;
            }
        }

        // sort by distance from the centre
        i = 0;

        while(i < coords.Length - 1)
        {
            for(int j = 1; j < coords.Length - i; j++)
            {

                if(coords[j].sqrMagnitude < coords[j-1].sqrMagnitude)
                {
                    Vector2 t = coords[j-1];
                    coords[j - 1] = coords[j];
                    coords[j] = t;
                }

            }
            i++;
        }

        PreComputedCoords = new Vector2[terrainNeeded];


        for(i = 0; i < terrainNeeded; i++)
        {
            // Reversed, so index 0 holds the farthest kept tile and the last index holds the
            // nearest.
            PreComputedCoords[i] = coords[terrainNeeded - 1 - i];
        }

    }

}
