using System.Collections.Generic;
using UnityEngine;
using static mainscript;
using TMPro;public class lodisablescript : MonoBehaviour
{
    LODGroup lod;
    void Start(){
        lod=GetComponent<LODGroup>();
        // Matches the level of detail already chosen in mainscript, so groups created later agree
        // with existing ones.
        lod.ForceLOD(M.lodsLast);//set the lod on creation to the lod set in the mainscript
        M.lods.Add(lod);
    }
    void OnDestroy(){
        if(M.lods.Contains(lod)){
            M.lods.Remove(lod);
        }
    }
}
