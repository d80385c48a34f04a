/*
 * Runs a full-screen material over the camera image, and asks for a depth texture only when
 * depthText and the heat haze setting are both on.
 */
using UnityEngine;

public class postprocessingscript : MonoBehaviour
{

    public Material M;

    public bool depthText;

    public Camera C;

    private void Start()
    {
        FStart();
    }

    /// <summary>
    /// Public so it can be called again to reapply the depth mode. C falls back to this object's
    /// camera.
    /// </summary>
    public void FStart()
    {
        if (C == null && GetComponent<Camera>() != null)
        {
            C = GetComponent<Camera>();
        }
        if (depthText && C != null && settingsscript.s.S.BHeatHaze)
        {
            C.depthTextureMode = DepthTextureMode.Depth;
        }
        else if (C != null)
        {
            C.depthTextureMode = DepthTextureMode.None;
        }
    }

    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // Blits the whole frame through M on every render.
        Graphics.Blit(source, destination, M);
    }
}
