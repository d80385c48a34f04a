/*
 * Each frame, samples the terrain height under this object through TerrainGenerator.TG, using the
 * world variant when getWorld is set and the plain one otherwise, and moves G to that height at
 * this object's x and z. It also tints Mat with the terrain color sampled at this object's
 * position.
 */
using UnityEngine;

public class debugTerrainHeightScript : MonoBehaviour
{
    public bool alignToRoad;
    public bool alignToBuildings;
    public bool endOfWorld;
    public bool getWorld;
    public bool addToWorld;
    public float height;
    public Transform G;
    public Material Mat;
    void Update()
    {
        if (getWorld)
        {
            height = TerrainGenerator.TG.GetTerrainHeightWorld(new Vector2(transform.position.x, transform.position.z), endOfWorld, alignToRoad, alignToBuildings);
        }
        else
        {
            height = TerrainGenerator.TG.GetTerrainHeight(new Vector2(transform.position.x, transform.position.z), endOfWorld, alignToRoad, alignToBuildings);
        }
        if (addToWorld )
        {
            // Adds the y of mainWorld.coord, shifting the sampled height by that offset.
            height = (float)(mainscript.M.mainWorld.coord.y + height);
        }
        G.position = new Vector3(transform.position.x, height, transform.position.z);
        Mat.color = TerrainGenerator.TG.GetTerrainColor(transform.position,true);
    }
}
