using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NAudio.Wave;
using UnityEngine;
using Xunit;

// Issue 12: radio stations, the car radio, the custom station and the music box.
public class RadioTests
{
    static AudioClip Clip(string n) => AudioClip.Create(n, 100, 1, 1000, false);

    static mainscript.radioCH Station(float fr, int music, int talk)
    {
        var ch = new mainscript.radioCH { FR = fr, music = new List<AudioClip>(), talk = new List<AudioClip>(), musicVolume = new List<float>(), talkVolume = new List<float>(), musicHoliday = new List<mainscript.holiday>(), talkHoliday = new List<mainscript.holiday>(), avaiableMusic = new List<int>(), avaiableTalk = new List<int>() };
        for (int i = 0; i < music; i++) { ch.music.Add(Clip(fr + "m" + i)); ch.musicHoliday.Add(mainscript.holiday.none); }
        for (int i = 0; i < talk; i++) { ch.talk.Add(Clip(fr + "t" + i)); ch.talkHoliday.Add(mainscript.holiday.none); }
        return ch;
    }

    // The only station: the player's own music from the folder dir.
    static mainscript.radioCH CustomStation(mainscript m, string dir)
    {
        settingsscript.s.S.SCustomRadioPath = dir;
        m.customRadio = new GameObject("custom").AddComponent<custommusicscript>();
        mainscript.radioCH custom = Station(110f, 0, 0);
        custom.custom = true;
        m.radioChs = new List<mainscript.radioCH> { custom };
        m.radioChsAM = new List<mainscript.radioCH>();
        return custom;
    }

    static radioscript CarRadio()
    {
        new GameObject("language").AddComponent<ls>();
        radioscript r = null;
        Engine.Build(() =>
        {
            GameObject knobs = new GameObject("knobs");
            knobs.SetActive(false);
            GameObject g = new GameObject("radio");
            r = G9.Add<radioscript>(g);
            r.Bvolume = G9.Add<usablescript>(knobs);
            r.Btune = G9.Add<usablescript>(knobs);
            r.BChangeAMFM = G9.Add<usablescript>(knobs);
            r.SS = g.AddComponent<AudioSource>();
            r.SC = g.AddComponent<AudioSource>();
            r.SC2 = g.AddComponent<AudioSource>();
            r.Cturned = Clip("click");
            r.ST1 = r.ST2 = r.TMutato = g.transform;
            r.RS = r.RMutato = g.AddComponent<MeshRenderer>();
            r.electronics = G9.Add<electronicsscript>(knobs);
            r.electronics.output = 1f;
            r.FMmin = 87.5f; r.FMmax = 108f; r.FMStep = 0.1f; r.vSpeed = 0.5f;
            r.AMmin = 530f; r.AMmax = 1610f; r.AMStep = 10f;
        });
        return r;
    }

    [Fact]
    public void StationsAlternateWithoutRepeatsAndHolidayTracksOnlyOnTheirDates()
    {
        mainscript m = G9.Main();
        m.radioChs = new List<mainscript.radioCH> { Station(90f, 3, 2), Station(100f, 2, 1) };
        m.radioChs[0].musicHoliday[2] = mainscript.holiday.halloween;
        var saved = mainscript.holidayDates;
        DateTime now = DateTime.Now, off = now.AddMonths(6);
        mainscript.holidayDates = new[] { new mainscript.holidayDate(off.Month, 1, off.Month, 2), saved[1] };
        var played = new List<AudioClip>();
        for (int f = 0; f < 60; f++)
        {
            m.RADIO(m.radioChs);
            if (played.LastOrDefault() != m.radioChs[0].currentClip)
                played.Add(m.radioChs[0].currentClip);
            Engine.Frame();
        }
        Assert.True(played.Count >= 8);
        for (int i = 0; i < played.Count; i++)
            Assert.Contains(played[i], i % 2 == 0 ? m.radioChs[0].music : m.radioChs[0].talk);
        Assert.Equal(2, played.Where((c, i) => i % 2 == 0).Take(2).Distinct().Count());
        Assert.DoesNotContain(m.radioChs[0].music[2], played);
        Assert.NotNull(m.radioChs[1].currentClip);
        mainscript.holidayDates = new[] { new mainscript.holidayDate(now.Month, now.Day, now.Month, now.Day), saved[1] };
        m.radioChs[0].ResetMusics();
        mainscript.holidayDates = saved;
        Assert.Equal(new[] { 0, 1, 2 }, m.radioChs[0].avaiableMusic);
    }

    [Fact]
    public void CarRadioVolumeSwitchesItTuningSnapsAndTheNearestStationIsLoudest()
    {
        mainscript m = G9.Main();
        m.radioChs = new List<mainscript.radioCH> { Station(90f, 1, 0), Station(95f, 1, 0) };
        m.radioChs.ForEach(c => c.AdvanceRadio());
        m.FRTFM = 2f;
        radioscript r = CarRadio();
        r.currentTeker = 24f / 205f;
        Engine.Frame();
        r.Bvolume.tunedUp = true;
        Engine.Frame();
        Assert.True(r.ON && r.SS.isPlaying);
        r.Btune.tunedUp = true;
        Engine.Frame();
        Engine.Frame();
        Assert.Equal(90f, r.FR, 3);
        Assert.EndsWith(" 90.0", r.Btune.tuneValue);
        Assert.Same(m.radioChs[0].currentClip, r.SC.clip);
        Assert.True(r.SC.volume > r.SC2.volume && r.SS.volume < 0.01f);
        r.currentTeker = 50f / 205f;
        r.UpdValues(false);
        Engine.Frame();
        Assert.True(r.SS.volume > r.SC.volume);
        r.Bvolume.tunedDown = true;
        Engine.Frame();
        Assert.False(r.ON || r.SS.isPlaying);
    }

    [Fact]
    public void OneListStationsRepeatItVolumesDefaultToFullAndTheClipIndexReachesAnotherPlayer()
    {
        G9.Main();
        mainscript.radioCH music = Station(90f, 2, 0), talk = Station(95f, 0, 2), none = Station(99f, 0, 0), both = Station(100f, 2, 3);
        music.musicVolume.AddRange(new[] { 0f, 0.4f });
        for (int i = 0; i < 4; i++)
        {
            music.AdvanceRadio();
            talk.AdvanceRadio();
            Assert.True(music.Bmusic && !talk.Bmusic);
            Assert.Equal(music.currentClip == music.music[1] ? 0.4f : 1f, music.currentVolume);
            Assert.Equal(1f, talk.currentVolume);
        }
        none.AdvanceRadio();
        Assert.Null(none.currentClip);
        Assert.Equal(-1, none.GetCurrentIndex());

        both.AdvanceRadio();
        int index = both.GetCurrentIndex();
        Assert.Equal(3 + both.music.IndexOf(both.currentClip), index);
        mainscript.radioCH client = Station(100f, 0, 0);
        client.music = both.music;
        client.talk = both.talk;
        client.UpdFromMulti(0, new[] { index }, new[] { 1f });
        Assert.Same(both.currentClip, client.currentClip);
    }

    [Fact]
    public void CarRadioIsSilentWithoutPowerAndTheBandSwitchTunesTheAMStationsWithinTheBand()
    {
        mainscript m = G9.Main();
        m.FRTAM = 20f;
        m.radioChs = new List<mainscript.radioCH> { Station(90f, 1, 0) };
        mainscript.radioCH custom = Station(600f, 0, 0);
        custom.custom = true;
        custom.currentClip = Clip("own");
        custom.currentVolume = 1f;
        m.radioChsAM = new List<mainscript.radioCH> { custom };
        radioscript r = CarRadio();
        r.electronics.output = 0.1f;
        Engine.Frame();
        r.Bvolume.tunedUp = true;
        Engine.Frame();
        Assert.True(r.ON);
        Assert.False(r.SS.isPlaying || r.SC.isPlaying);

        r.electronics.output = 1f;
        r.currentTeker = 70f / 1080f;
        r.BChangeAMFM.turned = true;
        Engine.Frame();
        Assert.True(r.amfm);
        Assert.Equal(600f, r.FR, 3);
        Assert.EndsWith(" 600", r.Btune.tuneValue);
        Assert.Same(custom.currentClip, r.SC.clip);
        Assert.Equal(0.25f, r.SC.volume, 3);

        r.currentTeker = 0f;
        r.Btune.tunedDown = true;
        Engine.Frame();
        Assert.Equal(0f, r.currentTeker);
        Assert.Equal(530f, r.FR, 3);
    }

    [Fact]
    public void CustomStationLoadsOneOfTheFolderWavFiles()
    {
        mainscript m = G9.Main();
        string dir = Path.Combine(Path.GetTempPath(), "g9-radio-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        foreach (var (name, rate, ch) in new[] { ("a.wav", 8000, 1), ("b.wav", 22050, 2) })
            using (var w = new WaveFileWriter(Path.Combine(dir, name), WaveFormat.CreateIeeeFloatWaveFormat(rate, ch)))
                w.WriteSamples(Enumerable.Repeat(0.25f, rate * ch / 2).ToArray(), 0, rate * ch / 2);
        File.WriteAllText(Path.Combine(dir, "notes.txt"), "not audio");
        settingsscript.s.S.BCustomRadio = true;
        mainscript.radioCH custom = CustomStation(m, dir);
        custom.AdvanceRadio();
        Directory.Delete(dir, true);
        AudioClip c = custom.currentClip;
        Assert.Contains(c.name, new[] { "a", "b" });
        Assert.Equal(0.5f, c.length, 3);
        Assert.Equal(c.length, custom.cMaxTime);
        float[] data = new float[c.samples * c.channels];
        c.GetData(data, 0);
        Assert.All(data, v => Assert.Equal(0.25f, v, 4));
    }

    [Fact]
    public void CustomStationLoadsNothingWhenOffOrWithoutAudioAndReadsAiffFiles()
    {
        mainscript m = G9.Main();
        string dir = Path.Combine(Path.GetTempPath(), "g9-radio-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "notes.txt"), "not audio");
        mainscript.radioCH custom = CustomStation(m, dir);
        try
        {
            custom.AdvanceRadio();
            settingsscript.s.S.BCustomRadio = true;
            custom.AdvanceRadio();
            Assert.Null(custom.currentClip);

            using (var w = new AiffFileWriter(Path.Combine(dir, "c.AIFF"), new WaveFormat(8000, 16, 1)))
                w.WriteSamples(Enumerable.Repeat(0.25f, 4000).ToArray(), 0, 4000);
            custom.AdvanceRadio();
        }
        finally
        {
            Directory.Delete(dir, true);
        }
        Assert.Equal("c", custom.currentClip.name);
        Assert.Equal(0.5f, custom.cMaxTime, 3);
        float[] data = new float[4000];
        custom.currentClip.GetData(data, 0);
        Assert.All(data, v => Assert.Equal(0.25f, v, 3));
    }

    [Fact]
    public void MusicBoxPlaysItsProgramAsTheCrankTurns()
    {
        G9.Main();
        string dir = Path.Combine(Path.GetTempPath(), "g9-data-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "musicbox.txt"), "/ a test tune: note, octave, length\nc41 e41 g41 c52\n");
        string oldData = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", dir);
        musicboxscript box = null;
        try
        {
            Engine.Build(() =>
            {
                GameObject crank = new GameObject("crank");
                crank.SetActive(false);
                box = G9.Add<musicboxscript>(new GameObject("musicbox"));
                box.use = G9.Add<usablescript>(crank);
                box.readFromFile = true;
                box.pauseTime = 0.1f;
                box.sensModifier = 0.1f;
                box.volume = 1f;
                box.clip = Clip("note");
            });
            Engine.Frame();
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", oldData);
            Directory.Delete(dir, true);
        }
        Assert.Equal(new[] { "c4", "e4", "g4", "c5" }, box.notes.Select(n => n.note));
        for (int f = 0; f < 12; f++)
        {
            float a = f * 30f * Mathf.Deg2Rad;
            box.use.lastRotX = Mathf.Cos(a);
            box.use.lastRotY = Mathf.Sin(a);
            Engine.Frame();
        }
        float[] pitches = box.GetComponents<AudioSource>().Select(s => s.pitch).ToArray();
        Assert.Equal(new[] { 1f, Mathf.Pow(2f, 4f / 12f), Mathf.Pow(2f, 7f / 12f) }, pitches.Take(3));
    }
}
