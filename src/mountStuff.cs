/*
 * Holds loose items, ragdolls and vehicles in place inside a box volume by parenting them to this
 * transform and, for plain items, destroying their rigidbodies, and releases the items again once
 * storing is no longer allowed. FStart registers the mount with mainscript.M, then StartFreeze
 * runs three QuickFreeze passes on consecutive frames; after that Upd drives the regular passes
 * unless onlyManual is set. Each pass asks CanStore, which combines the physics-lock setting with
 * sType and the state of slot and susable, and then either FreezeUpd locks what it finds or
 * Unstore releases everything in stored. A collider is acted on only when it shows up in both the
 * previous and the current Scan, and MassUpd asks massScript to recompute whenever the child count
 * changes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class mountStuff : MonoBehaviour
{
    /// <summary>
    /// Written into physLockID of every item this mount locks, next to parentTosave's idInSave.
    /// </summary>
    public int id;
    /// <summary>
    /// Vehicles listed here are never locked by the trunk pass or by FreezeUpdVehicle; null or
    /// empty means no exceptions.
    /// </summary>
    public carscript[] ignoreCars;
    public bool noPhysicsLock;//stop the script from locking anything
    public bool onlyManual;//does this want to be updated automaticly
    public bool dontLockIfPickedUp;//if we're picked up, dont lock
    public pickupable Pick;//are we picked up or not
    public tosaveitemscript parentTosave;
    /// <summary>
    /// CanStore refuses while any non-null entry is empty or holds a part whose usable value is
    /// above 0.1.
    /// </summary>
    public partslotscript[] slot;//if we're a partslot, otherwise we're nothing
    /// <summary>
    /// CanStore refuses while any of these reads above 0.1; entries must not be null.
    /// </summary>
    public usablescript[] susable;
    public storageType sType;//what is our storage type

    /// <summary>
    /// Only its centre, size, local scale and rotation are read; Scan builds the world-space box
    /// from them by hand.
    /// </summary>
    public BoxCollider col;//collider for scanning for suitable items
    public GameObject visual;
    float lastSensed;//time we sensed last items

    public Collider[] cols;//colliders we sensed
    public Collider[] lastcols;//colliders we sensed last time

    /// <summary>
    /// Filled by Lock without duplicates; Unstore releases and empties it, and CheckStored prunes
    /// it on the server.
    /// </summary>
    public List<pickupable> stored = new List<pickupable>();//the items we've stored
    public List<carscript> storedcars = new List<carscript>();//cars we've stored

    public massScript mass;
    /// <summary>
    /// Last seen transform.childCount, so MassUpd can update the mass only when children were added
    /// or removed.
    /// </summary>
    int childCount;

    public enum storageType { glovestore, basket, insideRack, trunk, engineBay, passengerRoom, outsideRack, outside, hide, forcedOn };

    float minMag = 0.010000001f;
    Transform colParentTransform;

    /// <summary>
    /// Seconds an item must have been dropped before Lock accepts it, unless _ignoreTime is set.
    /// </summary>
    static float neededDropTime = 1f;

    /// <summary>
    /// Guards FStart so that Start and any external call register the mount and start the freeze
    /// passes only once.
    /// </summary>
    bool started;

    private void Start()
    {
        FStart();
    }
    /// <summary>
    /// Requires col to be assigned, since its parent transform is cached here for every later Scan.
    /// </summary>
    public void FStart()
    {
        if (started) { return; }
        started = true;
        mainscript.M.AddPhysicsLock(this);
        if (visual != null) { visual.SetActive(false); }
        mass = GetComponentInParent<massScript>();
        colParentTransform = col.transform.parent;
        StartCoroutine(StartFreeze());
    }
    IEnumerator StartFreeze()
    {
        yield return null;
        yield return null;
        for (int i = 0; i < 3; i++)//scan and lock 3 times, one per frame
        {
            // Only the first pass prescans: it fills cols so that FreezeUpd has a previous scan to
            // compare with, which lets items already inside lock on the first pass; later passes
            // compare with the previous frame's scan.
            QuickFreeze(i == 0);
            yield return null;
        }

    }

    public void Scan()
    {
        // Box centre is the collider parent's position plus the parent-rotated local position and
        // centre; half extents are size times local scale halved, e.g. size (2,1,4) with scale
        // (1,1,0.5) gives (1,0.5,1). Only layers in mountLayerMask are returned.
        cols = Physics.OverlapBox(colParentTransform.position + colParentTransform.TransformDirection(col.transform.localPosition + col.center), new Vector3(col.size.x * col.transform.localScale.x, col.size.y * col.transform.localScale.y, col.size.z * col.transform.localScale.z) * 0.5f, col.transform.rotation, mainscript.M.mountLayerMask);
    }
    /// <summary>
    /// One full step: lock or release depending on CanStore, then refresh the mass if the child
    /// count changed.
    /// </summary>
    public void QuickFreeze(bool _prescan)
    {
        if (_prescan) { Scan(); }
        if (CanStore())
        {
            FreezeUpd();
        }
        else
        {
            Unstore();
        }
        MassUpd();
    }
    public void FreezeUpd()
    {
        lastSensed = Time.time;
        lastcols = cols;
        Scan();
        // A collider is kept only if it is also in lastcols, so an item must stay inside the box
        // for two consecutive scans before it is locked.
        for (int a = 0; a < cols.Length; a++)
        {
            bool col_ok = false;
            for (int aa = 0; aa < lastcols.Length; aa++)
            {
                if (cols[a] == lastcols[aa])
                {
                    col_ok = true;
                    break;
                }
            }
            if (col_ok)
            {
                // Colliders under the same root as this mount belong to its own object and are
                // ignored.
                if (cols[a].transform.root != transform.root)
                {

                    // Trunk mounts also lock the vehicle a collider belongs to and remember it in
                    // storedcars.
                    if (sType == storageType.trunk)
                    {
                        carscript c = cols[a].GetComponentInParent<carscript>();
                        if (c != null && NotInIgnoreCar(c))
                        {
                            c.Lock(true);
                            if (!storedcars.Contains(c))
                            {
                                storedcars.Add(c);
                            }
                        }
                    }
                    layerScript l = cols[a].GetComponent<layerScript>();
                    pickupable p;
                    if (l != null)
                    {
                        p = l.p;
                        // When the layerScript has no pickupable yet, the parent pickupable is
                        // started and l.p is read again; it can still be null, which the check
                        // below handles.
                        if (p == null)
                        {
                            p = l.GetComponentInParent<pickupable>();
                            if (p != null)
                            {
                                p.FStart();
                            }
                            p = l.p;
                        }

                    }
                    else
                    {
                        p = cols[a].GetComponent<pickupable>();
                    }
                    // Skips items flagged not to mount, held, waiting for a pickup, or already
                    // locked.
                    if (p != null && !p.dontMount && !p.pickedUp && !p.dontMountTillPickup && !p.isPhyslocked)
                    {

                        // Parts qualify only when not crafted, attachables only when not attached,
                        // and in multiplayer only items no other player holds.
                        if (p.part == null || (p.part != null && !p.crafted))
                        {
                            if (p.attach == null || (p.attach != null && !p.attach.attached))
                            {
                                if (!mainscript.M.multi || (mainscript.M.multi && !p.mpPickedup))
                                {
                                    Lock(p, false);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Uses the cached RB or looks the Rigidbody up; without one, or within neededDropTime of
    /// DroppedTime, nothing happens. Example: dropped at 10.0, a call at 10.6 does nothing, a call
    /// at 11.0 or later locks.
    /// </summary>
    public void Lock(pickupable _p, bool _ignoreTime)
    {
        Rigidbody rb;
        if (_p.RB == null)
        {
            rb = _p.GetComponent<Rigidbody>();
        }
        else
        {
            rb = _p.RB;
        }
        if (rb != null && ((Time.time - _p.DroppedTime) >= neededDropTime | _ignoreTime))
        {
            // Ragdolls lock as a whole: every part must be unheld, then all parts are frozen and
            // reparented here; their rigidbodies are not destroyed and childCount is not bumped,
            // so MassUpd picks up the change.
            if (_p.ragdoll != null)
            {
                bool Ok = true;
                foreach (pickupable g in _p.ragdoll.ps)
                {
                    if ((g.pickedUp || ((Time.time - _p.DroppedTime) < neededDropTime && !_ignoreTime)))
                    {
                        Ok = false;
                    }
                }
                if (Ok)
                {
                    _p.ragdoll.Freeze();
                    foreach (pickupable g in _p.ragdoll.ps)
                    {
                        g.parentBeforeMount = g.transform.parent;
                        g.transform.parent = transform;
                    }

                }
            }
            else
            {
                // The previous parent is kept in parentBeforeMount before reparenting.
                _p.parentBeforeMount = _p.transform.parent;
                _p.transform.parent = transform;
                Destroy(rb);
                // Counted here because mass.Upd runs right below, so the next MassUpd does not
                // update a second time for the same child.
                childCount++;
                if (mass != null)
                {
                    mass.Upd();
                }


            }
            // Records which mount (id) under which saved parent holds the item.
            _p.isPhyslocked = true;
            // Without parentTosave the lock has no parent to be saved with (0).
            _p.physLockParentID = parentTosave != null ? parentTosave.idInSave : 0;
            _p.physLockID = id;
            // On the server the item's position is passed to SLocalPos relative to parentTosave;
            // without it only a log line is written.
            if (mainscript.M.multi && sns.s.lobby.isServer)
            {
                if (parentTosave == null)
                {
                    Debug.Log(gameObject.name + " parentTosave null" ,gameObject);
                }
                else _p.SLocalPos(parentTosave.idInSave, parentTosave.transform);
            }
            if (!stored.Contains(_p))
            {
                stored.Add(_p);

            }
        }
    }
    /// <summary>
    /// Catches children added or removed by any other route, e.g. an item taken out by hand.
    /// </summary>
    public void MassUpd()
    {
        if (transform.childCount != childCount)
        {
            childCount = transform.childCount;
            if (mass != null)
            {
                mass.Upd();
            }
        }
    }
    /// <summary>
    /// Does nothing while inactive in the hierarchy or when onlyManual is set; those mounts change
    /// only through QuickFreeze or direct calls.
    /// </summary>
    public void Upd()
    {
        if (!gameObject.activeInHierarchy) { return; }
        if (!onlyManual)
        {
            lastSensed = Time.time;
            // The server first prunes stored, then sends each stored item's position relative to
            // parentTosave.
            if (mainscript.M.multi && sns.s.lobby.isServer)
            {
                CheckStored();
                for (int a = 0; a < stored.Count; a++)
                {
                    if (parentTosave == null)
                    {
                        Debug.Log(gameObject.name + " parentTosave null, root: " +transform.root.name, gameObject);
                    }
                    else stored[a].SLocalPos(parentTosave.idInSave, parentTosave.transform);
                }
            }
            if (!noPhysicsLock)
            {
                if (CanStore())
                {
                    // Pick must be assigned when dontLockIfPickedUp is set; while held, locking is
                    // skipped but nothing is released.
                    if (!dontLockIfPickedUp || !Pick.pickedUp)
                        FreezeUpd();
                }
                else
                {
                    Unstore();
                }
            }
            // Vehicle locking reads the local setting directly, not the lobby value CanStore reads
            // on clients, and is not gated by CanStore.
            if (mainscript.M.SettingObj.S.IPhysicsLock != 0)
            {
                if (sType == storageType.trunk || sType == storageType.passengerRoom)
                    FreezeUpdVehicle();
            }
            MassUpd();
        }
    }
    /// <summary>
    /// Same two-scan rule as FreezeUpd, but only vehicles are handled: each one found is locked
    /// with Lock(true) and recorded for UnstoreVehicles, which calls Lock(false).
    /// </summary>
    public void FreezeUpdVehicle()
    {
        lastSensed = Time.time;
        lastcols = cols;
        Scan();
        for (int a = 0; a < cols.Length; a++)
        {
            bool col_ok = false;
            for (int aa = 0; aa < lastcols.Length; aa++)
            {
                if (cols[a] == lastcols[aa])
                {
                    col_ok = true;
                    break;
                }
            }
            if (col_ok)
            {
                if (cols[a].transform.root != transform.root)
                {

                    carscript c = cols[a].GetComponentInParent<carscript>();
                    if (c != null && NotInIgnoreCar(c))
                    {
                        c.Lock(true);
                        if (!storedcars.Contains(c))
                        {
                            storedcars.Add(c);
                        }
                    }

                }
            }
        }
    }

    /// <summary>
    /// Returns true when ignoreCars is null or empty.
    /// </summary>
    bool NotInIgnoreCar(carscript _car)
    {
        if (ignoreCars != null)
        {
            if (ignoreCars.Length > 0)
            {
                for (int a = 0; a < ignoreCars.Length; a++)
                {
                    if (_car == ignoreCars[a])
                    {
                        return false;
                    }
                }
            }
        }
        return true;
    }
    /// <summary>
    /// Exposes the table result of the last CanStore call, before the slot and usable checks.
    /// </summary>
    public bool cstore;
    int currentSetting;
    /// <summary>
    /// The setting comes from local settings; a multiplayer client asks the lobby instead and falls
    /// back to the local value if that throws.
    /// </summary>
    public bool CanStore()
    {
        cstore = false;
        currentSetting = mainscript.M.SettingObj.S.IPhysicsLock;
        if (mainscript.M.multi && !sns.s.lobby.isServer)
        {
            try
            {
                currentSetting = sns.s.lobby.GetPhysicsLock();
            }
            catch
            {
                currentSetting = mainscript.M.SettingObj.S.IPhysicsLock;
                Debug.Log("CLOG Cloudn't Get Physics Lock Setting From Lobby");
            }

        }
        // Setting 0 allows only forcedOn; setting values outside 0 to 3 allow nothing.
        switch (currentSetting)
        {
            case 0:
                switch (sType)
                {
                    case storageType.glovestore:
                        cstore = false;
                        break;
                    case storageType.basket:
                        cstore = false;
                        break;
                    case storageType.insideRack:
                        cstore = false;
                        break;
                    case storageType.trunk:
                        cstore = false;
                        break;
                    case storageType.engineBay:
                        cstore = false;
                        break;
                    case storageType.passengerRoom:
                        cstore = false;
                        break;
                    case storageType.outsideRack:
                        cstore = false;
                        break;
                    case storageType.outside:
                        cstore = false;
                        break;
                    case storageType.hide:
                        cstore = false;
                        break;
                    case storageType.forcedOn:
                        cstore = true;
                        break;
                }
                break;
            // Setting 1 allows glovestore, basket, insideRack, outsideRack, hide and forcedOn.
            case 1:
                switch (sType)
                {
                    case storageType.glovestore:
                        cstore = true;
                        break;
                    case storageType.basket:
                        cstore = true;
                        break;
                    case storageType.insideRack:
                        cstore = true;
                        break;
                    case storageType.trunk:
                        cstore = false;
                        break;
                    case storageType.engineBay:
                        cstore = false;
                        break;
                    case storageType.passengerRoom:
                        cstore = false;
                        break;
                    case storageType.outsideRack:
                        cstore = true;
                        break;
                    case storageType.outside:
                        cstore = false;
                        break;
                    case storageType.hide:
                        cstore = true;
                        break;
                    case storageType.forcedOn:
                        cstore = true;
                        break;
                }
                break;
            // Setting 2 adds trunk and engineBay to the setting 1 types.
            case 2:
                switch (sType)
                {
                    case storageType.glovestore:
                        cstore = true;
                        break;
                    case storageType.basket:
                        cstore = true;
                        break;
                    case storageType.insideRack:
                        cstore = true;
                        break;
                    case storageType.trunk:
                        cstore = true;
                        break;
                    case storageType.engineBay:
                        cstore = true;
                        break;
                    case storageType.passengerRoom:
                        cstore = false;
                        break;
                    case storageType.outsideRack:
                        cstore = true;
                        break;
                    case storageType.outside:
                        cstore = false;
                        break;
                    case storageType.hide:
                        cstore = true;
                        break;
                    case storageType.forcedOn:
                        cstore = true;
                        break;
                }
                break;
            // Setting 3 also adds passengerRoom; outside is never allowed at any setting.
            case 3:
                switch (sType)
                {
                    case storageType.glovestore:
                        cstore = true;
                        break;
                    case storageType.basket:
                        cstore = true;
                        break;
                    case storageType.insideRack:
                        cstore = true;
                        break;
                    case storageType.trunk:
                        cstore = true;
                        break;
                    case storageType.engineBay:
                        cstore = true;
                        break;
                    case storageType.passengerRoom:
                        cstore = true;
                        break;
                    case storageType.outsideRack:
                        cstore = true;
                        break;
                    case storageType.outside:
                        cstore = false;
                        break;
                    case storageType.hide:
                        cstore = true;
                        break;
                    case storageType.forcedOn:
                        cstore = true;
                        break;
                }
                break;
        }
        if (!cstore) { return false; }
        // Null slot entries are skipped; an empty slot, or a part whose usable reads e.g. 0.5,
        // blocks storing.
        if (slot != null)
        {
            for (int a = 0; a < slot.Length; a++)
            {
                if (slot[a] != null)
                {
                    if (slot[a].part != null)
                    {
                        if (slot[a].part.p.usable != null)
                        {
                            if (slot[a].part.p.usable.GetValue() > 0.1f)
                            {
                                return false;
                            }
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }
        }
        if (susable != null)
        {
            for (int a = 0; a < susable.Length; a++)
            {
                if (susable[a].GetValue() > 0.1f)
                {
                    return false;
                }
            }
        }
        return true;
    }
    /// <summary>
    /// Only entries still parented here are unlocked; destroyed or reparented ones are just
    /// removed. Vehicles in storedcars are left alone.
    /// </summary>
    public void Unstore()
    {
        while (stored.Count > 0)
        {
            if (stored[0] != null && stored[0].transform.parent == transform)
            {
                stored[0].UnPhysicsLock();
                // When the saved parent is buried, each released item is buried with it.
                if (parentTosave != null && parentTosave.buried)
                {
                    stored[0].tosave.Bury();
                }
            }
            stored.RemoveAt(0);
        }
    }
    public void UnstoreVehicles()
    {
        while(storedcars.Count > 0)
        {
            if(storedcars[0] != null)
            {
                storedcars[0].Lock(false);
            }
            storedcars.RemoveAt(0);
        }
    }
    void CheckStored()
    {
        for (int a = 0; a < stored.Count; a++)
        {
            if (stored[a] == null)
            {
                // Stepping a back after RemoveAt keeps the element that shifted into slot a from
                // being skipped.
                stored.RemoveAt(a);
                a--;
            }
            else if (stored[a].transform.parent != transform)
            {
                stored.RemoveAt(a);
                a--;
            }
        }
        for (int a = 0; a < storedcars.Count; a++)
        {
            if (storedcars[a] == null)
            {
                storedcars.RemoveAt(a);
                a--;
            }
        }
    }
}
