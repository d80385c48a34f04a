/*
 * Loads, shows and saves four game mode settings, kept as a binary-serialized object in a file
 * under pathscript.path(). On start, the file is read into S. S falls back to defS when the file
 * is missing, when the outer open fails, or when peacefulEnemies is not 1 or 2. The UI is then
 * refreshed and the values are copied to mainscript.M.GSettings. Each UI handler writes one field,
 * copies the values to the main script and rewrites the file.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class gamemodesettingsscript : MonoBehaviour
{
    private string filename = "gamemodeSettings";
    private string kit = ".tldc";
    /// <summary>
    /// Defaults that ResetSettings copies into S field by field.
    /// </summary>
    public gamemodesettings defS;
    public gamemodesettings S;
    public Toggle TSurvival;
    public Toggle TPeaceful;
    public Toggle THomesick;
    public TMP_Dropdown DDefBiome;
    /// <summary>
    /// The flag fields use 1 for off and 2 for on, matching the toggle handlers; biome holds the
    /// dropdown index.
    /// </summary>
    [Serializable]
    public class gamemodesettings
    {
        public int peacefulEnemies;
        public int homesickMode;
        public int biome;
        public int survival;
    }
    /// <summary>
    /// Lets deserialization resolve only the gamemodesettings type name; any other type named in
    /// the stream throws a SerializationException.
    /// </summary>
    private sealed class SettingsBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            if (typeName == typeof(gamemodesettings).FullName)
            {
                return typeof(gamemodesettings);
            }
            throw new SerializationException("Unexpected type in settings file: " + typeName);
        }
    }
    void Start()
    {
        FStart();
    }
    public void FStart()
    {
        LoadSettings();
    }
    public void LoadSettings()
    {
        string dfile = pathscript.path() + Path.AltDirectorySeparatorChar + filename + kit;
        Debug.Log("CLOG gamemodesettingsscript LoadSettings: " + dfile);
        if (File.Exists(dfile))
        {
            Debug.Log("CLOG gamemodesettingsscript exists");
            try
            {
                IFormatter formatter = new BinaryFormatter();
                formatter.Binder = new SettingsBinder();
                Stream stream = new FileStream(dfile, FileMode.Open);
                try
                {
                    S = formatter.Deserialize(stream) as gamemodesettings;
                    stream.Close();
                }
                catch
                {
                    stream.Close();
                    Debug.Log("CLOG gamemodesettingsscript catch2");
                }
            }
            catch
            {
                Debug.Log("CLOG gamemodesettingsscript catch");
                ResetSettings();
            }
        }
        else
        {
            Debug.Log("gamemodesettingsscript file not exists: " + dfile);
            ResetSettings();
        }
        // Any value other than 1 or 2, such as 0, restores all four defaults, and ResetSettings
        // also writes them back to the file.
        if (S.peacefulEnemies != 1 && S.peacefulEnemies != 2)
        {
            ResetSettings();
        }
        RefreshSettings();
        SetInMain();
    }
    public void SaveSettings()
    {
        string dfile = pathscript.path() + Path.AltDirectorySeparatorChar + filename + kit;
        Debug.Log("CLOG gamemodesettingsscript SaveSettings: " + dfile);
        IFormatter formatter = new BinaryFormatter();
        // FileMode.Create replaces any existing file.
        Stream stream = new FileStream(dfile, FileMode.Create);
        formatter.Serialize(stream, S);
        stream.Close();
    }
    public void ResetSettings()
    {
        S.peacefulEnemies = defS.peacefulEnemies;
        S.homesickMode = defS.homesickMode;
        S.biome = defS.biome;
        S.survival = defS.survival;
        RefreshSettings();
        OnChangedAnything();
    }
    public void RefreshSettings()
    {
        // Without UI references only the data is kept; once TPeaceful is set, the other three
        // controls are used as well.
        if (TPeaceful == null) return;
        TPeaceful.isOn = S.peacefulEnemies == 2;
        THomesick.isOn = S.homesickMode == 2;
        DDefBiome.value = S.biome;
        TSurvival.isOn = S.survival == 2;
        RefreshDropDownLanguage();
    }
    public void RefreshDropDownLanguage()
    {
        // The dropdown needs at least four options, and their indices 0 to 3 are the values stored
        // in S.biome.
        DDefBiome.options[0].text = ls.l.g(ls.w.mixed);
        DDefBiome.options[1].text = ls.l.g(ls.w.desert);
        DDefBiome.options[2].text = ls.l.g(ls.w.mwinter);
        DDefBiome.options[3].text = ls.l.g(ls.w.grass);
        DDefBiome.RefreshShownValue();
    }
    public void OnChangedAnything()
    {
        SetInMain();
        SaveSettings();
    }
    public void SetInMain()
    {
        // With no main script yet, the values live only in S until SetInMain runs again.
        if (mainscript.M == null) return;
        mainscript.M.GSettings.peacefulEnemies = S.peacefulEnemies;
        mainscript.M.GSettings.homesickMode = S.homesickMode;
        mainscript.M.GSettings.biome = S.biome;
        mainscript.M.GSettings.survival = S.survival;
    }
    public void SetPeaceful()
    {
        // These handlers read the control's current state, so they must run after it has changed;
        // on stores 2 and off stores 1.
        S.peacefulEnemies = TPeaceful.isOn ? 2 : 1;
        OnChangedAnything();
    }
    public void SetHomesick()
    {
        S.homesickMode = THomesick.isOn ? 2 : 1;
        OnChangedAnything();
    }
    public void SetDefBiome()
    {
        S.biome = DDefBiome.value;
        OnChangedAnything();
    }
    public void SetSurvival()
    {
        S.survival = TSurvival.isOn ? 2 : 1;
        OnChangedAnything();
    }
}
