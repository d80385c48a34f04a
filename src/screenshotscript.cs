/*
 * Takes a pair of screenshots with a shared timestamp: one with the postprocessing script enabled
 * and one without. Start picks a Screenshots folder under pathscript.path(), falling back to that
 * base folder if the folder cannot be created. Update steps grab down from 4 to 0 over four
 * frames. A new ps is taken from psnext only while no capture is in progress.
 */
using UnityEngine;

using System;
using System.Security.Cryptography;
using System.IO;

public class screenshotscript : MonoBehaviour
{
    public string sname, sdate;
    public postprocessingscript psnext;
    public postprocessingscript ps;
    public int grab = 0;
    string screenshotfoldername = "Screenshots";
    string path;
    // Start is called before the first frame update
    void Start()
    {
        path = pathscript.path() + "/" + screenshotfoldername + "/";
        if (!System.IO.Directory.Exists(path))
        {
            Debug.Log("CLOG Screenshot Folder Doesn't Exists, Trying To Create");
            try
            {
                System.IO.Directory.CreateDirectory(path);
                Debug.Log("CLOG Screenshot Folder Created");
            }
            catch
            {
                path = pathscript.path() + "/";
                Debug.Log("CLOG Failed to Create Screenshot Folder");
            }
        }
        else
        {
            Debug.Log("CLOG Screenshot Folder Exists");
        }

        Debug.Log("CLOG Screenshot Path: " + path);

        sname = path + "/TLDscrnsht_";
    }
    private void Update()
    {
        if (grab == 0)
        {
            if (psnext != null)
            {
                ps = psnext;
                psnext = null;
            }
            if (ps != null && inputscript.i.GetKeyDown(inputscript.IN.screenshot3D))
            {
                // Example: grab 4 enables ps this frame; 3 captures the _depth image; 2 disables
                // ps; 1 captures the plain image. Each capture gets a frame in which the effect is
                // already in the right state.
                grab = 4;
                sdate = System.DateTime.Now.ToString("yyyy-MM-dd_HHmm_ss");
            }
        }
        if (ps != null)
        {
            if (grab == 4)
            {
                ps.enabled = true;
                grab--;
            }
            else if (grab == 3)
            {
                ScreenCapture.CaptureScreenshot(sname + sdate + "_depth" + ".png");
                grab--;
            }
            else if (grab == 2)
            {
                ps.enabled = false;
                grab--;
            }
            else if (grab == 1)
            {
                ScreenCapture.CaptureScreenshot(sname + sdate + ".png");

                grab--;
            }
            // While forcing is on, ps is enabled again at the end of every Update, which overrides
            // the disable done at step 2.
            if (forcedepth)
                ps.enabled = true;
        }
    }
    bool forcedepth = false;
    public void TurnForce()
    {
        TurnForce(!forcedepth);
    }
    public void TurnForce(bool _on)
    {
        // ps is switched off only on an on-to-off change. Switching on leaves the enabling to the
        // next Update.
        if (_on == false && forcedepth == true)
            ps.enabled = false;
        forcedepth = _on;
    }
}
