/*
 * Loads, shows, edits and saves the game's settings, all held in one setting object S that
 * BinaryFormatter writes to disk. FStart reads the file through LoadFile, whose binder only builds
 * the listed types, and then fills the screen with RefreshMenu. OnChangedAnything uses reflection
 * to copy every named control back into S, applies resolution and display changes, and saves.
 * RefreshMenu raises noChange while it writes the controls, so those writes do not loop back into
 * S. A rebind waits in Update for the next key pressed and stores it in S.inputs.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The settings screen and the settings file (pathscript.path()/settings.tldc). The screen's
/// controls are found by name: a Toggle, Slider, TMP_Dropdown or TMP_InputField named as a field of
/// setting shows and edits that field.
/// </summary>
public class settingsscript : MonoBehaviour
{
    /// <summary>
    /// The object that last ran FStart; each call reassigns it, even after the file is loaded.
    /// </summary>
    public static settingsscript s;
    private string filename = "settings";
    private string kit = ".tldc";
    /// <summary>
    /// Every value the screen edits and the file stores; FStart's load replaces it as a whole.
    /// </summary>
    public setting S;
    public settingsplayercustomscript player;
    public settingsplayercustomscript playerOutfitSettings { get { return player; } }
    public bool waitingForInput;
    /// <summary>
    /// Index into S.inputs that the caught key replaces; it must be in range when a key arrives.
    /// </summary>
    public int waitingInput;
    /// <summary>
    /// The next OnChangedAnything that sees it true calls ChangeRes once; RefreshMenu clears it.
    /// </summary>
    public bool forceChangeRes;
    /// <summary>
    /// loaded limits FStart's file read to once per object; noChange is true only while RefreshMenu
    /// writes the controls.
    /// </summary>
    bool loaded, noChange;

    /// <summary>
    /// Controls are matched to these fields by GameObject name, so renaming a field unlinks any
    /// control named after it.
    /// </summary>
    [Serializable]
    public class setting
    {
        public bool BAutoClutch, BAutoShift, BAutoLoad, BAutoSave = true, BDisableAutoSaveInCar, BHelp = true;
        public bool BCrosshair = true, BOldCrosshair, BShowFps, CBShowAxesInGame, BCustomRadio;
        public bool BAlwaysShowHP, BAlwaysShowFood, BAlwaysShowWater, BAlwaysShowPiss, BAlwaysShowShit;
        public bool BAntialiasing = true, BPostProcessing = true, BDof = true, BGrayscale, BEnableFpsLimit;
        public bool BFog = true, BGrass = true, BSmoke = true, BSkyObjs = true, BFarTerrain = true, BCloudShadow = true;
        public bool BMirrors = true, BReflection = true, BHeatHaze = true, BOldHeatHaze, BReducedGibs;
        public bool BEnableSunGlassesEffects = true, BWalkHeadBob = true, BDriveHeadBob = true;
        public bool BInvertMouseSensX, BInvertMouseSensY, BInvertMouseSensZ, BInvertMouseMove, BInvertMouseRot;
        public float FMouseSensXY = 1f, FMouseSensX = 1f, FMouseSensY = 1f, FMouseSensZ = 1f, FMouseMove = 1f, FMouseRot = 1f;
        public float FKeyLookSens = 2f, FFieldOfViewFoot = 70f, FFieldOfViewCar = 70f, FCrosshairScale = 1f;
        public float FSound = 1f, FFPSLimit = 60f, FMirrorDrawDistance = 300f;
        // IFullScreenMode is the fullscreen dropdown's index: fullscreen window, maximized, exclusive, windowed.
        public int ILUT, IPhysicsLock, IRenderingPath, IStereo3D, IMainDisplay, IHiddenCamDisplay, IFullScreenMode;
        /// <summary>
        /// Built from pathscript.path() when the setting is constructed, with a literal '/'
        /// separator.
        /// </summary>
        public string SCustomRadioPath = pathscript.path() + "/" + pathscript.customRadioFolder;
        /// <summary>
        /// Each fresh setting gets its own new array from DefaultInputs, so two fresh settings
        /// never share bindings.
        /// </summary>
        public input[] inputs = DefaultInputs();
    }

    /// <summary>
    /// One action's binding; keys are its slots, any of them acts.
    /// </summary>
    [Serializable]
    public class input
    {
        public key[] keys;
        public string GetName()
        {
            // Shows only the first slot's name, so the Z/Y default shows Z; with no slots the name
            // is empty.
            return keys.Length > 0 ? keys[0].GetName() : "";
        }
    }

    /// <summary>
    /// A key or mouse button, or an axis of the engine's Input when inputAxis is set.
    /// </summary>
    [Serializable]
    public class key
    {
        public KeyCode keyCode;
        public string inputAxis;
        public float Value()
        {
            // An axis returns Input.GetAxis unchanged; a mouse axis is a delta and is not limited
            // to 0..1.
            if (!string.IsNullOrEmpty(inputAxis)) return Input.GetAxis(inputAxis);
            // A key gives 1 while held and 0 otherwise; the KeyCode.None defaults always give 0.
            return keyCode != KeyCode.None && Input.GetKey(keyCode) ? 1f : 0f;
        }
        public string GetName()
        {
            // KeyCode.LeftShift gives "LeftShift", which the switch turns into "shift"; the axis
            // "Mouse ScrollWheel" becomes "scroll".
            string n = string.IsNullOrEmpty(inputAxis) ? keyCode.ToString() : inputAxis;
            switch (n)
            {
                case "Mouse0": n = "lmb"; break;
                case "Mouse1": n = "rmb"; break;
                case "Mouse2": n = "mmb"; break;
                case "Mouse ScrollWheel": n = "scroll"; break;
                case "LeftShift": case "RightShift": n = "shift"; break;
                case "LeftControl": case "RightControl": n = "ctrl"; break;
                case "LeftAlt": case "RightAlt": n = "alt"; break;
            }
            // Number-row keys lose the "Alpha" prefix and return here, before the ls lookup:
            // Alpha4 gives "4".
            if (n.StartsWith("Alpha")) return n.Substring(5);
            ls.w w;
            // Otherwise the lowercased name is tried as an ls.w value; if ls.l is null or parsing
            // fails, the name comes back unchanged, for example "Mouse3".
            return ls.l != null && Enum.TryParse(n.ToLower(), out w) ? ls.l.g(w) : n;
        }
    }

    /// <summary>
    /// Plain data; in every default the Remove distance is larger than its Gen distance, for
    /// example terrain 1000 and 1200.
    /// </summary>
    [Serializable]
    public class DrawDistanceSetting
    {
        public float drawDistance = 3000f, fogModifier = 1f, ItemSpawnDist = 150f;
        public float Cam1FarPlane = 1000f, Cam2NearPlane = 900f, Cam2FarPlane = 9000f;
        public float TerrainGenDist = 1000f, TerrainRemoveDist = 1200f;
        public float DistantTerrainGenDist = 3000f, DistantTerrainRemoveDist = 3500f;
        public float DistantTerrain2GenDist = 9000f, DistantTerrain2RemoveDist = 10000f;
        public float DistantTerrainShader1Amount = 1f, DistantTerrainShader1Near = 800f, DistantTerrainShader1Far = 1000f;
        public float DistantTerrainShader2Amount = 1f, DistantTerrainShader2Near = 2500f, DistantTerrainShader2Far = 3000f;
        public float ObjGenDist = 500f, ObjRemoveDist = 600f, MountainGenDist = 3000f, MountainRemoveDist = 3500f;
        public float BuildingGenDist = 800f, BuildingRemoveDist = 1000f, RoadGenDist = 1000f;
    }

    /// <summary>
    /// The bindings in inputscript.IN order; a string is an axis, an array gives more slots.
    /// </summary>
    static input[] DefaultInputs()
    {
        // An entry's position is its binding's index, so inserting or removing one moves every
        // later action onto another binding.
        object[] d = {
            KeyCode.W, KeyCode.S, KeyCode.A, KeyCode.D, KeyCode.Space, KeyCode.LeftControl, "Mouse Y", "Mouse X",
            KeyCode.Mouse0, KeyCode.Mouse1, KeyCode.Mouse2, KeyCode.LeftShift, KeyCode.Mouse3, KeyCode.Q,
            KeyCode.E, KeyCode.F, KeyCode.R, KeyCode.F, KeyCode.F, KeyCode.Tab, KeyCode.Q, KeyCode.C, KeyCode.M,
            new[] { KeyCode.Z, KeyCode.Y }, KeyCode.CapsLock, KeyCode.G, KeyCode.CapsLock, KeyCode.B, KeyCode.P,
            KeyCode.J, KeyCode.LeftAlt, KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.Alpha4,
            "Mouse ScrollWheel", KeyCode.V, KeyCode.Backspace, KeyCode.X, KeyCode.F4, KeyCode.F5, KeyCode.F6,
            KeyCode.F7, KeyCode.K, KeyCode.Home, KeyCode.None, KeyCode.None, KeyCode.None, KeyCode.None,
            KeyCode.W, KeyCode.S, KeyCode.A, KeyCode.D, KeyCode.LeftControl, KeyCode.Space, KeyCode.UpArrow,
            KeyCode.DownArrow, KeyCode.R, KeyCode.N, KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3,
            KeyCode.Alpha4, KeyCode.Alpha5, KeyCode.Alpha6, KeyCode.I, KeyCode.H, KeyCode.L
        };
        input[] r = new input[d.Length];
        for (int i = 0; i < d.Length; i++)
        {
            r[i] = new input();
            // A string becomes an axis key and a KeyCode array one key per slot (Z and Y give
            // two); any other entry must be a KeyCode, or the cast throws.
            if (d[i] is string) r[i].keys = new[] { new key { inputAxis = (string)d[i] } };
            else if (d[i] is KeyCode[]) r[i].keys = Array.ConvertAll((KeyCode[])d[i], k => new key { keyCode = k });
            else r[i].keys = new[] { new key { keyCode = (KeyCode)d[i] } };
        }
        return r;
    }

    /// <summary>
    /// Lets deserialization build only the types given to it.
    /// </summary>
    private sealed class SettingsBinder : SerializationBinder
    {
        public Type[] types;
        public override Type BindToType(string assemblyName, string typeName)
        {
            foreach (Type t in types)
            {
                // Matching uses the full type name only; the assembly name is ignored.
                if (t.FullName == typeName) return t;
            }
            // This stops deserialization; LoadFile catches it and returns null, so the defaults
            // are used.
            throw new SerializationException("Unexpected type in settings file: " + typeName);
        }
    }

    /// <summary>
    /// Returns the deserialized object, or null if the file is missing or unreadable; callers cast
    /// with as, so an object of the wrong type also becomes null.
    /// </summary>
    public static object LoadFile(string _file, params Type[] _types)
    {
        if (!File.Exists(_file)) return null;
        try
        {
            using (Stream stream = new FileStream(_file, FileMode.Open))
            {
                IFormatter formatter = new BinaryFormatter();
                // Only _types can be built from the file; see SettingsBinder.
                formatter.Binder = new SettingsBinder { types = _types };
                return formatter.Deserialize(stream);
            }
        }
        catch (Exception e)
        {
            // Any failure, a rejected type or corrupt data alike, is logged and becomes null
            // instead of stopping the game.
            Debug.Log("CLOG settings file unreadable: " + _file + " " + e.Message);
            return null;
        }
    }

    public static void SaveFile(string _file, object _o)
    {
        // FileMode.Create replaces any existing file; unlike LoadFile, this method catches no
        // errors, so a failed write reaches the caller.
        using (Stream stream = new FileStream(_file, FileMode.Create))
        {
            new BinaryFormatter().Serialize(stream, _o);
        }
    }

    string SettingsFile()
    {
        return pathscript.path() + Path.AltDirectorySeparatorChar + filename + kit;
    }

    /// <summary>
    /// Reads the file once per object; a missing or unreadable file gives the defaults.
    /// </summary>
    public void FStart()
    {
        // Set before the loaded check, so a repeated FStart still makes this object the static
        // instance.
        s = this;
        if (loaded) return;
        loaded = true;
        // Created first, so later SaveFile calls have a folder to write into.
        if (!Directory.Exists(pathscript.path())) Directory.CreateDirectory(pathscript.path());
        // The binder needs every type in the graph: setting's inputs hold input and key objects,
        // and each key holds a KeyCode.
        S = LoadFile(SettingsFile(), typeof(setting), typeof(input), typeof(key), typeof(KeyCode)) as setting;
        if (S == null)
        {
            Debug.Log("CLOG settingsscript defaults");
            S = new setting();
        }
        // Finds the player-look page among children even when it is inactive; that page loads its
        // own file.
        if (player == null) player = GetComponentInChildren<settingsplayercustomscript>(true);
        if (player != null) player.FStart();
        RefreshMenu();
    }

    public void SaveSettings()
    {
        Debug.Log("CLOG settingsscript SaveSettings: " + SettingsFile());
        SaveFile(SettingsFile(), S);
    }

    /// <summary>
    /// Runs _a for every T under this object, inactive ones included, whose GameObject name is a
    /// public field of setting.
    /// </summary>
    void Each<T>(Action<FieldInfo, T> _a) where T : Component
    {
        foreach (T c in GetComponentsInChildren<T>(true))
        {
            FieldInfo f = typeof(setting).GetField(c.gameObject.name);
            // The cast in _a needs the field type to match the control: bool for Toggle, float for
            // Slider, int for TMP_Dropdown, string for TMP_InputField; otherwise it throws.
            if (f != null) _a(f, c);
        }
    }

    /// <summary>
    /// Shows S on the screen; noChange keeps the controls' events from taking the half-shown
    /// screen back into S, and a display mode shown is no resolution change of the player's.
    /// </summary>
    public void RefreshMenu()
    {
        // Setting isOn, value or text raises the controls' change events; while this is true,
        // OnChangedAnything returns at once.
        noChange = true;
        Each<Toggle>((f, c) => c.isOn = (bool)f.GetValue(S));
        Each<Slider>((f, c) => c.value = (float)f.GetValue(S));
        Each<TMP_Dropdown>((f, c) => c.value = (int)f.GetValue(S));
        Each<TMP_InputField>((f, c) => c.text = (string)f.GetValue(S));
        // Both are cleared at the end, so a resolution request raised by the refresh itself is
        // dropped.
        noChange = forceChangeRes = false;
    }

    /// <summary>
    /// Takes the screen's values into S, applies them and saves.
    /// </summary>
    public void OnChangedAnything()
    {
        if (noChange) return;
        // Every named control is read, not only the one that changed, so S ends up as a full copy
        // of the screen.
        Each<Toggle>((f, c) => f.SetValue(S, c.isOn));
        Each<Slider>((f, c) => f.SetValue(S, c.value));
        Each<TMP_Dropdown>((f, c) => f.SetValue(S, c.value));
        Each<TMP_InputField>((f, c) => f.SetValue(S, c.text));
        // Runs after the copy, so ChangeRes sees the new IFullScreenMode.
        if (forceChangeRes)
        {
            forceChangeRes = false;
            ChangeRes();
        }
        if (displaySelectMain.s != null) displaySelectMain.s.UpdDisplays(S);
        // Runs only while a player exists; before that, changes are just stored.
        if (mainscript.M != null && mainscript.M.player != null) mainscript.M.SettingsRefreshed();
        SaveSettings();
    }

    void ChangeRes()
    {
        FullScreenMode[] modes = { FullScreenMode.FullScreenWindow, FullScreenMode.MaximizedWindow, FullScreenMode.ExclusiveFullScreen, FullScreenMode.Windowed };
        // Out-of-range indices are clamped: 5 gives 3 (windowed) and -1 gives 0 (fullscreen
        // window).
        FullScreenMode m = modes[Mathf.Clamp(S.IFullScreenMode, 0, 3)];
        // If no resolution dropdown holds a valid index, the current size stays and only the mode
        // changes.
        int w = Screen.width, h = Screen.height;
        foreach (dropdownsetting d in GetComponentsInChildren<dropdownsetting>(true))
        {
            // An index outside Screen.resolutions is skipped; when several resolution dropdowns
            // exist, the last valid one wins.
            if (d.dtype == dropdownsetting.dropdowntype.resolution && d.dropdown.value >= 0 && d.dropdown.value < Screen.resolutions.Length)
            {
                w = Screen.resolutions[d.dropdown.value].width;
                h = Screen.resolutions[d.dropdown.value].height;
            }
        }
        Screen.SetResolution(w, h, m);
    }

    public void Open()
    {
        gameObject.SetActive(true);
        // Refreshed on every open, so the controls show S as it is now, not as they were left.
        RefreshMenu();
        if (mainscript.M != null) mainscript.M.settingsOpen = true;
    }

    public void PBack()
    {
        PBack(false);
    }

    /// <summary>
    /// Closes the screen and saves. _stayOpen keeps mainscript's settingsOpen, so the screen comes
    /// back with the pause menu (Escape in the game closes both).
    /// </summary>
    public void PBack(bool _stayOpen)
    {
        // Cancels a pending rebind, so a key pressed after closing is not bound.
        waitingForInput = false;
        ButtonsDeselect();
        // Saves on close even when nothing changed.
        SaveSettings();
        gameObject.SetActive(false);
        if (mainscript.M != null) mainscript.M.settingsOpen = _stayOpen;
    }

    /// <summary>
    /// A rebind button: the next key or mouse button pressed becomes inputs[_input]'s only key.
    /// </summary>
    public void PressedInput(int _input)
    {
        waitingForInput = true;
        waitingInput = _input;
    }

    public void ButtonsDeselect()
    {
        RefreshMenu();
    }

    void Update()
    {
        if (!waitingForInput) return;
        // Enum order decides between keys pressed in the same frame: the first one listed is
        // taken.
        foreach (KeyCode k in Enum.GetValues(typeof(KeyCode)))
        {
            // None and Escape cannot be bound; pressing Escape leaves the wait running.
            if (k != KeyCode.None && k != KeyCode.Escape && Input.GetKeyDown(k))
            {
                // Replaces the whole keys array, so a two-slot binding such as Z/Y keeps only the
                // new key.
                S.inputs[waitingInput].keys = new[] { new key { keyCode = k } };
                waitingForInput = false;
                ButtonsDeselect();
                // The refresh just before this leaves noChange false, so this call goes through
                // its usual path and saves the rebind.
                OnChangedAnything();
                return;
            }
        }
    }
}
