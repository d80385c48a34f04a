/*
 * Keeps a static reference in s, set in Awake, and a list of registered displaycameratestscript
 * instances. UpdDisplays passes new settings to each of them.
 */
using System.Collections.Generic;
using UnityEngine;
public class displaySelectMain : MonoBehaviour
{
    public static displaySelectMain s;
    public List<displaycameratestscript> camDisplays = new List<displaycameratestscript>();
    private void Awake()
    {
        s = this;
    }
    public void UpdDisplays(settingsscript.setting _settings)
    {
        for (int i=0; i < camDisplays.Count; i++)
        {
            camDisplays[i].Upd(_settings);
        }
    }
}
