using UnityEngine;

/// <summary>
/// A creature's senses: the sensorScripts it scans with, whether it is alive, and its ears and
/// eyes, which a hit can take away for good.
/// </summary>
public class sensoryscript : MonoBehaviour
{
    public bool alive = true;
    public bool hasEars = true;
    public bool hasEyes = true;
    public sensorScript[] sensors = new sensorScript[0];

    public void LooseEars()
    {
        hasEars = false;
        foreach (sensorScript s in sensors)
            s.ear = false;
    }

    public void LooseEyes()
    {
        hasEyes = false;
        foreach (sensorScript s in sensors)
            s.eye = false;
    }
}
