/*
 * Swaps a renderer's shared material array between two sets held on the main script, depending on
 * the grass setting, and joins a main-script list so that later changes to the setting can reach
 * it through Upd.
 */
using UnityEngine;

public class GrassMaterialRemoveScript : MonoBehaviour
{
    public bool manualStart;

    public Renderer R;

    private bool started;

    private void Start()
    {
        // Without manualStart, nothing registers until some other code calls FStart.
        if (manualStart)
        {
            FStart();
        }
    }

    public void FStart()
    {
        // started stops a second add to the list, and Upd ignores calls until it is set.
        if (started)
        {
            return;
        }
        started = true;
        mainscript.M.GrassMaterialRemoveList.Add(this);
        Upd(settingsscript.s.S.BGrass);
    }

    private void OnDestroy()
    {
        if (mainscript.M.GrassMaterialRemoveList.Contains(this))
        {
            mainscript.M.GrassMaterialRemoveList.Remove(this);
        }
    }

    public void Upd(bool grassEnable)
    {
        if (started)
        {
            if (grassEnable)
            {
                R.sharedMaterials = mainscript.M.MsGrassOn;
            }
            else
            {
                R.sharedMaterials = mainscript.M.MsGrassOff;
            }
        }
    }
}
