using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

/// <summary>
/// The player camera's post-processing layer: temporal antialiasing on with the given settings, or
/// no antialiasing.
/// </summary>
public class pplayermelle : MonoBehaviour
{
    public PostProcessLayer layer;

    public void TurnOn(float jitterSpread, float stationaryBlending, float motionBlending, float sharpness)
    {
        layer.antialiasingMode = PostProcessLayer.Antialiasing.TemporalAntialiasing;
        layer.temporalAntialiasing.jitterSpread = jitterSpread;
        layer.temporalAntialiasing.stationaryBlending = stationaryBlending;
        layer.temporalAntialiasing.motionBlending = motionBlending;
        layer.temporalAntialiasing.sharpness = sharpness;
    }

    public void TurnOff()
    {
        layer.antialiasingMode = PostProcessLayer.Antialiasing.None;
    }
}
