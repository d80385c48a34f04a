using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A source the senses find through mainscript.allStimuls: seen (visible), heard (sound) or
/// smelt (smell). SetAudioValue keeps one sound stimulus of that loudness; 0 is silent.
/// </summary>
public class stimulscript : MonoBehaviour
{
    public bool visible;
    public bool sound;
    public bool smell;
    public List<stimul> stimuls = new List<stimul>();
    stimul audio;

    void Start()
    {
        if (!mainscript.M.allStimuls.Contains(this))
            mainscript.M.allStimuls.Add(this);
    }

    void Update()
    {
        foreach (stimul s in stimuls)
            s.pos = transform.position;
    }

    public void SetAudioValue(float _value)
    {
        if (audio == null)
        {
            audio = new stimul(transform.position, stimulType.sound, _value);
            stimuls.Add(audio);
        }
        audio.pos = transform.position;
        audio.strength = _value;
        sound = _value > 0f;
    }
}
