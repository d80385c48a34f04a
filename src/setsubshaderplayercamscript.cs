/*
 * A camera hook that calls SetDistance on every registered outfit script before this camera
 * renders and ReSetDistance after it renders. AddStuff and RemoveStuff repeat each change on every
 * camera listed in same, so linked cameras register the same outfits.
 */
using System.Collections.Generic;
using UnityEngine;

public class setsubshaderplayercamscript : MonoBehaviour
{
    public List<setsubshaderplayercamscript> same = new List<setsubshaderplayercamscript>();
    public List<playermodeloutfitscript> script;
    public void AddStuff(playermodeloutfitscript _stuff)
    {
        script.Add(_stuff);
        foreach (setsubshaderplayercamscript _same in same)
            _same.script.Add(_stuff);
    }
    public void RemoveStuff(playermodeloutfitscript _stuff)
    {
        script.Remove(_stuff);
        foreach (setsubshaderplayercamscript _same in same)
            _same.script.Remove(_stuff);
    }

    private void OnPreRender()
    {
                Set(true);
    }

    private void OnPostRender()
    {
                Set(false);
    }

    void Set(bool _set)
    {
        for (int i = 0; i < script.Count; i++)
        {
            if (script[i] == null)
            {
                // Destroyed entries are removed as they are found. i steps back so the element
                // moved into slot i is not skipped.
                script.RemoveAt(i);
                i--;
            }
            else
            {
                if (_set)
                    script[i].SetDistance();
                else
                    script[i].ReSetDistance();
            }
        }
    }
}
