// The two scenes the engine would load from scene files: each builder creates the objects that scene holds,
// with their real scripts, and sets the references their code dereferences (host/Build.cs fills the rest).
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Build;

public static partial class Scenes
{
    public static void Register()
    {
        SceneManager.RegisterBuilder("SceneMenu", BuildMenu);
        SceneManager.RegisterBuilder("SceneNewRandom", BuildGame);
    }

    public static void BuildMenu()
    {
        GameObject canvas = Obj("Canvas");
        canvas.AddComponent<Canvas>();
        GameObject main = Obj("MainMenu");
        main.Add<ls>();
        main.Add<mainScript2>();
        var mm = main.Add<mainmenuscript>();
        mm.gsettings = GameModeSettings(main);
        mm.Settings = SettingsScreen(canvas);
        mm.SettingsScreenObj = mm.Settings.gameObject;
        mm.saveScreen = SaveScreen(canvas);
        mm.SaveScreenObj = mm.saveScreen.gameObject;
        mm.Canvas = canvas.transform;
        mm.DFMSPrefab = DataFromMenuPrefab();
        mm.menuCharacter = Obj("MenuCharacter").Add<menuIkScript>();
        Multiplayer();
        End();
    }

    /// <summary>Game mode options (1 off, 2 on): survival on by default; the biome list has its four choices.</summary>
    static gamemodesettingsscript GameModeSettings(GameObject g)
    {
        var gs = g.Add<gamemodesettingsscript>();
        gs.defS = new gamemodesettingsscript.gamemodesettings { peacefulEnemies = 1, homesickMode = 1, survival = 2 };
        gs.S = new gamemodesettingsscript.gamemodesettings();
        gs.DDefBiome = Obj("DefBiome", g).AddComponent<TMPro.TMP_Dropdown>();
        gs.DDefBiome.AddOptions(new System.Collections.Generic.List<string> { "mixed", "desert", "winter", "grass" });
        return gs;
    }

    /// <summary>The settings screen, closed: its controls are named after the setting fields they show.</summary>
    static settingsscript SettingsScreen(GameObject canvas)
    {
        GameObject g = Obj("Settings", canvas, false);
        var s = g.Add<settingsscript>();
        Obj("Player", g).Add<settingsplayercustomscript>();
        return s;
    }

    /// <summary>The save/load screen, closed, with its list entry prefab (a button with a text).</summary>
    static newSaveScreenScript SaveScreen(GameObject canvas)
    {
        GameObject g = Obj("SaveScreen", canvas, false);
        var s = g.Add<newSaveScreenScript>();
        s.IFName = Obj("IFName", g).AddComponent<InputField>();
        s.entryPrefab = Prefab("SaveEntry");
        s.entryPrefab.AddComponent<Button>();
        Obj("Text", s.entryPrefab).AddComponent<Text>();
        return s;
    }

    static GameObject DataFromMenuPrefab()
    {
        GameObject p = Prefab("DataFromMenu");
        p.Add<DataFromMenuScript>();
        return p;
    }

    /// <summary>sns with its lobby, item sync and player sync on one object that keeps itself across scenes.</summary>
    static void Multiplayer()
    {
        GameObject g = Obj("Multiplayer");
        var s = g.Add<sns>();
        s.lobby = g.Add<snl>();
        s.sync = g.Add<snItemsync>();
        s.syncplayer = g.Add<snTempPlayerSync>();
        GameObject mpcanv = Obj("MPCanvas", g);
        s.lobby.mpcanv = mpcanv.AddComponent<Canvas>();
        s.lobby.PrefabLobby = ListEntry("LobbyEntry");
        Obj("Lock", s.lobby.PrefabLobby, false);
        s.lobby.PrefabPlayer = ListEntry("PlayerEntry");
        GameObject avatar = Prefab("MPPlayer");
        Outfit(avatar);
        avatar.Add<massScript>();
        avatar.Child<playeranimationscript>("Animation");
        var mp = avatar.Add<mpplayerscript>();
        mp.CBody = Obj("Body", avatar).AddComponent<CapsuleCollider>();
        mp.HeadCollider = At("HeadCollider", avatar, 1.6f);
        mp.cols = new Collider[] { mp.CBody, mp.HeadCollider.gameObject.AddComponent<SphereCollider>() };
        mp.THead = At("Head", avatar, 1.6f);
        mp.TProneHeadPos = At("ProneHead", avatar, 0.4f);
        mp.minBodyRadius = 0.2f; mp.maxBodyRadius = 0.3f;
        Obj("Name", avatar).Add<helptextscript>().isFix = true;
        s.syncplayer.playerPrefab = avatar;
    }

    static GameObject ListEntry(string name)
    {
        GameObject p = Prefab(name);
        p.AddComponent<RectTransform>();
        p.AddComponent<Button>();
        Obj("Text", p).AddComponent<Text>();
        return p;
    }
}
