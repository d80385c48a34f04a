// Stand-in for the outline-effect asset script (Outline, Outline.Mode): keeps its settings and enabled state, draws nothing.
using UnityEngine;

public class Outline : MonoBehaviour
{
    public enum Mode { OutlineAll, OutlineVisible, OutlineHidden, OutlineAndSilhouette, SilhouetteOnly }
    public Mode OutlineMode;
    public Color OutlineColor = Color.white;
    public float OutlineWidth = 2f;
}
