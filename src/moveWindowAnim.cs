/*
 * Drives keyframed poses from one value between 0 and 1: Upd stores it and hands it to every anim
 * entry, which moves objects between waypoint transforms, and to every onlyRot entry, which turns
 * objects away from a default pose about chosen axes. Both entry kinds pick the pair of keyframe
 * times around the value and interpolate only within that segment. OnValidate lets the inspector
 * preview a value.
 */
using UnityEngine;

public class moveWindowAnim : MonoBehaviour
{
    public anim[] Anim;
    public onlyRot[] Rots;
    public float value;
    public bool moveEditor;

    public void Upd(float _f)
    {
        value = _f;
        for (int a = 0; a < Anim.Length; a++)
        {
            Anim[a].Upd(value);
        }
        for (int a = 0; a < Rots.Length; a++)
        {
            Rots[a].Upd(value);
        }
    }
    /// <summary>
    /// Ticking moveEditor in the inspector applies value once and clears the tick.
    /// </summary>
    private void OnValidate()
    {
        if (moveEditor)
        {
            moveEditor = false;
            Upd(value);
        }
    }

    [System.Serializable]
    public class anim
    {
        public Transform[] objs;
        public Transform[] points;                  
        /// <summary>
        /// Keyframe times in ascending order, one per entry in points.
        /// </summary>
        public float[] time;
        int i1;
        int i2;
        /// <summary>
        /// i1 is the last key with time at or below the value, i2 the lowest key above index 0 with
        /// time at or above it. Example: times 0, 0.5, 1 and value 0.75 give i1 1, i2 2 and a local
        /// fraction of 0.5, halfway between points[1] and points[2].
        /// </summary>
        public void Upd(float _f)
        {
            _f = Mathf.Clamp(_f, 0f, 1f);
                for (int a = 0; a < time.Length; a++)
                {
                    if (_f >= time[a])
                    {
                        i1 = a;
                    }
                }
                for (int a = time.Length - 1; a > 0; a--)
                {
                    if (_f <= time[a])
                    {
                        i2 = a;
                    }
                }
            _f = Mathf.InverseLerp(time[i1], time[i2], _f);
            for (int a = 0; a <objs.Length;a++)
            {
                objs[a].position = Vector3.Lerp(points[i1].position, points[i2].position, _f);
                objs[a].rotation = Quaternion.Lerp(points[i1].rotation, points[i2].rotation, _f);
            }
        }

    }
    [System.Serializable]
    public class onlyRot
    {
        public Transform[] objs;
        public Transform[] def;
        public bool[] x;
        public bool[] y;
        public bool[] z;
        /// <summary>
        /// Per-object angle in degrees reached at the end of a segment; def, x, y, z and angle are
        /// indexed in parallel with objs.
        /// </summary>
        public float[] angle;
        public float[] time;
        int i1;
        int i2;

        public void Upd(float _f)
        {
            // Uses a strict comparison for i1, so exactly on a key the earlier segment is chosen:
            // times 0, 0.5, 1 and value 0.5 give i1 0, i2 1 and fraction 1.
            _f = Mathf.Clamp(_f, 0f, 1f);
            for (int a = 0; a < time.Length; a++)
            {
                if (_f > time[a])
                {
                    i1 = a;
                }
            }
            for (int a = time.Length - 1; a > 0; a--)
            {
                if (_f <= time[a])
                {
                    i2 = a;
                }
            }
            _f = Mathf.InverseLerp(time[i1], time[i2], _f);
            for (int a = 0; a < objs.Length; a++)
            {
                // Starting from def each call keeps rotations from accumulating; each ticked axis
                // then turns by the same angle, in x, y, z order about the object's current axes.
                objs[a].rotation = def[a].rotation;
                if (x[a]) { objs[a].Rotate(objs[a].right, _f * angle[a],Space.World); }
                if (y[a]) { objs[a].Rotate(objs[a].up, _f * angle[a], Space.World); }
                if (z[a]) { objs[a].Rotate(objs[a].forward, _f * angle[a], Space.World); }
            }
        }
    }
}
