using UnityEngine;

/// <summary>
/// Runs the terrain generator each frame once it has started, times it, and holds wait while the
/// tiles around the important objects are still missing.
/// </summary>
public class TerrainManager : MonoBehaviour
{
    public static TerrainManager staticReference;
    public TerrainGenerator generator;
    public TerrainGenerationSettings settings;
    public bool wait = true;
    public float tempTime;

    void Awake()
    {
        staticReference = this;
    }

    void Update()
    {
        if (!generator.started)
            return;
        tempTime = Time.realtimeSinceStartup;
        wait = generator.Upd();
        tempTime = (Time.realtimeSinceStartup - tempTime) * 1000f;
    }
}
