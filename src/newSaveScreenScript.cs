using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The save/load screen of the main menu and of the in-game menu. A save is one binary file in
/// pathscript.path() holding two graphs, its saveproperties (read alone for the list) and the whole
/// savedata, with its thumbnail beside it as a png.
/// </summary>
public class newSaveScreenScript : MonoBehaviour
{
    public string autosaveName = "autosave";
    public int lastRandomCantSaveText = -1;
    public string[] cantSaveTexts;
    public bool selected;

    public InputField IFName;
    public Transform listParent;
    public GameObject entryPrefab;
    public GameObject BSave;
    public GameObject GCantSave;
    public Text TCantSave;
    public List<GameObject> entries = new List<GameObject>();

    private string kit = ".tlds";

    /// <summary>
    /// Lets deserialization create only the types the save graph is made of; any other type named
    /// in the file throws instead of being built.
    /// </summary>
    private sealed class SaveBinder : SerializationBinder
    {
        static Dictionary<string, Type> allowed;

        static string Key(string _name)
        {
            // Drops the assembly names, which differ between the writing and the reading runtime.
            return Regex.Replace(_name, @", [^\[\]]*", "");
        }

        static void Add(Type t)
        {
            if (t.IsArray)
            {
                Add(t.GetElementType());
                return;
            }
            if (t.IsPrimitive || t == typeof(string) || !allowed.TryAdd(Key(t.FullName), t))
                return;
            if (t.IsGenericType)
            {
                Type[] args = t.GetGenericArguments();
                foreach (Type a in args)
                    Add(a);
                if (t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
                {
                    Add(typeof(KeyValuePair<,>).MakeGenericType(args));
                    Add(typeof(EqualityComparer<>).MakeGenericType(args[0]).GetProperty("Default").GetValue(null).GetType());
                }
                return;
            }
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (!f.IsNotSerialized)
                    Add(f.FieldType);
        }

        public override Type BindToType(string assemblyName, string typeName)
        {
            if (allowed == null)
            {
                allowed = new Dictionary<string, Type>();
                Add(typeof(savedata));
            }
            if (allowed.TryGetValue(Key(typeName), out Type t))
                return t;
            throw new SerializationException("Unexpected type in save file: " + typeName);
        }
    }

    string SavePath(string _name)
    {
        return pathscript.path() + "/" + _name + kit;
    }

    void Update()
    {
        // Escape is ignored while the name is being typed.
        selected = IFName.isFocused;
    }

    public bool CanSave()
    {
        // A multiplayer client has no world of its own to save.
        return mainscript.M != null && mainscript.M.isServerOrNoMulti();
    }

    public void Save(Texture2D _thumbnail, string _name)
    {
        if (!CanSave())
            return;
        savedatascript d = savedatascript.d;
        d.RefreshProperties();
        d.RefreshData();
        using (Stream stream = new FileStream(SavePath(_name), FileMode.Create))
        {
            IFormatter formatter = new BinaryFormatter();
            formatter.Serialize(stream, d.data.properties);
            formatter.Serialize(stream, d.data);
        }
        File.WriteAllBytes(pathscript.path() + "/" + _name + ".png", _thumbnail.EncodeToPNG());
        mainscript.SetLastSavePath(_name, Application.version);
        mainscript.SetLastSaveName(_name);
        Debug.Log("CLOG Saved: " + SavePath(_name));
        d.PostSave();
    }

    /// <summary>
    /// Reads a save file; with _full false only its properties. Returns false if it cannot be read.
    /// </summary>
    public bool ReadFile(string _name, bool _full, out saveproperties _properties, out savedata _data)
    {
        _properties = null;
        _data = null;
        try
        {
            using (Stream stream = new FileStream(SavePath(_name), FileMode.Open))
            {
                IFormatter formatter = new BinaryFormatter();
                formatter.Binder = new SaveBinder();
                _properties = (saveproperties)formatter.Deserialize(stream);
                if (_full)
                    _data = (savedata)formatter.Deserialize(stream);
            }
            return _properties != null && (!_full || _data != null);
        }
        catch (Exception e)
        {
            Debug.Log("CLOG Can't read save: " + SavePath(_name) + " " + e.Message);
            return false;
        }
    }

    /// <summary>
    /// Reads a save into savedatascript.d; its SetDataFromSave restores it once the scene is up.
    /// </summary>
    public bool ReadSave(string _name)
    {
        if (!ReadFile(_name, true, out saveproperties p, out savedata data))
            return false;
        savedatascript.d.properties = p;
        savedatascript.d.data = data;
        return true;
    }

    public bool CanContinue()
    {
        string name = mainscript.GetLastSavePath();
        return !string.IsNullOrEmpty(name) && ReadFile(name, true, out _, out _);
    }

    /// <summary>
    /// Starts the game scene from a save; a save that cannot be read changes nothing.
    /// </summary>
    public void Load(string _name)
    {
        if (string.IsNullOrEmpty(_name) || !ReadFile(_name, true, out _, out _))
            return;
        DataFromMenuScript D = mainmenuscript.mainmenu != null ? mainmenuscript.mainmenu.DFMS : mainscript.M.menu.DFMS;
        D.load = true;
        D.multi = false;
        D.savefilename = _name;
        SceneManager.LoadScene("SceneNewRandom");
    }

    /// <summary>
    /// Shows the list of saves, newest first; _onlyLoad is the main menu's (nothing to save there).
    /// </summary>
    public void Open(bool _onlyLoad)
    {
        gameObject.SetActive(true);
        bool canSave = !_onlyLoad && CanSave();
        BSave.SetActive(canSave);
        GCantSave.SetActive(!_onlyLoad && !canSave);
        if (!_onlyLoad && !canSave && cantSaveTexts.Length > 0)
        {
            // One text is drawn per menu visit; menuhandler.PressedContinue clears it.
            if (lastRandomCantSaveText == -1)
                lastRandomCantSaveText = UnityEngine.Random.Range(0, cantSaveTexts.Length);
            TCantSave.text = cantSaveTexts[lastRandomCantSaveText];
        }
        RefreshList();
    }

    public void RefreshList()
    {
        foreach (GameObject g in entries)
            Destroy(g);
        entries.Clear();
        if (!Directory.Exists(pathscript.path()))
            return;
        FileInfo[] files = new DirectoryInfo(pathscript.path()).GetFiles("*" + kit);
        Array.Sort(files, (a, b) => b.LastWriteTime.CompareTo(a.LastWriteTime));
        foreach (FileInfo f in files)
        {
            string name = Path.GetFileNameWithoutExtension(f.Name);
            if (!ReadFile(name, false, out saveproperties p, out _))
                continue;
            GameObject g = Instantiate(entryPrefab, listParent);
            g.SetActive(true);
            g.GetComponentInChildren<Text>().text = name + "\t" + p.date + "\t" + p.seed + "\t" + p.driven.ToString("0") + " km";
            g.GetComponent<Button>().onClick.AddListener(delegate { Select(name); });
            entries.Add(g);
        }
    }

    public void Select(string _name)
    {
        IFName.text = _name;
    }

    public void PressedSave()
    {
        if (IFName.text.Length == 0)
            return;
        Save(mainscript.M.menuBackGroundSaveSprite, IFName.text);
        RefreshList();
    }

    public void PressedLoad()
    {
        Load(IFName.text);
    }

    public void PressedBack()
    {
        gameObject.SetActive(false);
    }
}
