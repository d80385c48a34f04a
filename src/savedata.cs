using System;
using System.Collections.Generic;

/// <summary>
///    This class is used to save the game
///    Te class is serialized
/// </summary>
/// <param name="lastID">Last id of the prefab placed into the game</param>
/// <param name="properties">Saveproperties</param>
/// <param name="time">Day-night cycle position [0,1]</param>
/// <param name="worldPosX">Worldpos of the player(x)</param>
/// <param name="worldPosY">Worldpos of the player(y)</param>
/// <param name="worldPosZ">Worldpos of the player(z)</param>
/// <param name="worldMainRoadPosX">Worldpos of the mainroadgenerator(x)</param>
/// <param name="worldMainRoadPosY">Worldpos of the mainroadgenerator(y)</param>
/// <param name="worldMainRoadPosZ">Worldpos of the mainroadgenerator(z)</param>
/// <param name="player">Player save proporties</param>
/// <param name="sandstorms">Sandstorm save proporties</param>
/// <param name="sandstormLastTime">Last sandstorm progress [0,1]</param>
/// <param name="sandstormNextTime">Next sandstorm time[0,1]</param>
/// <param name="lastPlacedRoadIndex">Last placed road index</param>
/// <param name="farStuff">Placed objects far from the player</param>
/// <param name="nearStuff">Placed objects near the player</param>
/// <param name="BuildingsWithToSaveScript">Placed desert buildings</param>
/// <param name="BuildingsRoad">Placed road buildings</param>
/// <param name="BuildingsDesert">Placed desert misc buildings</param>
[Serializable]
public class savedata
{
    public int lastID;
    public saveproperties properties;
    public float time;
    public double worldPosX;
    public double worldPosY;
    public double worldPosZ;
    public double worldMainRoadPosX;
    public double worldMainRoadPosY;
    public double worldMainRoadPosZ;
    public save_player player;
    public save_sandstorm[] sandstorms;
    public float sandstormLastTime;
    public float sandstormNextTime;
    public int lastPlacedRoadIndex;
    public Dictionary<int, save_prefab> farStuff = new Dictionary<int, save_prefab>();
    public Dictionary<int, save_prefab> nearStuff = new Dictionary<int, save_prefab>();
    public Dictionary<doublecoord, save_building> BuildingsWithToSaveScript = new Dictionary<doublecoord, save_building>();
    public Dictionary<doublecoord, save_building> BuildingsRoad = new Dictionary<doublecoord, save_building>();
    public Dictionary<doublecoord, save_building> BuildingsDesert = new Dictionary<doublecoord, save_building>();
}

/// <summary>
///    This class contains proporties about the save
///    The class is serializable
/// </summary>
/// <param name="date">The date of the save</param>
/// <param name="seed">The seed of the world</param>
/// <param name="startCar">The car with which the player started to play with</param>
/// <param name="currentCar">The car with which the player played with last time</param>
/// <param name="version">Version of the save</param>
/// <param name="driven">Distance between the position of the mainroadgenerator and the vehicle position</param>
[Serializable]
public class saveproperties
{
    public string date;
    public int seed;
    public float driven;
    public string version;
    public int startCar;
    public int currentCar;
}

/// <summary>
///    This class contains proporties about the save to be displayed in the game
///    The class is serializable
/// </summary>
/// <param name="date">The date of the save</param>
/// <param name="seed">The seed of the world</param>
/// <param name="startCar">The car with which the player started to play with</param>
/// <param name="currentCar">The car with which the player played with last time</param>
/// <param name="version">Version of the save</param>
/// <param name="driven">Distance between the position of the mainroadgenerator and the vehicle position</param>
[Serializable]
public class savepropertiesdisplay
{
    public string date;
    public string seed;
    public string driven;
    public string version;
    public string startCar;
    public string currentCar;
}
