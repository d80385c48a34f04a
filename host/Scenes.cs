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
        mm.TAutoClutch = Tick(main, "TAutoClutch", mm.SetAutoClutch);
        mm.TAutoShift = Tick(main, "TAutoShift", mm.SetAutoShift);
        mm.Settings = SettingsScreen(canvas);
        mm.SettingsScreenObj = mm.Settings.gameObject;
        mm.saveScreen = SaveScreen(canvas);
        mm.SaveScreenObj = mm.saveScreen.gameObject;
        mm.Canvas = canvas.transform;
        mm.DFMSPrefab = DataFromMenuPrefab();
        mm.menuCharacter = Obj("MenuCharacter").Add<menuIkScript>();
        // the new game's seed field with its label
        mm.SeedObj = Obj("Seed", canvas);
        mm.IFseedTMP = Obj("IFseed", mm.SeedObj).AddComponent<TMPro.TMP_InputField>();
        GameObject label = Obj("Label", mm.SeedObj);
        label.AddComponent<TMPro.TextMeshProUGUI>();
        label.AddComponent<languagetext>().w = ls.w.mseed;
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
        gs.DDefBiome.onValueChanged.AddListener(_ => gs.SetDefBiome());
        gs.TSurvival = Tick(g, "TSurvival", gs.SetSurvival);
        gs.TPeaceful = Tick(g, "TPeaceful", gs.SetPeaceful);
        gs.THomesick = Tick(g, "THomesick", gs.SetHomesick);
        return gs;
    }

    /// <summary>A toggle calling its handler when changed.</summary>
    static Toggle Tick(GameObject g, string name, UnityEngine.Events.UnityAction handler)
    {
        var t = Obj(name, g).AddComponent<Toggle>();
        t.onValueChanged.AddListener(_ => handler());
        return t;
    }

    /// <summary>The settings screen, closed: a control named after each setting field it shows (a toggle, slider, dropdown or
    /// text field by the field's type), each telling the screen of a change, and the resolution dropdown.</summary>
    static settingsscript SettingsScreen(GameObject canvas)
    {
        GameObject g = Obj("Settings", canvas, false);
        var s = g.Add<settingsscript>();
        Obj("Player", g).Add<settingsplayercustomscript>();
        // the sliders' tops and the dropdowns' option counts, in the fields' order
        var top = new System.Collections.Generic.Queue<float>(new[] { 5f, 5f, 5f, 5f, 5f, 5f, 10f, 120f, 120f, 3f, 1f, 240f, 1000f });
        var count = new System.Collections.Generic.Queue<int>(new[] { 3, 4, 2, 5, 1, 1, 4 });
        foreach (var f in typeof(settingsscript.setting).GetFields())
        {
            GameObject c = Obj(f.Name, g);
            System.Type t = f.FieldType;
            if (t == typeof(bool)) c.AddComponent<Toggle>().onValueChanged.AddListener(_ => s.OnChangedAnything());
            else if (t == typeof(string)) c.AddComponent<TMPro.TMP_InputField>().onValueChanged.AddListener(_ => s.OnChangedAnything());
            else if (t == typeof(int)) Choice(c, s, count.Dequeue(), f.Name == "IFullScreenMode" ? dropdownsetting.dropdowntype.fullscreen : dropdownsetting.dropdowntype.none);
            else if (t == typeof(float)) { var sl = c.AddComponent<Slider>(); sl.maxValue = top.Dequeue(); sl.onValueChanged.AddListener(_ => s.OnChangedAnything()); }
        }
        Choice(Obj("Resolution", g), s, 0, dropdownsetting.dropdowntype.resolution);
        return s;
    }

    /// <summary>A dropdown of n options telling the screen of a change; the display mode and resolution change the screen's.</summary>
    static void Choice(GameObject g, settingsscript s, int n, dropdownsetting.dropdowntype type)
    {
        var d = g.Add<dropdownsetting>("settingPlayer");
        d.dropdown = g.AddComponent<TMPro.TMP_Dropdown>();
        for (int i = 0; i < n; i++) d.dropdown.options.Add(new TMPro.TMP_Dropdown.OptionData(i.ToString()));
        d.setting = s; d.dtype = type; d.forceChangeRes = type != dropdownsetting.dropdowntype.none;
        d.dropdown.onValueChanged.AddListener(_ => d.Changed());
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
