/*
 * Scales eye transforms between startScale and endScale while the owning player zooms. Start looks
 * in the parents for a local fpscontroller, then for a mpplayerscript. Update reads that owner's
 * zooming flag and eases current toward 1 at speedF or back to 0 at speedB. Refresh maps current
 * through one curve per axis. Without either owner, the object switches itself off on its first
 * Update.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using NAudio.Wave;

public class bulgingeyesScript : MonoBehaviour
{
    enum eyeType
    {
        none, player, mpplayer
    }
    public Transform[] T;
    public Vector3 startScale;
    public Vector3 endScale;
    public AnimationCurve animx;
    public AnimationCurve animy;
    public AnimationCurve animz;
    public float speedF;
    public float speedB;
    public float current;
    public Vector3 currentScale;
    public bool active;
    eyeType eyetype;
    fpscontroller fps;
    mpplayerscript mps;

    public bool disabled;
    /// <summary>
    /// Once set, nothing here clears disabled.
    /// </summary>
    public void DisableControl()
    {
        disabled = true;
    }
    void Start()
    {
        eyetype = eyeType.none;
        // fpscontroller is checked first, so an object under both kinds of owner counts as the
        // local player.
        if (fps == null)
            fps = GetComponentInParent<fpscontroller>();

        if (fps != null)
        {
            eyetype = eyeType.player;
            return;
        }
        if (mps == null)
            mps = GetComponentInParent<mpplayerscript>();

        if (mps != null)
        {
            eyetype = eyeType.mpplayer;
            return;
        }

    }

    // Update is called once per frame
    void Update()
    {
        switch (eyetype)
        {
            case eyeType.none:
                gameObject.SetActive(false);
                break;
            case eyeType.player:
                if (fps != null)
                    active = fps.zooming;
                break;
            case eyeType.mpplayer:
                if (mps != null)
                    active = mps.zooming;
                break;
        }
        if (active)
        {
            // The easing depends on frame rate: speedF 5 at 60 fps closes about 8% of the
            // remaining gap each frame.
            current = Mathf.Lerp(current, 1, Time.deltaTime * speedF);
        }
        else
        {
            current = Mathf.Lerp(current, 0, Time.deltaTime * speedB);
        }
        Refresh();
    }

    public void Refresh()
    {
        // While disabled, current still changes in Update but the scale is no longer written.
        if (disabled)
        {
            return;
        }
        // LerpUnclamped lets curve values beyond 0..1 overshoot. Example: a curve value of 1.2
        // between 1 and 2 gives 2.2.
        currentScale.x = Mathf.LerpUnclamped(startScale.x, endScale.x, animx.Evaluate(current));
        currentScale.y = Mathf.LerpUnclamped(startScale.y, endScale.y, animy.Evaluate(current));
        currentScale.z = Mathf.LerpUnclamped(startScale.z, endScale.z, animz.Evaluate(current));

        for (int a = 0; a < T.Length; a++)
        {
            T[a].localScale = currentScale;
        }
    }
}
