/*
 * Randomizes the scale of object groups and applies it. FStart skips both steps when loaded is
 * set, so a scale already held in scales can be reapplied with Refresh instead of being drawn
 * again.
 */
using UnityEngine;

public class randomScaleScript : MonoBehaviour
{

    public tosaveitemscript tosave;

    public bool loaded;

    public void NewRandom()
    {
        for (int b = 0; b < scales.Length; b++)
        {

            scales[b].scale.x = Random.Range(scales[b].minScale.x, scales[b].maxScale.x);
            // With one set, only the x range is drawn, and that value is copied to every axis for
            // a uniform scale.
            if (scales[b].one)
            {

                scales[b].scale.y = scales[b].scale.x;
                scales[b].scale.z = scales[b].scale.x;
            }
            else
            {
                scales[b].scale.y = Random.Range(scales[b].minScale.y, scales[b].maxScale.y);
                scales[b].scale.z = Random.Range(scales[b].minScale.z, scales[b].maxScale.z);
            }
        }
    }

    public void FStart()
    {
        if (loaded) return;
        NewRandom();
        Refresh();
    }

    public void Refresh()
    {
        for (int b = 0; b < scales.Length; b++)
        {
            for (int n = 0; n < scales[b].objs.Length; n++)
            {
                // Every object in a group gets the same scale vector.
                scales[b].objs[n].transform.localScale = scales[b].scale;
            }
        }
    }

    [System.Serializable]
    public class cscale {
        public Vector3 scale;

        public bool one;

        public Vector3 minScale;

        public Vector3 maxScale;

        public GameObject[] objs;
    }
    public cscale[] scales;

}
