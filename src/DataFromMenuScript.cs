using UnityEngine;

/// <summary>
/// The player's choices in the main menu, carried into the game scene on the object named
/// "DataFromMenu", which survives the scene load.
/// </summary>
public class DataFromMenuScript : MonoBehaviour
{
    public bool load;
    public bool multi;
    public int seed;
    public string savefilename;
    public string biome;
    public itemdatabase.CarType startcar;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
}
