// "SceneNewRandom": ambience, the developer beacons and spawn helpers, the display scripts, the mirror and the speed gauge.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Build;

public static partial class Scenes
{
    static void Extras(mainscript M, GameObject main, fpscontroller p)
    {
    }
}
