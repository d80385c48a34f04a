/*
 * Saves, restores and freezes a set of child transforms. SaveData records each child's position as
 * doubles offset from the main world coordinate, plus its Euler angles. LoadData fills the same
 * arrays from saved fposrot records, and UpdPos writes them back in world space. Freeze and
 * UnFreeze drive the jointHelpScript components in two passes. UnFreeze can briefly snap the
 * children to the prefab's pose while the joints are released.
 */
using UnityEngine;

public class ragdollchildpos : MonoBehaviour
{
    public GameObject prefab;

    public bool useResetRotUnfreeze;

    public bool setAllMassOnPickup;

    public bool setParent;

    public Transform Tparent;

    public Transform[] childs;

    public pickupable[] ps;

    /// <summary>
    /// Positions are kept relative to mainWorld.coord, so world position equals coord plus the
    /// stored offset even after the world origin shifts.
    /// </summary>
    public double[] posx;
    public double[] posy;
    public double[] posz;
    public Vector3[] rots;

    public bool freezed;

    public jointHelpScript[] joints;




    public void FStart()
    {
        if (Tparent == null)
            Tparent = transform;
    }

    public void SaveData()
    {
        FStart();
        posx = new double[childs.Length];
        posy = new double[childs.Length];
        posz = new double[childs.Length];

        rots = new Vector3[childs.Length];
        for (int l = 0; l < posx.Length; l++)
        {
            // A null child leaves its entries at zero.
            if (Tparent != null && childs[l] != null)
            {
                posx[l] = -mainscript.M.mainWorld.coord.x + childs[l].position.x;
                posy[l] = -mainscript.M.mainWorld.coord.y + childs[l].position.y;
                posz[l] = -mainscript.M.mainWorld.coord.z + childs[l].position.z;

                rots[l] = new Vector3(childs[l].eulerAngles.x, childs[l].eulerAngles.y, childs[l].eulerAngles.z);
            }
        }
    }
    public void LoadData(fposrot[] _posrot)
    {
        FStart();
        posx = new double[_posrot.Length];
        posy = new double[_posrot.Length];
        posz = new double[_posrot.Length];
        rots = new Vector3[_posrot.Length];
        for (int l = 0; l < posx.Length; l++)
        {
            posx[l] = _posrot[l].px;
            posy[l] = _posrot[l].py;
            posz[l] = _posrot[l].pz;
            rots[l] = new Vector3(_posrot[l].rx, _posrot[l].ry, _posrot[l].rz);
        }
      
    }
    public void UpdPos() {
        FStart();
        for (int l = 0; l < posx.Length; l++) {
  
            // Rebuilds the world position as coord plus the stored offset, cast to float.
            childs[l].transform.position =new Vector3((float)(mainscript.M.mainWorld.coord.x + posx[l]), (float)(mainscript.M.mainWorld.coord.y + posy[l]), (float)(mainscript.M.mainWorld.coord.z + posz[l]));
            childs[l].transform.eulerAngles = new Vector3(rots[l].x, rots[l].y, rots[l].z);
        }
    }
    public void Freeze()
    {
        // The freezed flag makes repeat calls do nothing; it is set even when there are no
        // children.
        if (freezed) return;
        freezed = true;
        if (childs.Length == 0)
            return;
        // Every joint runs FreezeStart before any joint runs Freeze.
        for (int l = 0; l < joints.Length; l++)
            joints[l].FreezeStart();

        for (int l = 0; l < joints.Length; l++)
            joints[l].Freeze();
    }
    public void UnFreeze() {
        if (!freezed) return;
        freezed = false;  
        for (int l = 0; l < joints.Length; l++)
            joints[l].UnFreezeStart();
        // With useResetRotUnfreeze, joints are unfrozen while the children sit in the prefab pose,
        // and then the children return to where they were.
        if (useResetRotUnfreeze)
            SetToDefPos();
        for (int l = 0; l < joints.Length; l++)
            joints[l].UnFreeze();
        if (useResetRotUnfreeze)
            ResetPosToBeforeDef();
        // Each pickupable goes back to the parent it had before it was mounted.
        for (int l = 0; l < ps.Length; l++)            
            ps[l].transform.parent = ps[l].parentBeforeMount;
    }
    ragdollchildpos defScript;
    public void SetToDefPos() {
        if (prefab == null) return;
        defScript = prefab.GetComponent<ragdollchildpos>();

        // Stores the current pose for ResetPosToBeforeDef. Children are matched to the prefab's
        // children by index.
        pos = new Vector3[childs.Length];
        rot = new Quaternion[childs.Length];
        for (int l = 0; l < childs.Length; l++)
        {
            pos[l] = childs[l].position;
            rot[l] = childs[l].rotation;
        }

        for (int l = 0; l < childs.Length; l++)
        {
            childs[l].position = defScript.childs[l].position;
            childs[l].rotation = defScript.childs[l].rotation;
        }

    }
    public void ResetPosToBeforeDef() {
        // Nothing is restored unless SetToDefPos has stored a pose; the loop stops at the shortest
        // array.
        if (prefab == null || pos == null || rot == null) return;
        for (int l = 0; l < childs.Length && l < pos.Length && l < rot.Length; l++)
        {
            childs[l].position = pos[l];
            childs[l].rotation = rot[l];
        }
    }
        private void OnDestroy()
    {
        // Children are destroyed together with this component, even if they are parented
        // elsewhere.
        for (int l = 0; l < childs.Length; l++)
            if (childs[l] != null)
                Destroy(childs[l].gameObject);
    }

    Vector3[] pos;
    Quaternion[] rot;
}
