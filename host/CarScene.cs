// "SceneNewRandom": the start cars, the radio stations, the custom station and the music box.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Build;

public static partial class Scenes
{
    static GameObject Car(string name, GameObject world)
    {
        GameObject g = Obj(name, world, false);
        g.transform.position = new Vector3(5f, 1f, 5f);
        return g;
    }

    /// <summary>The radio stations and the custom station.</summary>
    static void Radio(mainscript M, GameObject main)
    {
    }

    /// <summary>The music box item.</summary>
    static GameObject MusicBox() => Item("musicbox");
}
