using System;
using UnityEngine;

/// <summary>
/// One character variant of a player model: its renderers and the colourable segments.
/// </summary>
public class characterscript : MonoBehaviour
{
    public character ch = new character();

    [Serializable]
    public class character
    {
        public segment[] segments = new segment[0];
        public Renderer[] renderers = new Renderer[0];
    }

    [Serializable]
    public class segment
    {
        public bool BEnabled = true;
        public bool disableAble;
        public Color Ccolor = Color.white;
        public Renderer[] Renderer = new Renderer[0];
        public int[] materialSlotNums = new int[0];
        public Material defMat;
        public Material currentMat;
    }
}
