using UnityEngine;
using UnityEngine.XR;

/// <summary>
/// Scene helper beside mainscript, present in the menu scene too: the VR cursor, the multiplayer
/// switch and the multiplayer canvas mimic.
/// </summary>
public class mainScript2 : MonoBehaviour
{
    public static mainScript2 s;
    public Transform VRCursor;
    public bool disableMultiplayer;
    public CanvasMimic mpcanvasmimic;

    void Awake()
    {
        s = this;
    }

    /// <summary>The VR cursor is shown only in VR while a menu is open.</summary>
    public void UpdVRCanv(bool _openedMenu)
    {
        VRCursor.gameObject.SetActive(XRSettings.enabled && _openedMenu);
    }
}
