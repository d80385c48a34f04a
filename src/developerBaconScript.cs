/*
 * Adds itself to mainscript.M.devBacons on Start and leaves the list on destroy, so the shared
 * list holds each live instance. Show toggles every object in g together, and Start applies the
 * current showDevBacons flag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class developerBaconScript : MonoBehaviour
{
    public GameObject[] g;
    public Text textCoord;
    public TextMeshPro textName;
    public baconType btype;
    public enum baconType
    {
        building,tower
    }
    private void Start()
    {
        if (!mainscript.M.devBacons.Contains(this))
        {
            mainscript.M.devBacons.Add(this);
            // btype becomes an index into devBaconTextColors: building is 0 and tower is 1.
            textName.color = mainscript.M.devBaconTextColors[(int)btype];
        }
        Show(mainscript.M.showDevBacons);
    }
    public void Show(bool _show)
    {
        if (g != null)
        {
            for (int i = 0; i < g.Length; i++)
            {
                g[i].SetActive(_show);
            }
        }
    }
    private void OnDestroy()
    {
        if (mainscript.M.devBacons.Contains(this))
        {
            mainscript.M.devBacons.Remove(this);
        }
    }
}
