/*
 * Adds itself to the main script's help text list and triggers a refresh unless isFix is set, and
 * removes itself from the list on destroy.
 */
using UnityEngine;

public class helptextscript : MonoBehaviour
{
    public bool ForceAuto;

    public bool isMotorcycle;

    public bool isBike;

    public string[] Text;

    public bool isFix;

    public bool showifmenudisabledtoo;

    private void Start()
    {
        if (!isFix)
        {
            mainscript.M.helpTexts.Add(this);
            mainscript.M.RefreshHelpTexts();
        }
    }

    private void OnDestroy()
    {
        if (mainscript.M.helpTexts.Contains(this))
        {
            mainscript.M.helpTexts.Remove(this);
        }
    }
}
