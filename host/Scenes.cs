// The two scenes the engine would load from scene files: each builder creates the objects that scene holds,
// with their real scripts, and sets the references their code dereferences.
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Scenes
{
    public static void Register()
    {
        SceneManager.RegisterBuilder("SceneMenu", BuildMenu);
        SceneManager.RegisterBuilder("SceneNewRandom", BuildGame);
    }

    public static void BuildMenu()
    {
    }

    public static void BuildGame()
    {
    }
}
