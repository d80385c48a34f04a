// The start: does the engine's part and no more. Registers the two scenes, loads "SceneMenu" (or the scene
// named on the command line) and runs frames until Application.Quit or the frame count given.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main(string[] args)
    {
        string scene = args.Length > 0 ? args[0] : "SceneMenu";
        long frames = args.Length > 1 ? long.Parse(args[1]) : long.MaxValue;
        // The game keeps its saves and settings in the user's Documents folder.
        Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Documents"));
        Scenes.Register();
        SceneManager.LoadScene(scene);
        for (long f = 0; f < frames && !Engine.QuitRequested; f++)
            Engine.Frame();
        return 0;
    }
}
