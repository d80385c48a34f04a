/*
 * Records the collider, its physic material and the object's layer as defaults. If FStart was
 * already called, started makes Start skip it.
 */
using UnityEngine;
public class layerScript : MonoBehaviour
{
    public int defLayer;
    public bool started;
    public pickupable p;
    public PhysicMaterial dpm;

    public Collider col;
    void Start(){
        if(!started){FStart();}
    }
    public void FStart(){
        col=GetComponent<Collider>();
        dpm=col.material;
        defLayer=gameObject.layer;
        started=true;
    }
}
