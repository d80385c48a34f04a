/*
 * Once FStart seeds the look point at defaultTarget, each IK pass eases it toward a target offset
 * by how far the mouse is from the screen centre.
 */
using UnityEngine;

/// <summary>
/// The main menu's character: its head follows the mouse around defaultTarget.
/// </summary>
public class menuIkScript : MonoBehaviour
{
    public Animator anim;
    public Transform defaultTarget;
    public float lerpSpeed = 2f;
    public float targetMouseMultiplier = 0.001f;
    public Vector3 v;
    public bool started;

    public void FStart()
    {
        v = defaultTarget.position;
        started = true;
    }

    private void OnAnimatorIK(int layerIndex)
    {
        if (!started || anim == null)
            return;
        // With a 1920-wide screen and the mouse at x 1000, the offset is 40 px, so the target
        // moves 0.04 on x.
        Vector3 t = defaultTarget.position + (Input.mousePosition - new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f)) * targetMouseMultiplier;
        // Unscaled time keeps the head moving even when timeScale is zero.
        v = Vector3.Lerp(v, t, Time.unscaledDeltaTime * lerpSpeed);
        anim.SetLookAtWeight(1f);
        anim.SetLookAtPosition(v);
    }
}
