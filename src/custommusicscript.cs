/*
 * Picks a random WAV or AIFF file from the configured folder, or from the default one when the
 * setting is empty. It decodes the file into one Unity AudioClip and gives that clip to every
 * custom channel of both radio lists, restarting their play time.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NAudio.Wave;
using UnityEngine;

/// <summary>
/// The custom radio station: plays a random file from the player's custom radio folder. Files are
/// decoded with NAudio.Core, which reads WAV (PCM 8/16/24/32-bit, IEEE float) and AIFF.
/// </summary>
public class custommusicscript : MonoBehaviour
{
    static readonly string[] kinds = { ".wav", ".aif", ".aiff" };

    public void LoadRandomSong()
    {
        string dir = settingsscript.s.S.SCustomRadioPath;
        if (string.IsNullOrEmpty(dir))
            dir = pathscript.path() + "/" + pathscript.customRadioFolder;
        string[] files = Directory.GetFiles(dir).Where(f => kinds.Contains(Path.GetExtension(f).ToLowerInvariant())).ToArray();
        string file = files[Random.Range(0, files.Length)];
        AudioClip clip;
        // Only .wav, .aif and .aiff pass the filter, so any file that is not .wav goes to the AIFF
        // reader.
        using (WaveStream reader = Path.GetExtension(file).ToLowerInvariant() == ".wav" ? new WaveFileReader(file) : new AiffFileReader(file))
        {
            ISampleProvider sp = reader.ToSampleProvider();
            int ch = sp.WaveFormat.Channels;
            List<float> data = new List<float>();
            // Each read takes up to one second of interleaved samples, e.g. 88200 floats at 44100
            // Hz stereo; Take(n) keeps a short last read.
            float[] buf = new float[sp.WaveFormat.SampleRate * ch];
            int n;
            while ((n = sp.Read(buf, 0, buf.Length)) > 0)
                data.AddRange(buf.Take(n));
            // The clip length is counted in frames, so 88200 floats in stereo give 44100 frames.
            clip = AudioClip.Create(Path.GetFileNameWithoutExtension(file), data.Count / ch, ch, sp.WaveFormat.SampleRate, false);
            clip.SetData(data.ToArray(), 0);
        }
        foreach (mainscript.radioCH r in mainscript.M.radioChs.Concat(mainscript.M.radioChsAM).Where(r => r.custom))
        {
            r.currentClip = clip;
            r.currentVolume = 1f;
            r.Bmusic = true;
            r.startTime = Time.time;
            r.cTime = 0f;
            r.cMaxTime = clip.length;
        }
    }
}
