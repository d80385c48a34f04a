/*
 * Tests that the two registered scenes run: the main menu on its own, a world loaded from the
 * menu, and the game scene on its own, with a trip back to the menu and a second world. The
 * constructor resets the engine and registers the scenes. Each test loads a scene and steps
 * frames. World tests wait until the player's body stops being kinematic before checking that the
 * player stands near the ground height from Ground.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The host builds the two scenes and the game runs from the main menu.
public class StartTests
{
    public StartTests()
    {
        Engine.Reset();
        Scenes.Register();
    }

    static void Frames(int n)
    {
        for (int i = 0; i < n; i++) Engine.Frame();
    }

    /// <summary>
    /// Ground height under a transform: the world's vertical offset plus the terrain height at its
    /// x and z, cast to float.
    /// </summary>
    static float Ground(Transform t) => (float)(mainscript.M.mainWorld.coord.y
        + TerrainGenerator.TG.GetTerrainHeightWorld(new Vector2(t.position.x, t.position.z), true, true, true));

    [Fact]
    public void MainMenuStartsAndRunsWithoutErrors()
    {
        SceneManager.LoadScene("SceneMenu");
        Frames(120);
        Assert.Equal("SceneMenu", SceneManager.GetActiveScene().name);
        Assert.True(mainmenuscript.mainmenu.started);
        Assert.NotNull(GameObject.Find("DataFromMenu").GetComponent<DataFromMenuScript>());
        Assert.Equal("v" + Application.version + " ", mainmenuscript.mainmenu.TVersion.text);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void MenuLoadsTheWorldThePlayerWalksAndPausesAndGoesBack()
    {
        SceneManager.LoadScene("SceneMenu");
        Frames(3);
        mainmenuscript.mainmenu.IFseedTMP.text = "4242";
        mainmenuscript.mainmenu.chSeed();
        // The seed typed and confirmed with chSeed is the one the new world is built from.
        mainmenuscript.mainmenu.PressedLoadScene("SceneNewRandom");
        Frames(2);
        fpscontroller p = mainscript.M.player;
        for (int i = 0; i < 300 && p.RB.isKinematic; i++) Engine.Frame();
        Assert.False(p.RB.isKinematic);
        Assert.False(mainscript.M.menu.GLoadText.activeSelf);
        Assert.Equal(4242, TerrainGenerationSettings.staticReference.seed);
        Assert.Contains(TerrainGenerator.TG.allterrains, t => (t.g.transform.position - p.transform.position).magnitude < 300f);
        // The player is between half a unit below and three units above the ground, so it neither
        // fell through nor hangs in the air.
        Assert.InRange(p.transform.position.y - Ground(p.transform), -0.5f, 3f);

        Frames(25);
        Vector3 before = p.transform.position;
        Input.SetKey(KeyCode.W, true);
        Frames(50);
        Input.SetKey(KeyCode.W, false);
        // Only horizontal distance counts, so walking on a slope still passes.
        Assert.True(new Vector2(p.transform.position.x - before.x, p.transform.position.z - before.z).magnitude > 1f);
        Assert.InRange(p.transform.position.y - Ground(p.transform), -0.5f, 3f);

        Input.SetKey(KeyCode.Escape, true);
        Frames(2);
        Input.SetKey(KeyCode.Escape, false);
        Assert.True(mainscript.M.menu.Menu.activeSelf);
        // Escape opens the pause menu and frees the cursor.
        Assert.False(mainscript.M.crsrLocked);

        mainscript.M.menu.PressedMainMenu();
        Frames(2);
        Assert.Equal("SceneMenu", SceneManager.GetActiveScene().name);
        Assert.True(mainmenuscript.mainmenu.started);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void GameSceneAloneMakesDataFromMenuAndARandomWorld()
    {
        SceneManager.LoadScene("SceneNewRandom");
        Frames(30);
        // Loaded without the menu, the scene still makes DataFromMenu itself and picks a start
        // car.
        Assert.NotNull(GameObject.Find("DataFromMenu").GetComponent<DataFromMenuScript>());
        Assert.Equal(mainscript.M.seed, TerrainGenerationSettings.staticReference.seed);
        Assert.NotEqual(itemdatabase.CarType.notset, mainscript.M.StartCar);
        Assert.NotEmpty(TerrainGenerator.TG.allterrains);
        Assert.Empty(Engine.Errors);
    }

    static void NewWorld(string seed)
    {
        mainmenuscript.mainmenu.IFseedTMP.text = seed;
        mainmenuscript.mainmenu.chSeed();
        mainmenuscript.mainmenu.PressedLoadScene("SceneNewRandom");
        Frames(2);
        // Waits up to 300 frames for the player's body to stop being kinematic.
        for (int i = 0; i < 300 && mainscript.M.player.RB.isKinematic; i++) Engine.Frame();
    }

    [Fact]
    public void ASecondTripFromTheMenuBuildsAFreshWorldFromTheNewSeed()
    {
        SceneManager.LoadScene("SceneMenu");
        Frames(3);
        NewWorld("4242");
        mainscript.M.menu.PressedMainMenu();
        Frames(3);
        NewWorld("777");
        fpscontroller p = mainscript.M.player;
        Assert.False(p.RB.isKinematic);
        Assert.Equal(777, TerrainGenerationSettings.staticReference.seed);
        // Only one DataFromMenuScript and one sns remain after two trips, so none carried over
        // from the first world.
        Assert.Single(Object.FindObjectsOfType<DataFromMenuScript>());
        Assert.Single(Object.FindObjectsOfType<sns>());
        // Every terrain entry still has its object after the first world was left.
        Assert.All(TerrainGenerator.TG.allterrains, t => Assert.True(t.g != null));
        Assert.Contains(TerrainGenerator.TG.allterrains, t => new Vector2(t.g.transform.position.x - p.transform.position.x, t.g.transform.position.z - p.transform.position.z).magnitude < 150f);
        Assert.InRange(p.transform.position.y - Ground(p.transform), -0.5f, 3f);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheStartRunsTheSceneNamedOnTheCommandLineForTheFramesGiven()
    {
        // The arguments are a scene name and a frame count; Main returns 0 and game time equals 40
        // × FrameTime.
        Assert.Equal(0, Program.Main(new[] { "SceneNewRandom", "40" }));
        Assert.Equal("SceneNewRandom", SceneManager.GetActiveScene().name);
        Assert.Equal(40 * Engine.FrameTime, Time.time, 3);
        Assert.NotEmpty(TerrainGenerator.TG.allterrains);
    }
}
