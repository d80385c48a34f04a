using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Issue 3: language, settings and input bindings. The settings folder (pathscript.path(), under
// the Documents folder) is pointed at a fresh temporary HOME for each test.
public class SettingsTests : IDisposable
{
    readonly string home = Path.Combine(Path.GetTempPath(), "g3-" + Guid.NewGuid().ToString("N"));
    readonly string oldHome = Environment.GetEnvironmentVariable("HOME");

    public SettingsTests()
    {
        Directory.CreateDirectory(Path.Combine(home, "Documents"));
        Environment.SetEnvironmentVariable("HOME", home);
        Engine.Reset();
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("HOME", oldHome);
        Directory.Delete(home, true);
    }

    static GameObject Inactive(string _name)
    {
        GameObject g = new GameObject(_name);
        g.SetActive(false);
        return g;
    }

    [Fact]
    public void LanguageLabelsTextsAndDropdownsAndSwitches()
    {
        string test = pathscript.languagePath() + "TestLang.txt";
        File.WriteAllText(test, "forward=Elore\nfullscreenwindow=Teljes ablak\non=Be\n");
        try
        {
            ls lang = new GameObject("language").AddComponent<ls>();
            lang.Change("English");
            GameObject label = Inactive("label");
            Text text = label.AddComponent<Text>();
            label.AddComponent<languagetext>().w = ls.w.forward;
            GameObject mode = Inactive("mode"), onoff = Inactive("onoff");
            dropdownsetting dmode = mode.AddComponent<dropdownsetting>(), donoff = onoff.AddComponent<dropdownsetting>();
            dmode.dropdown = mode.AddComponent<TMP_Dropdown>();
            dmode.dtype = dropdownsetting.dropdowntype.fullscreen;
            dmode.words = new int[0];
            donoff.dropdown = onoff.AddComponent<TMP_Dropdown>();
            donoff.words = new[] { (int)ls.w.on, (int)ls.w.off };
            label.SetActive(true);
            mode.SetActive(true);
            onoff.SetActive(true);
            Engine.Frame();
            Assert.Equal("Forward", text.text);
            Assert.Equal("Fullscreen window", dmode.dropdown.options[0].text);

            lang.Change("TestLang");
            Assert.Equal("Elore", text.text);
            Assert.Equal("Teljes ablak", dmode.dropdown.options[0].text);
            Assert.Equal("Be", donoff.dropdown.options[0].text);
            Assert.Equal("off", donoff.dropdown.options[1].text);
            lang.Change("English");
        }
        finally { File.Delete(test); }
    }

    [Fact]
    public void AutoClutchFromMenuIsSavedAndReadBackAndBadFileGivesDefaults()
    {
        settingsscript settings = new GameObject("Settings").AddComponent<settingsscript>();
        mainmenuscript menu = new GameObject("menu").AddComponent<mainmenuscript>();
        menu.Settings = settings;
        menu.TAutoClutch = new GameObject("TAutoClutch").AddComponent<Toggle>();
        menu.TAutoShift = new GameObject("TAutoShift").AddComponent<Toggle>();
        menu.TAutoClutch.isOn = true;
        menu.SetAutoClutch();
        Assert.True(menu.TAutoShift.interactable);

        settingsscript fresh = new GameObject("Settings2").AddComponent<settingsscript>();
        fresh.FStart();
        Assert.True(fresh.S.BAutoClutch);

        File.WriteAllText(pathscript.path() + "/settings.tldc", "not a settings file");
        settingsscript third = new GameObject("Settings3").AddComponent<settingsscript>();
        third.FStart();
        Assert.False(third.S.BAutoClutch);
        Assert.True(third.S.BHelp);
    }

    [Fact]
    public void ForwardFollowsItsBindingAndRebinding()
    {
        settingsscript settings = new GameObject("Settings").AddComponent<settingsscript>();
        settings.FStart();
        new GameObject("input").AddComponent<inputscript>();
        Input.SetKey(KeyCode.W, true);
        Engine.Frame();
        Engine.Frame();
        Assert.Equal(1f, inputscript.i.forward);
        Input.SetKey(KeyCode.W, false);

        settings.PressedInput((int)inputscript.IN.forward);
        Input.SetKey(KeyCode.UpArrow, true);
        Engine.Frame();
        Engine.Frame();
        Assert.False(settings.waitingForInput);
        Assert.Equal(1f, inputscript.i.forward);
        Input.SetKey(KeyCode.UpArrow, false);
        Input.SetKey(KeyCode.W, true);
        Engine.Frame();
        Assert.Equal(0f, inputscript.i.forward);

        settingsscript fresh = new GameObject("Settings2").AddComponent<settingsscript>();
        fresh.FStart();
        Assert.Equal(KeyCode.UpArrow, fresh.S.inputs[(int)inputscript.IN.forward].keys[0].keyCode);
    }
}
