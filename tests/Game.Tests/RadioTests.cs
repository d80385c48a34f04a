using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NAudio.Wave;
using UnityEngine;
using Xunit;
using static Play;
using IN = inputscript.IN;

// The radio stations, the start car's radio, the custom station and the music box of a new game.
public class RadioTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts from a reset engine with the
    /// scenes registered.
    /// </summary>
    public RadioTests()
    {
        Engine.Reset();
        Scenes.Register();
    }

    // Holds the key for n frames.
    static void Hold(IN k, int n)
    {
        Key(k, true);
        Frames(n);
        Key(k, false);
        // The extra frame after the release lets the key-up be processed before the caller's next
        // step.
        Engine.Frame();
    }

    [Fact]
    public void StationsAdvanceWhenTheirClipEndsAlternatingMusicAndTalkWithoutRepeatsAndHolidayTracksOnlyOnTheirDates()
    {
        VehicleTests.Game();
        mainscript m = mainscript.M;
        mainscript.radioCH ch = m.radioChs[0];
        var played = new List<AudioClip>();
        // Records each change of the station's clip over 600 frames; comparing against the last
        // entry keeps a clip that plays on for many frames to one entry.
        for (int f = 0; f < 600; f++)
        {
            if (played.LastOrDefault() != ch.currentClip)
                played.Add(ch.currentClip);
            Engine.Frame();
        }
        // Drops entries from neither list, such as a null clip before the first one starts.
        played.RemoveAll(c => !ch.music.Contains(c) && !ch.talk.Contains(c));
        Assert.True(played.Count >= 5);
        bool music = ch.music.Contains(played[0]);
        // Positions of the same parity as the first entry must come from its list. If played[0] is
        // music, entries 0, 2 and 4 are music and 1 and 3 are talk.
        for (int i = 0; i < played.Count; i++)
            Assert.Contains(played[i], (i % 2 == 0) == music ? ch.music : ch.talk);
        // The first two music clips heard must differ, so a track never follows itself.
        Assert.Equal(2, played.Where(ch.music.Contains).Take(2).Distinct().Count());
        Assert.Contains(m.radioChs[1].currentClip, m.radioChs[1].music.Concat(m.radioChs[1].talk));

        // Marks music track 2 as a halloween track; the test treats holidayDates[0] as that
        // holiday's range.
        ch.musicHoliday[2] = mainscript.holiday.halloween;
        var saved = mainscript.holidayDates;
        // Six months ahead is always a different month from now, so a range inside it never
        // contains today.
        DateTime now = DateTime.Now, off = now.AddMonths(6);
        mainscript.holidayDates = new[] { new mainscript.holidayDate(off.Month, 1, off.Month, 2), saved[1] };
        ch.ResetMusics();
        // With the holiday out of range, track 2 is left out of the available indices.
        Assert.Equal(new[] { 0, 1 }, ch.avaiableMusic);
        // A range from today to today contains the current date, so the holiday track is allowed.
        mainscript.holidayDates = new[] { new mainscript.holidayDate(now.Month, now.Day, now.Month, now.Day), saved[1] };
        ch.ResetMusics();
        // Restored before the assertion so a failing check cannot leave the changed table behind.
        mainscript.holidayDates = saved;
        Assert.Equal(new[] { 0, 1, 2 }, ch.avaiableMusic);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheCarRadiosVolumeFromZeroSwitchesItOnAndTuningPicksTheNearestStation()
    {
        carscript car = VehicleTests.Game();
        VehicleTests.GetIn(car);
        Hold(IN.ignition, 1);
        radioscript r = car.GetComponentInChildren<radioscript>();
        mainscript m = mainscript.M;
        // One scroll step on the volume knob, starting from zero, switches the radio on and starts
        // the static source SS.
        VehicleTests.LookAt(r.Bvolume.transform.position);
        Hold(IN.scroll, 1);
        Assert.True(r.ON && r.SS.isPlaying);
        VehicleTests.LookAt(r.Btune.transform.position);
        // 25 scroll steps on the tuning knob land on 90.0, where station 0 is heard through SC.
        Hold(IN.scroll, 25);
        Assert.Equal(90f, r.FR, 3);
        Assert.EndsWith(" 90.0", r.Btune.tuneValue);
        Assert.Same(m.radioChs[0].currentClip, r.SC.clip);
        Assert.True(r.SC.volume > r.SS.volume);
        // Five more steps keep the same station clip in SC but make the static louder than it.
        Hold(IN.scroll, 5);
        Assert.Same(m.radioChs[0].currentClip, r.SC.clip);
        Assert.True(r.SS.volume > r.SC.volume);
        Assert.True(r.SS.clip != null && r.SS.isPlaying && r.SS.volume == r.v * r.staticVolume); // between the stations the static plays its clip

        VehicleTests.LookAt(r.Bvolume.transform.position);
        // Holding scroll with the axis at -1 for one frame turns the volume down to zero, which
        // switches the radio off and stops the static.
        Key(IN.scroll, true);
        Input.SetAxis(settingsscript.s.S.inputs[(int)IN.scroll].keys[0].inputAxis, -1f);
        Frames(1);
        Key(IN.scroll, false);
        Frames(1);
        Assert.False(r.ON || r.SS.isPlaying);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void OneListStationsRepeatItVolumesDefaultToFullAndTheClipIndexReachesAnotherPlayer()
    {
        VehicleTests.Game();
        mainscript.radioCH ch = mainscript.M.radioChs[0], one = mainscript.M.radioChs[1];
        // Entries 0 and 1 of musicVolume are 0 and 0.4. Only music[1] comes out at 0.4, so a zero
        // entry, like a missing one, reads as full volume 1.
        ch.musicVolume.AddRange(new[] { 0f, 0.4f });
        // With no talk clips, station "one" keeps playing music, so Bmusic stays true after each
        // advance.
        one.talk.Clear();
        for (int i = 0; i < 6; i++)
        {
            ch.AdvanceRadio();
            one.AdvanceRadio();
            Assert.True(one.Bmusic);
            Assert.Equal(ch.currentClip == ch.music[1] ? 0.4f : 1f, ch.currentVolume);
        }
        int index = ch.GetCurrentIndex();
        AudioClip clip = ch.currentClip;
        // Indices put the talk clips first and the music clips after them. With 3 talk clips,
        // music[1] has index 3 + 1 = 4.
        Assert.Equal(ch.Bmusic ? ch.talk.Count + ch.music.IndexOf(clip) : ch.talk.IndexOf(clip), index);
        ch.AdvanceRadio();
        // Handing the saved index back to UpdFromMulti after an advance restores the clip that was
        // playing.
        ch.UpdFromMulti(0, new[] { index }, new[] { 1f });
        Assert.Same(clip, ch.currentClip);

        // A station with no clips left keeps a null clip on advancing and reports index -1.
        one.music.Clear();
        one.currentClip = null;
        one.AdvanceRadio();
        Assert.Null(one.currentClip);
        Assert.Equal(-1, one.GetCurrentIndex());
    }

    [Fact]
    public void TheCarRadioIsSilentWithoutTheIgnitionAndTheBandKnobTunesTheAMStationsWithinTheBand()
    {
        carscript car = VehicleTests.Game();
        VehicleTests.GetIn(car);
        radioscript r = car.GetComponentInChildren<radioscript>();
        VehicleTests.LookAt(r.Bvolume.transform.position);
        // The volume knob switches the radio on, but with the ignition off neither the static nor
        // the station source plays.
        Hold(IN.scroll, 5);
        Assert.True(r.ON);
        Assert.False(r.SS.isPlaying || r.SC.isPlaying);

        Hold(IN.ignition, 1);
        VehicleTests.LookAt(r.BChangeAMFM.transform.position);
        // The band button switches to AM, whose tuning starts at 530.
        Hold(IN.use, 1);
        Assert.True(r.amfm);
        Assert.Equal(530f, r.FR, 3);
        VehicleTests.LookAt(r.Btune.transform.position);
        // Negative scroll at the bottom of the band leaves the knob's position at 0.
        Input.SetAxis(settingsscript.s.S.inputs[(int)IN.scroll].keys[0].inputAxis, -1f);
        Frames(2);
        Assert.Equal(0f, r.currentTeker);
        Hold(IN.scroll, 47);
        mainscript.radioCH custom = mainscript.M.radioChsAM[0];
        Assert.Equal(custom.FR, r.FR, 3);
        Assert.EndsWith(" 1000", r.Btune.tuneValue);
        Assert.Same(custom.currentClip, r.SC.clip);
        // On the custom station's frequency the station source plays at 0.25.
        Assert.Equal(0.25f, r.SC.volume, 3);
        // The custom station is off, so it holds no clip; a step beside it the radio plays static alone
        Assert.False(settingsscript.s.S.BCustomRadio);
        Assert.Null(r.SC.clip);
        // One frame of negative scroll input with the key released on the next frame moves a
        // single step down.
        Input.SetAxis(settingsscript.s.S.inputs[(int)IN.scroll].keys[0].inputAxis, -1f);
        Frames(1);
        Key(IN.scroll, false);
        Frames(1);
        Assert.Equal(990f, r.FR, 3);
        Assert.True(r.SS.isPlaying && r.SS.volume > 0f && r.SC.clip == null);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheCustomStationPlaysOneOfTheFolderWavFilesNothingFromAnEmptyFolderAndReadsAiff()
    {
        // A unique folder per run, holding only a non-audio text file at first.
        string dir = Path.Combine(Path.GetTempPath(), "g19-radio-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "notes.txt"), "not audio");
        VehicleTests.Game();
        mainscript.radioCH custom = mainscript.M.radioChsAM.Single(c => c.custom);
        // The path is set before the station is switched on, and frames run in between.
        settingsscript.s.S.SCustomRadioPath = dir;
        try
        {
            Frames(5);
            settingsscript.s.S.BCustomRadio = true;
            Frames(5);
            // A cMaxTime of 0 means nothing was loaded from a folder with no audio files.
            Assert.Equal(0f, custom.cMaxTime);
            Assert.Empty(Engine.Errors);

            // Each file holds rate × channels / 2 float samples, which is half a second. For a.wav
            // that is 8000 × 1 / 2 = 4000 samples; for b.wav it is 22050 × 2 / 2 = 22050
            // interleaved values, or 11025 per channel.
            foreach (var (name, rate, ch) in new[] { ("a.wav", 8000, 1), ("b.wav", 22050, 2) })
                using (var w = new WaveFileWriter(Path.Combine(dir, name), WaveFormat.CreateIeeeFloatWaveFormat(rate, ch)))
                    w.WriteSamples(Enumerable.Repeat(0.25f, rate * ch / 2).ToArray(), 0, rate * ch / 2);
            Frames(2);
            AudioClip c = custom.currentClip;
            // The clip is named after its file without the extension, whichever of the two was
            // picked.
            Assert.Contains(c.name, new[] { "a", "b" });
            Assert.Equal(0.5f, c.length, 3);
            Assert.Equal(c.length, custom.cMaxTime);
            float[] data = new float[c.samples * c.channels];
            c.GetData(data, 0);
            // 0.25 is stored as IEEE float, so every sample reads back at 0.25 within four
            // decimals.
            Assert.All(data, v => Assert.Equal(0.25f, v, 4));

            foreach (string f in Directory.GetFiles(dir, "*.wav")) File.Delete(f);
            // An uppercase AIFF extension with 16-bit mono PCM: 4000 samples at 8000 Hz again last
            // 0.5 s.
            using (var w = new AiffFileWriter(Path.Combine(dir, "c.AIFF"), new WaveFormat(8000, 16, 1)))
                w.WriteSamples(Enumerable.Repeat(0.25f, 4000).ToArray(), 0, 4000);
            Frames(30);
        }
        finally
        {
            // The folder is removed even if an assertion above fails.
            Directory.Delete(dir, true);
        }
        // Checked after the folder is gone, so the loaded clip outlives its file.
        Assert.Equal("c", custom.currentClip.name);
        Assert.Equal(0.5f, custom.cMaxTime, 3);
        Assert.Empty(Engine.Errors);
    }

    // The item table's music box held still in front of the player in a new game, with its own program or the one given.
    static musicboxscript MusicBox(List<string> program = null)
    {
        VehicleTests.Game();
        Transform cam = mainscript.M.player.Cam.transform;
        // The prefab is the first item in the item table that carries a musicboxscript.
        GameObject prefab = itemdatabase.d.items.First(i => i.GetComponent<musicboxscript>() != null);
        // Placed 1.6 units ahead of the camera, facing along the view so its handle can be looked
        // at.
        GameObject g = UnityEngine.Object.Instantiate(prefab, cam.position + cam.forward * 1.6f, Quaternion.LookRotation(cam.forward));
        // A kinematic body keeps the box from falling out of view while it is cranked.
        g.GetComponent<Rigidbody>().isKinematic = true;
        musicboxscript box = g.GetComponent<musicboxscript>();
        if (program != null)
        {
            // The given program is set before any frame runs, with file reading turned off.
            box.readFromFile = false;
            box.defprogram = program;
        }
        Frames(2);
        return box;
    }

    // Cranks the box as a player does: looking at its handle with the use key held, circling the mouse 30 degrees a frame.
    static void Crank(musicboxscript box, int frames)
    {
        VehicleTests.LookAt(box.use.transform.position);
        Key(IN.use, true);
        // The look bindings' first-slot axes carry the mouse motion that turns the handle.
        string x = settingsscript.s.S.inputs[(int)IN.lookX].keys[0].inputAxis, y = settingsscript.s.S.inputs[(int)IN.lookY].keys[0].inputAxis;
        for (int f = 0; f < frames; f++)
        {
            // The mouse direction turns 30 degrees a frame, so 12 frames make a full circle. At f
            // = 3 the axes read (0, 1).
            Input.SetAxis(x, Mathf.Cos(f * 30f * Mathf.Deg2Rad));
            Input.SetAxis(y, Mathf.Sin(f * 30f * Mathf.Deg2Rad));
            Engine.Frame();
        }
        Key(IN.use, false);
    }

    [Fact]
    public void CrankingTheMusicBoxPlaysItsProgramsNotes()
    {
        musicboxscript box = MusicBox();
        Assert.Equal(new[] { "c4", "d4", "e4", "f4" }, box.notes.Take(4).Select(n => n.note));
        Crank(box, 24);
        float[] pitches = box.GetComponents<AudioSource>().Select(s => s.pitch).ToArray();
        // Pitches go up by 2^(1/12) per semitone from c4 at 1: d4 is two semitones up and e4 is
        // four.
        Assert.Equal(new[] { 1f, Mathf.Pow(2f, 2f / 12f), Mathf.Pow(2f, 4f / 12f) }, pitches.Take(3));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheMusicBoxPlaysTheLongestVoiceThroughAndLowNotesToTheirEnd()
    {
        musicboxscript box = MusicBox(new List<string> { "c31 d31 e31 f31", "g41" }); // the second voice is shorter
        Crank(box, 12);
        Assert.Contains(Mathf.Pow(2f, -10f / 12f), box.GetComponents<AudioSource>().Select(s => s.pitch)); // d3
        Frames(30); // 0.6 s: a 0.5 s clip at half pitch (c3) sounds for 1 s
        // c3 is twelve semitones below c4, so its source plays at pitch 0.5, and it is still
        // present after the extra frames.
        Assert.Contains(0.5f, box.GetComponents<AudioSource>().Select(s => s.pitch));
        Assert.Empty(Engine.Errors);
    }
}
