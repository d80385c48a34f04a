/*
 * Supplies folder locations: a game folder under the user's Documents, the Languages folder under
 * the data path, and a custom radio folder name.
 */
using System;
using UnityEngine;

public class pathscript : MonoBehaviour {

    public static string path()
    {
        return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/" + "TheLongDrive";
    }
    public static string languagePath()
    {
        return Application.dataPath + "/" + "Languages/";
    }

    public static string customRadioFolder = "CustomRadio";
}
