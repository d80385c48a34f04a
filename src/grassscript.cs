/*
 * Adds its GameObject to the main grass list, sets it active from the grass setting, and removes
 * it from the list on destroy.
 */
using UnityEngine;

public class grassscript : MonoBehaviour
{
    private void Start()
    {
        mainscript.M.Grasss.Add(base.gameObject);
        base.gameObject.SetActive(settingsscript.s.S.BGrass);
    }

    private void OnDestroy()
    {
        if (mainscript.M.Grasss.Contains(base.gameObject))
        {
            mainscript.M.Grasss.Remove(base.gameObject);
        }
    }
}
