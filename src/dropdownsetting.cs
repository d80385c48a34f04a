/*
 * Drives a TMP_Dropdown in a settings menu. FStart fills the options according to dtype: an
 * ls.l.dropdowns registration for plain word lists, screen resolutions with the current one
 * selected, one entry per display, or fixed strings. Upd then rebuilds labels from words and
 * restores the selected index. Changed refreshes dependent dropdowns and notifies settingsscript
 * or settingsplayercustomscript. Values set from code go through SetValueWithoutNotify.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
public class dropdownsetting : MonoBehaviour
{
    public bool forceChangeRes;
    public settingsscript setting;
    public settingsplayercustomscript settingPlayer;
    public bool useDefInt;
    public int defInt;
    public bool defFirstOrLast;
    public TMP_Dropdown dropdown;
    public int[] words;
    public string[] stringWords;
    public dropdowntype dtype;
    public enum dropdowntype
    {
        none,resolution,fullscreen,screen,strings
    }
    /// <summary>
    /// While this flag is set, Changed returns at once, so rebuilding options in Upd cannot trigger
    /// setting changes.
    /// </summary>
    bool noChange;
    public dropdownsetting[] refreshWhenChange;
    /// <summary>
    /// Lets Start skip FStart if SetValueWithoutNotify has already run it.
    /// </summary>
    bool started;
    void Start()
    {
        if (!started)
        {
            FStart();
        }
    }
    int resSelected;
    public void FStart()
    {
        resSelected = -1;
        started = true;
        switch (dtype)
        {
            case dropdowntype.none:
                // Only instances that have words are registered, and only once.
                if (words.Length!=0 && !ls.l.dropdowns.Contains(this))
                {
                    ls.l.dropdowns.Add(this);
                }
                break;
            case dropdowntype.resolution:
                options.Clear();
                dropdown.ClearOptions();
                for (int i = 0; i < Screen.resolutions.Length; i++)
                {
                    options.Add(Screen.resolutions[i].width.ToString() + " " + ls.l.g(ls.w.multiply) + " " + Screen.resolutions[i].height.ToString() + " " + Screen.resolutions[i].refreshRate.ToString() + ls.l.g(ls.w.hz));
                    // Matches on width, height and refresh rate; the last match wins. With no
                    // match, resSelected stays -1 and the dropdown value is left unchanged.
                    if (Screen.resolutions[i].width == Screen.width && Screen.resolutions[i].height == Screen.height)
                    {
                        if (Screen.resolutions[i].refreshRate == Screen.currentResolution.refreshRate)
                        {
                            resSelected = i;
                        }
                    }
                    
                }
                dropdown.AddOptions(options);
                Debug.Log("CLOG resolution dropdown res selected: " + resSelected.ToString() + " , length: " + Screen.resolutions.Length.ToString() + " current: " + Screen.currentResolution.width.ToString() + "x" + Screen.currentResolution.height.ToString() + "," + Screen.currentResolution.refreshRate.ToString() + "hz");
                if (resSelected != -1)
                {
                    dropdown.SetValueWithoutNotify(resSelected);
                }
                
                break;
            case dropdowntype.screen:
                options.Clear();
                dropdown.ClearOptions();
                // The editor always lists eight displays, labelled 1 to 8; a build lists one entry
                // per connected display.
                if (Application.isEditor)
                {
                    for (int i = 0; i < 8; i++)
                    {
                        options.Add((i+1).ToString());
                    }
                }
                else
                {
                    for (int i = 0; i < Display.displays.Length; i++)
                    {
                        
                        options.Add((i+1).ToString());
                    }
                }
                dropdown.AddOptions(options);
                break;
            case dropdowntype.strings:
                options.Clear();
                dropdown.ClearOptions();
                for (int i = 0; i < stringWords.Length; i++)
                {

                    options.Add(stringWords[i]);
                }
                dropdown.AddOptions(options);
                break;
        }
        Upd();
    }
    void OnEnable()
    {
        if (dtype == dropdowntype.none)
        {
            if (words.Length != 0 && !ls.l.dropdowns.Contains(this))
            {
                ls.l.dropdowns.Add(this);
            }
        }
        Upd();
    }
    void OnDestroy()
    {
        if (ls.l.dropdowns.Contains(this))
        {
            ls.l.dropdowns.Remove(this);
        }
    }
    List<string> options = new List<string>();
    public void Upd()
    {
        noChange = true;
        // The current index is saved first because clearing the options would lose it; it is put
        // back after the new options are added.
        int v = dropdown.value;
        if (dtype == dropdowntype.fullscreen)
        {
            options.Clear();
            dropdown.ClearOptions();
            options.Add(ls.l.g(ls.w.fullscreenwindow));
            options.Add(ls.l.g(ls.w.maximizedwindow));
            options.Add(ls.l.g(ls.w.exclusivefullscreen));
            options.Add(ls.l.g(ls.w.windowed));
            dropdown.AddOptions(options);
            dropdown.SetValueWithoutNotify(v);
        }
        // With no words, the options built so far stay as they are, and noChange is cleared before
        // returning.
        if (words.Length < 1)
        {
            noChange = false;
            return;
        }
        dropdown.ClearOptions();
        options.Clear();
        for (int i=0; i < words.Length; i++)
        {
            // Each int in words is cast to ls.w and passed to ls.l.g to get its label.
            options.Add(ls.l.g((ls.w)words[i]));
        }
        dropdown.AddOptions(options);
        
        dropdown.SetValueWithoutNotify(v);
        noChange = false;
    }
    public void Changed()
    {
        if (noChange)
        {
            return;
        }
        // Each dropdown in refreshWhenChange rebuilds its options through FStart before the
        // settings react.
        for (int i=0; i < refreshWhenChange.Length; i++)
        {
            refreshWhenChange[i].FStart();
        }
        if (setting!=null)
        {
            if (forceChangeRes)
            {
                // The flag is set before OnChangedAnything so that call sees it.
                setting.forceChangeRes = true;
            }
            setting.OnChangedAnything();
        }
        if (settingPlayer!=null)
        {
            settingPlayer.DropDownUpd();
        }
    }
    public void SetValueWithoutNotify(int _i)
    {
        // FStart runs first so the options exist before the index is set; Upd then rebuilds the
        // labels and restores that index.
        FStart();
        dropdown.SetValueWithoutNotify(_i);
        Upd();
    }
    public void ResetToDefault()
    {
        // A resolution dropdown resets by re-running FStart, which reselects the entry matching
        // the current screen.
        if (dtype == dropdowntype.resolution)
        {
            Debug.Log("CLOG Reseted Resolution, current: " + Screen.currentResolution.width.ToString() + "x" + Screen.currentResolution.height.ToString() + "," + Screen.currentResolution.refreshRate.ToString() + "hz");
            FStart();
            return;
        }
        if (useDefInt)
        {
            dropdown.SetValueWithoutNotify(defInt);
        }
        else
        {
            // Without defInt, defFirstOrLast picks the first option and its absence picks the
            // last; with four options, that is index 3.
            if (defFirstOrLast)
            {
                dropdown.SetValueWithoutNotify(0);
            }
            else
            {
                dropdown.SetValueWithoutNotify(dropdown.options.Count - 1);
            }
            
        }
    }
}
