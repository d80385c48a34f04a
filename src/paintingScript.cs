using UnityEngine;

/// <summary>
/// A wall painting: shows the child picked by index (-1 shows none); an unselected painting picks a
/// random child on FStart.
/// </summary>
public class paintingScript : MonoBehaviour
{
    public bool selected;
    public int index;

    public void FStart()
    {
        if (!selected)
        {
            selected = true;
            index = Random.Range(0, transform.childCount);
        }
        Refresh();
    }
    public void Refresh()
    {
        for (int i = 0; i < transform.childCount; i++)
            transform.GetChild(i).gameObject.SetActive(i == index);
    }
}
