using UnityEngine;

/// <summary>
/// A saved colour of an item (a spray can's paint); set is true once chosen or loaded.
/// </summary>
public class colorscript : MonoBehaviour
{
    public Color color = Color.white;
    public bool set;
    public tosaveitemscript tosave;
    public int idInTosave;

    public void SColor()
    {
        if (tosave != null)
            sns.s.SSprayColor(tosave.idInSave, idInTosave, color);
    }
}
