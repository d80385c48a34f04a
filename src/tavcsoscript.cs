using UnityEngine;

/// <summary>
/// Binoculars. The player sets V each frame it looks through them; V runs down, and while it is
/// above 0 the binoculars' own renderers (makeInvisible) are hidden from the player's view.
/// Focusing zooms currentFov between minFov and maxFov; CamR is the eyepiece the view sits at.
/// </summary>
public class tavcsoscript : MonoBehaviour
{
    public float V;
    public Transform CamR;
    public makeinvisible makeInvisible;
    public float eyeDist = 0.2f;
    public float currentFov = 20f;
    public float minFov = 5f;
    public float maxFov = 30f;
    public float focusSpeed = 20f;

    public void Focusing(float _scroll)
    {
        currentFov = Mathf.Clamp(currentFov - _scroll * focusSpeed, minFov, maxFov);
    }

    void Update()
    {
        V = Mathf.Max(0f, V - Time.deltaTime * 10f);
        if (makeInvisible != null)
            makeInvisible.make = V > 0f;
    }
}
