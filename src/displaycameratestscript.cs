/*
 * Routes this object's cameras or canvases to the displays chosen in the settings. On Start it
 * registers with displaySelectMain.s, which must already be set, and applies settingsscript.s.S at
 * once; later setting changes arrive through Upd. Canvases take the main display. Cameras take the
 * main display when mainCam is set and the hidden-camera display otherwise.
 */
using System.Collections.Generic;
using UnityEngine;
public class displaycameratestscript : MonoBehaviour
{
    public Camera[] cam;
    public Canvas[] canv;
    public bool mainCam;
    public bool isCanvas;
    public bool useRect;
    public Rect MainRect;
    public Rect SecondaryRect;
    private void Start()
    {
        if (!displaySelectMain.s.camDisplays.Contains(this))
        {
            displaySelectMain.s.camDisplays.Add(this);
        }
        Upd(settingsscript.s.S);
    }
    void OnDestroy()
    {
        if (displaySelectMain.s.camDisplays.Contains(this))
        {
            displaySelectMain.s.camDisplays.Remove(this);
        }
    }
    public void Upd(settingsscript.setting _settings)
    {
        if (isCanvas)
        {
            for (int i = 0; i < canv.Length; i++)
            {
                // Clamping to 0..7 keeps the index within the eight displays that targetDisplay
                // can address.
                canv[i].targetDisplay = Mathf.Clamp(_settings.IMainDisplay, 0, 7);
            }
        }
        else
        {
            for (int i = 0; i < cam.Length; i++)
            {
                Upd(i,_settings);
            }
        }
    }
    public void Upd(int _i, settingsscript.setting _settings)
    {
        if (mainCam)
        {
            // Index 0 is skipped because the primary display is already active. An index past the
            // connected displays is not activated, but it is still clamped and used for
            // targetDisplay.
            if (_settings.IMainDisplay > 0 && _settings.IMainDisplay < Display.displays.Length)
            {
                Display.displays[_settings.IMainDisplay].Activate();
            }
            if (_i >= 0 && _i < cam.Length)
            {
                cam[_i].targetDisplay = Mathf.Clamp(_settings.IMainDisplay, 0, 7);
            }
        }
        else
        {
            if (_settings.IHiddenCamDisplay > 0 && _settings.IHiddenCamDisplay < Display.displays.Length)
            {
                Display.displays[_settings.IHiddenCamDisplay].Activate();
            }
            if (_i >= 0 && _i < cam.Length)
            {
                cam[_i].targetDisplay = Mathf.Clamp(_settings.IHiddenCamDisplay, 0, 7);
            }
            // When both settings name the same display (for example both are 1), the hidden camera
            // shares that screen and gets MainRect; otherwise it gets SecondaryRect.
            if (_settings.IHiddenCamDisplay == _settings.IMainDisplay)
            {
                if (useRect && _i >= 0 && _i < cam.Length)
                {
                    cam[_i].rect = MainRect;
                }
            }
            else
            {
                if (useRect && _i >= 0 && _i < cam.Length)
                {
                    cam[_i].rect = SecondaryRect;
                }
            }
        }
    }
}
