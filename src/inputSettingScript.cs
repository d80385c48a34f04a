/*
 * A MonoBehaviour with public reset, save, load, assign, cancel and clear methods; Assign and
 * Clear take an input number and an index.
 */
using TMPro;
using UnityEngine;

public class inputSettingScript : MonoBehaviour
{
    public void ResetInput()
    {
    }

    public void SaveInput()
    {
    }

    public void LoadInput()
    {
    }

    public void Assign(int _input, int _index)
    {
    }

    public void Cancel()
    {
    }

    public void Clear(int _input, int _index)
    {
    }
}
