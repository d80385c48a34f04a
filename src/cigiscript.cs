using UnityEngine;

/// <summary>
/// A pack of cigarettes: prefab is the single cigarette taken out of it.
/// </summary>
public class cigiscript : MonoBehaviour
{
    public GameObject prefab;
}
