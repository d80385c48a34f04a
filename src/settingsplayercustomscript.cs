using System;
using System.IO;
using TMPro;
using UnityEngine;

/// <summary>
/// The player-look page of the settings: which character the player wears and when its body shows.
/// Kept in pathscript.path()/playerSettings.tldc.
/// </summary>
public class settingsplayercustomscript : MonoBehaviour
{
    private string filename = "playerSettings";
    private string kit = ".tldc";
    public outfit outfitToSave = new outfit();
    public TMP_Dropdown DCharacter, DEnabledCharacter;

    /// <summary>
    /// enabledCharacter: 0 no body, 1 body seen in other views only, 2 body always seen.
    /// </summary>
    [Serializable]
    public class outfit
    {
        public int selectedCharacter;
        public int enabledCharacter = 1;
    }

    string OutfitFile()
    {
        return pathscript.path() + Path.AltDirectorySeparatorChar + filename + kit;
    }

    public void FStart()
    {
        outfitToSave = settingsscript.LoadFile(OutfitFile(), typeof(outfit)) as outfit ?? new outfit();
        if (DCharacter != null) DCharacter.SetValueWithoutNotify(outfitToSave.selectedCharacter);
        if (DEnabledCharacter != null) DEnabledCharacter.SetValueWithoutNotify(outfitToSave.enabledCharacter);
    }

    /// <summary>
    /// Called by this page's dropdowns: takes their values and saves.
    /// </summary>
    public void DropDownUpd()
    {
        if (DCharacter != null) outfitToSave.selectedCharacter = DCharacter.value;
        if (DEnabledCharacter != null) outfitToSave.enabledCharacter = DEnabledCharacter.value;
        settingsscript.SaveFile(OutfitFile(), outfitToSave);
    }
}
