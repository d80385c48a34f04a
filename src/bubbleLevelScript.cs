/*
 * Drives spirit-level bubbles. Every frame, each bubble eases its value toward a curve of how
 * steeply its t1-to-t2 axis points up. The bubble is then placed along that axis, offset sideways
 * and scaled by curves of the same value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using NAudio.Wave;
public class bubbleLevelScript : MonoBehaviour
{
    public List<bubbleClass> bubbles;

    public void GetValue()
    {
        foreach(bubbleClass b in bubbles)
        {
            b.GetValue();
        }
    }

    public void Upd()
    {
        foreach (bubbleClass b in bubbles)
        {
            b.Upd();
        }
    }


    /// <summary>
    /// GetValue runs before Upd so the placement uses this frame's value.
    /// </summary>
    void Update()
    {
        GetValue();
        Upd();
    }


    [System.Serializable]
    public class bubbleClass
    {
        public float lerp;
        public AnimationCurve bubbleCurve;
        public Transform bubble;
        public Transform t1;
        public Transform t2;

        public AnimationCurve scaleZCurve;
        public AnimationCurve scaleXYCurve;
        public float minScaleXY;
        public float maxScaleXY;
        public float minScaleZ;
        public float maxScaleZ;

        public float moveXY;
        public AnimationCurve moveXYCurve;

        public float value;
        float xyscale;
        Vector3 up;

        public void GetValue()
        {
            // The dot product with world up maps from -1..1 to 0..1, so straight down gives 0,
            // level gives 0.5 and straight up gives 1. The value eases toward the curved result at
            // rate lerp per second.
            value = Mathf.Lerp(value, bubbleCurve.Evaluate(Mathf.InverseLerp(-1, 1, Vector3.Dot((t2.position - t1.position).normalized, Vector3.up))), lerp * Time.deltaTime);
        }

        public void Upd()
        {
            bubble.position = Vector3.Lerp(t1.position, t2.position, value);
            // Removes the axis component from world up, so the sideways offset stays perpendicular
            // to the tube.
            up = Vector3.ProjectOnPlane(Vector3.up, (t2.position - t1.position).normalized);
            bubble.position += up * moveXY * moveXYCurve.Evaluate(value);
            xyscale = Mathf.Lerp(minScaleXY, maxScaleXY, scaleXYCurve.Evaluate(value));
            bubble.localScale = new Vector3(xyscale, xyscale, Mathf.Lerp(minScaleZ, maxScaleZ, scaleZCurve.Evaluate(value)));
        }
    }
}
