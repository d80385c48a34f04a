using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

// The engine stand-in and the game's singletons are process-wide: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestRun
{
    // Saves, settings, PlayerPrefs and the Steam registry go to a fresh folder for the whole run.
    [ModuleInitializer]
    internal static void Init() => Init(null);

    static void Init(string _ = null, [CallerFilePath] string here = "")
    {
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.GetFullPath(Path.Combine(Path.GetDirectoryName(here), "../../data")));
        string root = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
        Directory.CreateDirectory(Path.Combine(root, "home", "Documents"));
        Environment.SetEnvironmentVariable("HOME", Path.Combine(root, "home"));
        Environment.SetEnvironmentVariable("GAME_PERSISTENT_PATH", Path.Combine(root, "persistent"));
        Environment.SetEnvironmentVariable("STEAM_REGISTRY", Path.Combine(root, "steam"));
    }
}
