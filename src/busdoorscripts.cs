using System;
using UnityEngine;

/// <summary>
/// A bus's doors, each open or closed and with its stop sign lit or not. Refresh shows one door;
/// changed and changed2 (the opened state changed) are set by the caller for that door.
/// </summary>
public class busdoorscripts : MonoBehaviour
{
    [Serializable]
    public class door
    {
        public bool Bopened, Bsigned;
        public Transform T;
        public Vector3 closedRot, openRot;
        public GameObject sign;
        public AudioSource sound;
    }

    public tosaveitemscript tosave;
    public door[] doors = new door[0];
    public bool noMultiSync, changed, changed2;

    void Update()
    {
        // Set by a received update for the refreshes of that same frame only.
        noMultiSync = false;
    }

    public void Refresh(door _door)
    {
        if (_door.T != null)
            _door.T.localEulerAngles = _door.Bopened ? _door.openRot : _door.closedRot;
        if (_door.sign != null)
            _door.sign.SetActive(_door.Bsigned);
        if (changed2 && _door.sound != null)
            _door.sound.Play();
        if (changed && !noMultiSync && mainscript.M.multi)
            SendMulti();
        changed = changed2 = false;
    }

    public void SendMulti()
    {
        sns.s.SBusDoors(this);
    }
}
