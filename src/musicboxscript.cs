/*
 * Turns a music box: Start parses note programs into timed notes, and Update moves a playback
 * position by how far the crank input turned and plays each note whose time is crossed, forwards
 * or backwards. Every program line is an independent voice starting at time 0, and the position
 * wraps between 0 and the latest note time. With key set, keyboard keys also play single notes.
 * Each note gets its own temporary AudioSource that shifts one clip by equal-tempered semitones.
 */
using UnityEngine;
using System.Collections.Generic;
public class musicboxscript : MonoBehaviour
{

    public List<noteinprogram> notes;
    public rot[] rots;
    /// <summary>
    /// Scales the degrees the crank input turned per frame into playSpeed.
    /// </summary>
    public float sensModifier;

    public float playSpeed;
    /// <summary>
    /// Base length of one token; a digit suffix multiplies it.
    /// </summary>
    public float pauseTime;
    public bool readFromFile;
    public usablescript use;
    public bool key;
    public float volume;
    public float pitchDifference;
    /// <summary>
    /// Probability from 0 to 1 that a note gets a random pitch offset within plus or minus half of
    /// pitchDifference.
    /// </summary>
    public float pitchDifferenceChance;
    public AudioClip clip;
    public UnityEngine.Audio.AudioMixerGroup group;
    public List<string> defprogram;
    public List<string> program;

    void Start()
    {
        // Reads musicbox.txt from the data folder, skipping empty lines and lines starting with
        // '/'; any exception discards what was read and uses defprogram.
        if (readFromFile)
        {
            try
            {
                program = new List<string>();
                string[] p = System.IO.File.ReadAllLines(Application.dataPath + "/musicbox.txt");
                for (int a = 0; a < p.Length; a++)
                {
                    if (p[a].Length > 0)
                    {
                        if (p[a][0] != '/')
                        {
                            program.Add(p[a]);
                        }
                    }
                }
            }
            catch { program = defprogram; }
        }
        else
        {
            program = defprogram;
        }

        // Each line is a voice: its tokens are separated by spaces or '|', and time restarts at 0
        // for every line.
        for (int a = 0; a < program.Count; a++)
        {
            currentTimeSoFar = 0;
            read = 0;
            while (read < program[a].Length)
            {
                asd = "";
                while (read < program[a].Length && program[a][read] == ' ')
                {
                    if (program[a][read] != '|') { read++; } else { break; }
                }
                while (read < program[a].Length && program[a][read] != ' ' && program[a][read] != '|')
                {

                    asd += program[a][read];
                    read++;
                }
                // Steps past the separator that ended the token.
                read++;
                currentNextTime = pauseTime;
                // Tokens of two or more characters lose their last character; a digit 2 to 9
                // multiplies pauseTime, anything else keeps one pause. With pauseTime 0.25, "e52"
                // becomes note "e5" lasting 0.5, and "c4" becomes note "c" lasting 1.0.
                if (asd.Length - 1 > 0)
                {
                    switch (asd[asd.Length - 1])
                    {
                        case '2':
                            currentNextTime *= 2;
                            break;
                        case '3':
                            currentNextTime *= 3;
                            break;
                        case '4':
                            currentNextTime *= 4;
                            break;
                        case '5':
                            currentNextTime *= 5;
                            break;
                        case '6':
                            currentNextTime *= 6;
                            break;
                        case '7':
                            currentNextTime *= 7;
                            break;
                        case '8':
                            currentNextTime *= 8;
                            break;
                        case '9':
                            currentNextTime *= 9;
                            break;
                        default:
                            break;
                    }
                    asd = asd.Substring(0, asd.Length - 1);
                }
                // The note is stored at its start time; the next token starts where this one ends.
                currentNextTime += currentTimeSoFar;
                notes.Add(new noteinprogram(currentTimeSoFar, asd));
                currentTimeSoFar = currentNextTime;



            }
        }
    }
    /// <summary>
    /// Pitch is 2 to the power (note + (octave - 4) * 12) / 12, so C4 plays the clip at 1, A4 at
    /// about 1.68 and C5 at 2. The source is destroyed after the clip's length divided by the
    /// pitch, which is how long it plays.
    /// </summary>
    void PlayNote(int note, int octave)
    {

        AudioSource source = gameObject.AddComponent<AudioSource>();
        source.volume = volume;
        source.clip = clip;
        source.spatialBlend = 1f;
        source.outputAudioMixerGroup = group;
        source.pitch = Mathf.Pow(2f, (note + (octave - 4) * 12) / 12f) + (Random.Range(0f, 1f) < pitchDifferenceChance ? Random.Range(-pitchDifference * 0.5f, pitchDifference * 0.5f) : 0);
        source.Play();
        Destroy(source, source.clip.length / Mathf.Abs(source.pitch));



    }
    /// <summary>
    /// The first character picks the semitone (H equals B, either case); '0' is a rest that plays
    /// nothing. Up to two more characters follow: '#' raises by one, 'b' lowers by one, a digit
    /// sets the octave. Example: "bb3" gives 11 - 1 = 10 in octave 3, a pitch of about 0.89.
    /// </summary>
    void PlayNote(string input)
    {
        int n = 0;
        int o = 4;
        int s = 0;
        char c = ' ';
        bool go = false;
        if (s < input.Length) { c = input[s]; }
        switch (c)
        {
            case 'C':
                n = 0;
                break;
            case 'D':
                n = 2;
                break;
            case 'E':
                n = 4;
                break;
            case 'F':
                n = 5;
                break;
            case 'G':
                n = 7;
                break;
            case 'A':
                n = 9;
                break;
            case 'B':
                n = 11;
                break;
            case 'H':
                n = 11;
                break;
            case 'c':
                n = 0;
                break;
            case 'd':
                n = 2;
                break;
            case 'e':
                n = 4;
                break;
            case 'f':
                n = 5;
                break;
            case 'g':
                n = 7;
                break;
            case 'a':
                n = 9;
                break;
            case 'b':
                n = 11;
                break;
            case 'h':
                n = 11;
                break;
            case '0':
                n = 0;
                go = true;
                break;
            default:
                break;
        }
        if (!go)
        {
            for (int a = 0; a < 2; a++)
            {
                s++;
                // Missing characters leave the octave at 4.
                if (s >= input.Length) { continue; }
                c = input[s];
                switch (c)
                {
                    case '#':
                        n++;
                        break;
                    case '0':
                        o = 0;
                        break;
                    case '1':
                        o = 1;
                        break;
                    case '2':
                        o = 2;
                        break;
                    case '3':
                        o = 3;
                        break;
                    case '4':
                        o = 4;
                        break;
                    case '5':
                        o = 5;
                        break;
                    case '6':
                        o = 6;
                        break;
                    case '7':
                        o = 7;
                        break;
                    case '8':
                        o = 8;
                        break;
                    case '9':
                        o = 9;
                        break;
                    case 'b':
                        n--;
                        break;
                    default:
                        break;
                }

            }
            PlayNote(n, o);
        }
    }

    void Update()
    {
        if (key)
        {
            // Two keyboard rows play the chromatic scale from C4 to E5.
            if (Input.GetKeyDown("q")) { PlayNote("c4"); }
            if (Input.GetKeyDown("2")) { PlayNote("c#4"); }
            if (Input.GetKeyDown("w")) { PlayNote("d4"); }
            if (Input.GetKeyDown("3")) { PlayNote("d#4"); }
            if (Input.GetKeyDown("e")) { PlayNote("e4"); }
            if (Input.GetKeyDown("r")) { PlayNote("f4"); }
            if (Input.GetKeyDown("5")) { PlayNote("f#4"); }
            if (Input.GetKeyDown("t")) { PlayNote("g4"); }
            if (Input.GetKeyDown("6")) { PlayNote("g#4"); }
            if (Input.GetKeyDown("y") || Input.GetKeyDown("z")) { PlayNote("a4"); }
            if (Input.GetKeyDown("7")) { PlayNote("a#4"); }
            if (Input.GetKeyDown("u")) { PlayNote("b4"); }
            if (Input.GetKeyDown("i")) { PlayNote("c5"); }
            if (Input.GetKeyDown("9")) { PlayNote("c#5"); }
            if (Input.GetKeyDown("o")) { PlayNote("d5"); }
            if (Input.GetKeyDown("0")) { PlayNote("d#5"); }
            if (Input.GetKeyDown("p")) { PlayNote("e5"); }
        }
        // The usable's rotation input is consumed by zeroing it after each read.
        currentM = new Vector2(use.lastRotX, use.lastRotY);
        use.lastRotX = 0;
        use.lastRotY = 0;
        // Signed angle in degrees between last and current input, times sensModifier; turning the
        // other way gives a negative speed and plays the program backwards.
        playSpeed = Vector2.SignedAngle(lastM, currentM)*sensModifier;
        lastM = currentM;
        // At zero speed nothing plays, wraps or rotates.
        if (playSpeed != 0)
        {
            currentTime += Time.deltaTime * playSpeed;
            for (int a = 0; a < notes.Count; a++)
            {
                // timeBigger holds whether the position was past the note last frame; a change in
                // either direction plays it.
                if ((currentTime > notes[a].timeToPlay) != notes[a].timeBigger)
                {
                    PlayNote(notes[a].note);
                }
            }
            // Wraps at the latest note's time across all voices. notes must not be empty here.
            float endTime = notes[0].timeToPlay;
            for (int a = 1; a < notes.Count; a++) { endTime = Mathf.Max(endTime, notes[a].timeToPlay); }
            // Example: with endTime 4, a position of 4.1 jumps to 0 and one of -0.1 jumps to 4.
            if (currentTime > endTime)
            {
                currentTime = 0;
            }
            else if (currentTime < 0)
            {
                currentTime = endTime;
            }
            // Recomputed after wrapping, so the jump itself is not counted as crossing every note.
            for (int a = 0; a < notes.Count; a++)
            {
                notes[a].timeBigger = currentTime > notes[a].timeToPlay;
            }
            for (int a = 0; a < rots.Length; a++)
            {
                // Visual parts turn in step with playSpeed, scaled per rot.
                rots[a].T.Rotate(rots[a].axis, playSpeed * Time.deltaTime * rots[a].speed, Space.Self);

            }

        }
    }

    [System.Serializable]
    public class rot
    {
        public Transform T;
        public Vector3 axis;
        public float speed;
    }
    [System.Serializable]
    public class noteinprogram
    {
        /// <summary>
        /// timeBigger starts false, so a note sounds the first time the position passes it.
        /// </summary>
        public noteinprogram(float _timeToPlay, string _note)
        {
            timeToPlay = _timeToPlay;
            note = _note;
            timeBigger = false;
        }
        public float timeToPlay;
        public string note;
        public bool timeBigger;
    }

    /// <summary>
    /// read and asd are the parse cursor and current token used only during Start.
    /// </summary>
    public int read;
    public string asd;
    float currentNextTime;
    float currentTimeSoFar;
    /// <summary>
    /// Playback position, in the same units as pauseTime.
    /// </summary>
    public float currentTime;

    public Vector2 currentM;
    public Vector2 lastM;
}
