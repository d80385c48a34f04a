using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public enum EWearable
{
    Glasses,
    Hat,
    Mouth
}

/// <summary>
/// An item worn in the player's slot tipus (an index of fpscontroller.TWearablePos). player is
/// the wearer's index + 1, 0 when not worn. Glasses put their profile on the sunglasses volume.
/// </summary>
public class wearable : MonoBehaviour
{
    public EWearable tipus;
    public bool useCenterObj;
    public Transform CenterObj;
    public Renderer[] Renderers;
    public int player;
    public PostProcessProfile profile;

    public void Wear(bool _on, int _player)
    {
        player = _on ? _player + 1 : 0;
        if (_on && tipus == EWearable.Glasses && profile != null)
            mainscript.M.PPVSunGlasses.profile = profile;
    }
}
