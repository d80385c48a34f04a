/*
 * Drives the Animator's look-at IK toward a point that follows the mouse while hovered, then eases
 * back to a default transform. OnHoverStart and OnHoverEnd only flip lookAtTarget, and
 * OnAnimatorIK reads it on each IK pass to move the smoothed look point v.
 */
using UnityEngine;

public class playerSettingIKScript : MonoBehaviour
{

    public Animator anim;

    public Transform defaultTarget;

    public Transform target;

    public float lerpSpeed;

    public float lerpTimeStart;

    public float targertMouseMultiplier;

    public RectTransform center;

    public Vector3 v;

    public float lastTime;

    public bool lookAtTarget;

    private void Start()
    {
        // Starting v at the default target keeps the first IK pass from swinging the head in from
        // the world origin.
        v = defaultTarget.position;
    }

    private void OnAnimatorIK(int layerIndex)
    {
        // After hover ends, the mouse is still followed for lerpTimeStart unscaled seconds,
        // because lastTime stays at the last hovered frame.
        if (lookAtTarget || Time.unscaledTime - lastTime < lerpTimeStart)
        {
            if (lookAtTarget)
            {
                lastTime = Time.unscaledTime;
            }
            target.position = defaultTarget.position + (Input.mousePosition - new Vector3(center.position.x, center.position.y, 0f)) * targertMouseMultiplier;
            // Unscaled time keeps the easing running while Time.timeScale is 0. With lerpSpeed 5
            // and a 0.02 s frame, v closes 10% of the gap each pass.
            v = Vector3.Lerp(v, target.position, Time.unscaledDeltaTime * lerpSpeed);
        }
        else
        {
            target.position = defaultTarget.position;
            v = Vector3.Lerp(v, defaultTarget.position, Time.unscaledDeltaTime * lerpSpeed);
        }
        anim.SetLookAtWeight(1f);
        anim.SetLookAtPosition(v);
    }

    public void OnHoverStart()
    {
        lookAtTarget = true;
    }

    public void OnHoverEnd()
    {
        lookAtTarget = false;
    }
}
