/*
 * Turns each member of w into display text for the current language. Load sizes words to the
 * member count of w and fills its slots from the language file, and g reads one slot. Refresh
 * walks the registered texts and dropdowns, the main menu and the in-game menu so each reads its
 * text again. Until Load has filled a slot, g returns the member's own name. A language choice
 * goes through Change: it is stored, then loaded, then shown everywhere.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Language: reads the words of one language file from pathscript.languagePath(), one "word=text"
/// a line, and re-labels every registered text, TMP text and dropdown when the language changes.
/// The chosen language is kept in PlayerPrefs, so it is known before the settings are read.
/// </summary>
public class ls : MonoBehaviour
{
    /// <summary>
    /// Set in FStart, so it refers to the last ls whose FStart ran.
    /// </summary>
    public static ls l;
    public List<languagetext> texts = new List<languagetext>();
    public List<languagetext> tmps = new List<languagetext>();
    public List<dropdownsetting> dropdowns = new List<dropdownsetting>();
    public string language = "English";
    /// <summary>
    /// Indexed by the numeric value of w; a null slot means the file had no line for that word.
    /// </summary>
    string[] words = new string[0];
    public enum w
    {
        a, accelerate, alcohol, alt, am, attach, b, backspace, backward, blood, burp, c, camera, camera360, capslock, close,
        closestPoint, coilup, connect, crouch, ctrl, d, desert, detach, diesel, disconnect, dismount, downarrow,
        downshift, drain, drink, drive, dropcamera, e, eatsmoke, empty, equip, exclusivefullscreen, f, f4, f5,
        f6, f7, fart, fill, fire, fm, focus, forward, full, fullscreenwindow, g, gas, getoutstand, grass, h, hidehud,
        holdc, holdq, horn, hum, hz, i, ignition, inventory, jump, l, lean, leanupdown, left, lights, liter, look,
        m3dscreenshot, maximizedwindow, mdistancedriven, mixed, mkm, mmb, mount, mouse, move, mseed, multiply,
        mwinter, n, neutral, off, oil, on, open, origin, p, percent, pickup, piss, push, pushadnsteer, puton, q, r,
        reload, resetlean, reverse, right, rmb, rotate, rubwave, run, s, screenshot360, scroll, shift, shiftgear,
        sit, sleep, smalldropcam, smoothcrouch, smoothopenclose, space, stand, stickin, swbrake, swclutch,
        swhandbrake, swsteer, szamok, tab, takeoffaccessories, takeone, toggleattachmode, togglecollision,
        turnoff, turnon, turnonoff, unload, uparrow, upshift, use, v, volume, vrrecenter, w, water, windowed, x,
        xatstart, xcouldntcreatelobby, xcouldntjoinlobby, xcreatedlobby, xfriendsonly, xinviteonly, xleftlobby,
        xms, xnearhost, xpublic, xsettolobbyowner, xsomeonejoined, xsomeoneleft, xsuccesjoinedlobby,
        xvoicecontinous, xvoicepushtotalk, xvoicetoggle, y, z, zoom
    }

    void Awake()
    {
        FStart();
    }

    public void FStart()
    {
        l = this;
        // The saved choice wins over the inspector value, which is used only when nothing has been
        // saved yet.
        language = PlayerPrefs.GetString("language", language);
        Load(language);
        if (mainscript.M != null) mainscript.M.menu.UpdText();
    }

    /// <summary>
    /// A word missing from the file shows its own name.
    /// </summary>
    public string g(w _w)
    {
        int i = (int)_w;
        return i >= 0 && i < words.Length && words[i] != null ? words[i] : _w.ToString();
    }

    public void Load(string _language)
    {
        language = _language;
        // The array is replaced before the file check, so a missing file leaves every word showing
        // its enum name instead of the previous language's text.
        words = new string[Enum.GetValues(typeof(w)).Length];
        string file = pathscript.languagePath() + _language + ".txt";
        if (!File.Exists(file))
        {
            Debug.Log("CLOG language file not found: " + file);
            return;
        }
        foreach (string line in File.ReadAllLines(file))
        {
            int eq = line.IndexOf('=');
            // eq > 0 skips lines with no '=' or with an empty key, and keys that name no member of
            // w are ignored. Example: "drink=Trink" sets words[(int)w.drink] to "Trink". The text
            // after '=' is kept untrimmed, and a repeated key keeps its last line.
            if (eq > 0 && Enum.TryParse(line.Substring(0, eq).Trim(), out w k))
            {
                words[(int)k] = line.Substring(eq + 1);
            }
        }
    }

    /// <summary>
    /// Loads the chosen language, keeps it, re-labels everything.
    /// </summary>
    public void Change(string _language)
    {
        PlayerPrefs.SetString("language", _language);
        Load(_language);
        Refresh();
    }

    public void Refresh()
    {
        // ToArray copies each list, so the loops stay valid if a callee adds to or removes from
        // the list.
        foreach (languagetext t in texts.ToArray()) t.FStart();
        foreach (languagetext t in tmps.ToArray()) t.FStart();
        foreach (dropdownsetting d in dropdowns.ToArray()) d.Upd();
        // Only word-list dropdowns register; the built ones (fullscreen mode, resolution) are rebuilt.
        foreach (dropdownsetting d in FindObjectsOfType<dropdownsetting>())
        {
            // FindObjectsOfType returns only active dropdowns. Those with dtype none are handled
            // by the registered loop above.
            if (d.dtype != dropdownsetting.dropdowntype.none) d.FStart();
        }
        if (mainmenuscript.mainmenu != null) mainmenuscript.mainmenu.Refresh();
        if (mainscript.M != null)
        {
            mainscript.M.menu.UpdText();
            mainscript.M.RefreshHelpTexts();
        }
    }
}
