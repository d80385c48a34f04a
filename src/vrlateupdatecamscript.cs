/*
 * Before each render, resets every listed transform to zero local position and rotation.
 */
using UnityEngine;

public class vrlateupdatecamscript : MonoBehaviour
{
    public Transform[] cams;
    private void OnPreRender()
    {
        foreach (var i in cams)
        {
            i.localPosition = Vector3.zero;
            i.localRotation = Quaternion.Euler(0, 0, 0);
        }
    }
}
