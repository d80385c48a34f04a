/*
 * A vision sensor with two scans. ScanMap runs every frame and casts a square grid of rays across
 * the field of view, drawing each as a debug line. A ray is drawn red to its nearest hit not on
 * layer 23, or green at full range when there is none. Scan rebuilds the stimuls list from the
 * main script's stimulus objects that match an enabled sense and lie within range and angle.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class sensorScript : MonoBehaviour
{
    public bool isOn;
    public float fov;
    public float range;
    public List<stimul> stimuls = new List<stimul>();
    public bool eye;
    public LayerMask eyeLayer;
    public int rayCount;
    public bool ear;
    public bool nose;
    public bool touch;
    RaycastHit[] h;

    void Update()
    {
        ScanMap();
    }

    public void ScanMap() {
        Vector3 pos = transform.position;
        Vector3 forwardVector = transform.forward;
        float halfFOV = fov * 0.5f;

        // Example: with rayCount 2 and fov 60, i and j run from -2 to 2. That gives 25 rays, with
        // pitch and yaw steps of -30, -15, 0, 15 and 30 degrees.
        for (int i = -rayCount; i <= rayCount; i++)
        {
            for (int j = -rayCount; j <= rayCount; j++)
            {
                bool found = false;
                int rayfoundindex = 0;
                Vector3 ray = Quaternion.Euler((float)j / (float)rayCount * halfFOV, (float)i / (float)rayCount * halfFOV, 0) * forwardVector;
                RaycastHit[] hits= Physics.RaycastAll(pos, ray, range, eyeLayer);
                // RaycastAll returns hits in no set order, so they are sorted by distance before
                // the first hit not on layer 23 is chosen.
                hits = hits.OrderBy(xx => xx.distance).ToArray();
                for (int l = 0; l < hits.Length; l++)
                {
                    if(hits[l].collider.gameObject.layer != 23)
                    {
                        rayfoundindex = l;
                        found = true;
                        break;
                    }
                }
                if (found)
                    Debug.DrawRay(pos, ray * hits[rayfoundindex].distance, Color.red);
                else
                    Debug.DrawRay(pos, ray * range, Color.green);

            }
        }
    }
    public void Scan()
    {
        // Cleared first, so a sensor that is switched off reports no stimuli.
        stimuls.Clear();
        if (!isOn)
            return;

        mainscript.M.CheckStimulNull();
        foreach (stimulscript _stimul in mainscript.M.allStimuls)
        {
            //Hearing or see
            if((eye && _stimul.visible) || (ear && _stimul.sound) || (nose && _stimul.smell))
            {
                // Accepts a stimulus closer than range whose direction lies within fov degrees of
                // forward, on any side.
                if ((_stimul.transform.position - transform.position).magnitude < range && Vector3.Angle(transform.forward, _stimul.transform.position - transform.position) < fov)
                {
                    // Adds one entry per stimulus in the object's own list, so an object carrying
                    // several stimuli adds each of them.
                    for (int i = 0; i < _stimul.stimuls.Count; i++)
                    {
                        //ray
                        if (_stimul.visible)
                        {
                            h = Physics.RaycastAll(transform.position, _stimul.transform.position - transform.position, Mathf.Infinity, eyeLayer);
                            h = h.OrderBy(x => x.distance).ToArray();
                            for (int j = 0; j < h.Length; j++)
                            {
                            }
                        }
                        stimuls.Add(_stimul.stimuls[i]);
                    }
                }
            }
        }
    }

}
