/*
 * Sets an attached Text or TextMeshProUGUI label to the string returned by l.g for a chosen key,
 * with an optional suffix, and adds itself to l.texts or l.tmps. OnDestroy takes it out of those
 * lists again.
 */
using UnityEngine.UI;
using TMPro;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Networking;
using static ls;
public class languagetext : MonoBehaviour
{
    public w w;
    public int W;
    public Text text;
    public TextMeshProUGUI tmp;
    public string addstring;
    public bool add;
    /// <summary>
    /// FStart runs on both enable and start; the Contains checks keep repeated calls from adding
    /// this component twice.
    /// </summary>
    private void OnEnable(){FStart();}
    void Start(){FStart();}
    public void FStart(){
        if(text==null){text=GetComponentInChildren<Text>();}
        if(tmp==null){tmp=GetComponentInChildren<TextMeshProUGUI>();}
        // While l is null, nothing is looked up or registered until a later enable.
        if (l!=null){
            if(text!=null){
                if(!l.texts.Contains(this)){l.texts.Add(this);}
                // A nonzero W overrides the enum field, so W=0 uses (int)w and W=5 uses (w)5.
                text.text=l.g((w)(W==0?(int)w:W))+(add?addstring:"");
            }
            if(tmp!=null)
            {
                tmp.enableKerning=false;
                if(!l.tmps.Contains(this)){l.tmps.Add(this);}
                tmp.text=l.g((w)(W==0?(int)w:W))+(add?addstring:"");}
        }
    }
    private void OnDestroy()
    {
        if (l.texts.Contains(this))
        {
            l.texts.Remove(this);
        }
        if (l.tmps.Contains(this))
        {
            l.tmps.Remove(this);
        }
    }
}
