/*
 * Applies incoming multiplayer state to the local game objects, identified either by an integer
 * item id or by a building's exact position. Item handlers look up `savedatascript.d.toSaveStuff`
 * by id, silently ignore ids that are absent, and pass the values to the matching component's own
 * update method. Building handlers linearly search `savedatascript.d.buildings` for a matching
 * `doublecoord`. `UpdOrSpawnItem` is the entry point that creates missing items with `AddObj`,
 * places them through `UpdInWorld` and then calls `sns.s.SRequestData` for the rest of their
 * state. `PartSlotCraft` and `UpdAttachable` are coroutines that retry every half second, up to
 * `tryAgains` times, while the objects they need are still missing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class snItemsync : MonoBehaviour
{
    //MOVING
    public static float syncTime = 0.25f;
    public static float syncMinPos = 0.05f;
    public static float syncMinRot = 1.00f;

    //DESTROYING
    public void Broke(int _id)
    {
        // An id that is not in `toSaveStuff` is ignored. Only items carrying a `breakablescript`
        // on the same GameObject can be broken this way.
        if (savedatascript.d.toSaveStuff.ContainsKey(_id))
        {
            breakablescript bs = savedatascript.d.toSaveStuff[_id].GetComponent<breakablescript>();
            if (bs != null)
            {
                bs.Break();
            }
        }
    }

    //EQUIPMENT STUFF
    public static int tryAgains = 6;

    public void Color(int _id, int _cid, Color _color)
    {
        if (savedatascript.d.toSaveStuff.ContainsKey(_id))
        {
            if (savedatascript.d.toSaveStuff[_id].colors != null)
            {
                // `_cid` indexes the item's `colors` array. An out-of-range index is dropped
                // rather than thrown, because the value arrives from another machine.
                if (_cid >= 0 && _cid < savedatascript.d.toSaveStuff[_id].colors.Length)
                {
                    savedatascript.d.toSaveStuff[_id].colors[_cid].color = _color;
                    // After the colour is written, a `sprayscript` on the same object (if there is
                    // one) is told to re-apply it.
                    sprayscript ss = savedatascript.d.toSaveStuff[_id].colors[_cid].GetComponent<sprayscript>();
                    if (ss != null)
                    {
                        ss.UpdColor();
                    }
                }
            }            
        }
    }
    public void Weapon(int _id, bool _nowReloading, float _fr, bool _hasmag, int _bbgunPower, int _revolverBullets, int _cylinderRotated)
    {
        if (savedatascript.d.toSaveStuff.ContainsKey(_id))
        {
            if (savedatascript.d.toSaveStuff[_id].weapon != null)
            {
                // The whole weapon state is handed over in one call; the weapon component decides
                // what to do with each value.
                savedatascript.d.toSaveStuff[_id].weapon.UpdFromMulti(_nowReloading, _fr, _hasmag, _bbgunPower, _revolverBullets, _cylinderRotated);
            }
        }
    }
    public void WeaponShot(int _id, int _soundType, int _sound)
    {
        if (savedatascript.d.toSaveStuff.ContainsKey(_id))
        {
            if (savedatascript.d.toSaveStuff[_id].weapon != null)
            {
                // Plays the remote shot locally using the sound category and sound index that were
                // sent.
                savedatascript.d.toSaveStuff[_id].weapon.RShot(_soundType, _sound);
            }
        }
    }
    public void Push(int _id, Vector3 _dir, Vector3 _pos)
    {
        if (savedatascript.d.toSaveStuff.ContainsKey(_id))
        {
            // `GetComponentInChildren` also checks the root object, so a `pushablescript` on
            // either the item or one of its children is found.
            pushablescript ps = savedatascript.d.toSaveStuff[_id].GetComponentInChildren<pushablescript>();
            if (ps != null)
            {
                ps.PushLocal(_dir, _pos);
            }
        }
    }
    public void UpdAmmo(int _id, int _iammo, float _fammo)
    {
        if (savedatascript.d.toSaveStuff.ContainsKey(_id))
        {
            if (savedatascript.d.toSaveStuff[_id].ammo != null)
            {
                savedatascript.d.toSaveStuff[_id].ammo.UpdAmmoFromMulti(_iammo, _fammo);
            }
        }
    }

    /// <summary>
    /// Converts a position and orientation given relative to another item into world space, then
    /// places the item through `UpdInWorld`. Both ids must be loaded, or nothing happens.
    /// </summary>
    public void UpdLocalPos(int _parent, int _category, int _prefabId, int _id, Vector3 _pos, Vector3 _rotForward, Vector3 _rotUp)
    {
        if (savedatascript.d.toSaveStuff.ContainsKey(_parent) && savedatascript.d.toSaveStuff.ContainsKey(_id))
        {
            // `TransformDirection` applies only the parent's rotation, not its scale. Example: a
            // parent at (10,0,0) turned 90° about Y with `_pos` (1,0,0) gives (0,0,-1) + (10,0,0)
            // = (10,0,-1). The rotation is rebuilt from the forward and up vectors in the same
            // way.
            UpdInWorld(_id,
                savedatascript.d.toSaveStuff[_parent].transform.position + savedatascript.d.toSaveStuff[_parent].transform.TransformDirection( _pos),
                Quaternion.LookRotation(savedatascript.d.toSaveStuff[_parent].transform.TransformDirection(_rotForward), savedatascript.d.toSaveStuff[_parent].transform.TransformDirection(_rotUp)).eulerAngles);
        }
    }
    public void UpdOrSpawnItem(int _category, int _prefabId, int _id, doublecoord _pos, Vector3 _rot)
    {
        // Set whenever an object with this id already exists in the world, whether it was updated
        // or removed, so that `AddObj` runs only for ids that are not present at all.
        bool _spawned = false;
        // The incoming position is stored in double precision relative to the world origin. Adding
        // `mainWorld.coord` and then narrowing to float gives the Unity position; for example a
        // coord.x of 1000 and a `_pos.x` of -995.5 give 4.5.
        Vector3 _posVector3 = new Vector3((float)(mainscript.M.mainWorld.coord.x + _pos.x),
            (float)(mainscript.M.mainWorld.coord.y + _pos.y),
            (float)(mainscript.M.mainWorld.coord.z + _pos.z));

        if (savedatascript.d.data.farStuff.ContainsKey(_id))
        {
            // A stored far-away record under this id but with a different category or prefab is
            // dropped, so it cannot later be restored as the wrong item.
            if (savedatascript.d.data.farStuff[_id].categoryID != _category || savedatascript.d.data.farStuff[_id].prefabID != _prefabId)
            {
                savedatascript.d.data.farStuff.Remove(_id);
            }
        }

        if (savedatascript.d.toSaveStuff.ContainsKey(_id))
        {
            // Same id and same type: the existing object is just moved.
            if (savedatascript.d.toSaveStuff[_id].category == _category && savedatascript.d.toSaveStuff[_id].id == _prefabId)
            {
                _spawned = true;
                UpdInWorld(_id, _posVector3, _rot);
            }
            else
            {
                // Same id but a different type: the old object is flagged and destroyed.
                // `_spawned` stays true, so no replacement is created during this call.
                _spawned = true;
                // The flag is set before `Destroy`, which takes effect later in the frame, so the
                // object is already marked when its destruction runs.
                savedatascript.d.toSaveStuff[_id].removeFromMemory = true;
                Destroy(savedatascript.d.toSaveStuff[_id].gameObject);
                //remove object with same ID but different type
            }            
        }
        if (!_spawned)
        {
            // `UpdInWorld` indexes `toSaveStuff[_id]` without a key check, so it relies on
            // `AddObj` having registered the new object under `_id`.
            AddObj(_category, _prefabId, _id, _posVector3, _rot);
            UpdInWorld(_id, _posVector3, _rot);

            // Only the transform comes with this message; the remaining state of a newly spawned
            // item is requested separately.
            sns.s.SRequestData(_id);
        }
    }

    /// <summary>
    /// Writes the position and rotation into the stored record of an item that is not loaded. The
    /// record for `_id` must already exist, because `farStuff` is indexed without a key check.
    /// </summary>
    public void UpdInMemory(int _id, doublecoord _pos, Vector3 _rot)
    {
        savedatascript.d.data.farStuff[_id].transform.pos.x = _pos.x;
        savedatascript.d.data.farStuff[_id].transform.pos.y = _pos.y;
        savedatascript.d.data.farStuff[_id].transform.pos.z = _pos.z;
        savedatascript.d.data.farStuff[_id].transform.rot.x = _rot.x;
        savedatascript.d.data.farStuff[_id].transform.rot.y = _rot.y;
        savedatascript.d.data.farStuff[_id].transform.rot.z = _rot.z;
    }

    /// <summary>
    /// `SmoothMove` runs for `smoothMoveTime` seconds of unscaled time and moves at most
    /// `smoothMoveSpeed` units per second. At these values that is about 0.6 units in total, so a
    /// larger gap is only partly closed by one update.
    /// </summary>
    public static float smoothMoveTime = 0.3f;
    public static float smoothMoveSpeed = 2f;

    public void UpdInWorld(int _id, Vector3 _pos, Vector3 _rot)
    {
        // Items claimed locally, or parts mounted in a slot, are not moved by remote updates, so
        // remote positions cannot fight local control or slot placement.
        if (savedatascript.d.toSaveStuff[_id].claimed || (savedatascript.d.toSaveStuff[_id].part != null && savedatascript.d.toSaveStuff[_id].part.slot != null))
        {
            return;
        }
        // Items held or equipped by a player are eased into place over several frames; all other
        // items are snapped to the received transform in one step.
        if (savedatascript.d.toSaveStuff[_id].mpequipped || savedatascript.d.toSaveStuff[_id].mppickedup)
        {
            // Each update starts its own coroutine, so frequent updates can leave several
            // coroutines running on the same item at once.
            StartCoroutine(SmoothMove(savedatascript.d.toSaveStuff[_id], _pos, Quaternion.Euler(_rot)));
        }
        else
        {
            // The transform is written through `useThisForDistance` rather than the component's
            // own transform.
            savedatascript.d.toSaveStuff[_id].useThisForDistance.position = _pos;
            savedatascript.d.toSaveStuff[_id].useThisForDistance.rotation = Quaternion.Euler(_rot);
        }
    }
    /// <summary>
    /// Eases a held item toward the target over time. The loop ends early if the item is destroyed
    /// or is no longer marked as picked up or equipped.
    /// </summary>
    IEnumerator SmoothMove(tosaveitemscript _tosave, Vector3 _pos, Quaternion _rot)
    {
        float smooth = 0;
        // Tracks the smallest squared distance seen so far. Position is changed only while the
        // item keeps getting closer; if something else moves it further away, only the rotation
        // continues.
        float minDist = float.MaxValue;

        while (smooth < smoothMoveTime)
        {
            if (_tosave == null || (_tosave != null && !_tosave.mppickedup && !_tosave.mpequipped))
            {
                yield break;
            }

            // `t` goes from 0 toward 1 as time passes, so the rotation lerp gets stronger each
            // frame. It never reaches exactly 1 because the loop exits as soon as `smooth` reaches
            // `smoothMoveTime`.
            float t = Mathf.InverseLerp(0, smoothMoveTime, smooth);

            float dist = Vector3.SqrMagnitude(_tosave.useThisForDistance.position - _pos);
            if (dist < minDist)
            {
                minDist = dist;
                // `MoveTowards` never overshoots. At 60 fps and a speed of 2, each step is about
                // 0.033 units.
                _tosave.useThisForDistance.position = Vector3.MoveTowards(_tosave.useThisForDistance.position, _pos, Time.unscaledDeltaTime * smoothMoveSpeed);
            }

            _tosave.useThisForDistance.rotation = Quaternion.Lerp(_tosave.useThisForDistance.rotation, _rot, t);

            yield return null;
            // Time is added after the yield, so the first step happens in the frame the coroutine
            // starts, with `t` = 0.
            smooth += Time.unscaledDeltaTime;
        }
    }

    /// <summary>
    /// Creates an item from the prefab database at the given world transform and hands it its sync
    /// id through `FStart`.
    /// </summary>
    public void AddObj(int _category, int _type, int _id, Vector3 _pos, Vector3 _rot)
    {
        GameObject g = Instantiate(itemdatabase.d.ReturnItem(_category, _type));
        g.transform.position = _pos;
        g.transform.rotation = Quaternion.Euler(_rot);

        tosaveitemscript ts = g.GetComponent<tosaveitemscript>();
        if (ts == null)
        {
            // Some prefabs keep their `tosaveitemscript` on another object, referenced by a
            // `childunparent` on the root; that one is used instead.
            if (g.GetComponent<childunparent>() != null)
            {
                ts = g.GetComponent<childunparent>().g.GetComponent<tosaveitemscript>();
            }
        }
        // A prefab with no reachable `tosaveitemscript` cannot be tracked by id, so the instance
        // is destroyed straight away and the prefab type is logged by its enum name.
        if (ts == null)
        {
            Destroy(g);
            print("CLOG itemSyncError: " + ((itemdatabase.i)_type).ToString());
            return;
        }
        ts.FStart(_id);
    }

    public void RemoveItem(int _id)
    {
        if (savedatascript.d.toSaveStuff.ContainsKey(_id))
        {
            // The flag is set before `Destroy`, as in `UpdOrSpawnItem`.
            savedatascript.d.toSaveStuff[_id].removeFromMemory = true;
            Destroy(savedatascript.d.toSaveStuff[_id].gameObject);
        }
    }
    /// <summary>
    /// Records another player's claim on an item. A claim (`true`) makes the local pickup component
    /// react through `Pick()` and clears the local `claimed` flag, so the remote claim wins. A
    /// release (`false`) only clears `otherClaimed` and leaves `claimed` as it is.
    /// </summary>
    public void Claim(int _id, bool _claim)
    {
        if (savedatascript.d.toSaveStuff.ContainsKey(_id))
        {
            if (savedatascript.d.toSaveStuff[_id].P != null)
            {
                if (_claim)
                {
                    savedatascript.d.toSaveStuff[_id].P.Pick();
                }
            }
            savedatascript.d.toSaveStuff[_id].otherClaimed = _claim;
            if (_claim)
            {
                savedatascript.d.toSaveStuff[_id].claimed = false;
            }
        }
    }
    public void VelocityUpd(int _id, Vector3 _velocity, Vector3 _angularVelocity)
    {
        if (savedatascript.d.toSaveStuff.ContainsKey(_id))
        {
            // A locally claimed item keeps its own physics, so remote velocities are ignored for
            // it.
            if (savedatascript.d.toSaveStuff[_id].claimed)
            {
                return;
            }
            Rigidbody rb = savedatascript.d.toSaveStuff[_id].RB;
            if (rb == null)
            {
                // Falls back to a `Rigidbody` on the root when the cached `RB` reference is empty.
                // The result is used only for this call and is not written back to `RB`.
                rb = savedatascript.d.toSaveStuff[_id].GetComponent<Rigidbody>();
            }
            if (rb != null)
            {
                rb.velocity = _velocity;
                rb.angularVelocity = _angularVelocity;
            }
        }
    }
    public void PartConditionUpd(int _id, int _pid, int _state, int _state2, int _state3, int _rtype, float _r, float _g, float _b)
    {
        if (savedatascript.d.toSaveStuff.ContainsKey(_id))
        {
            if (savedatascript.d.toSaveStuff[_id].partconditions != null && savedatascript.d.toSaveStuff[_id].partconditions.Length > 0)
            {
                // `_pid` selects one entry of `partconditions`; an out-of-range value is ignored.
                if (_pid >= 0 && _pid < savedatascript.d.toSaveStuff[_id].partconditions.Length)
                {
                    savedatascript.d.toSaveStuff[_id].partconditions[_pid].state = _state;
                    savedatascript.d.toSaveStuff[_id].partconditions[_pid].state2 = _state2;
                    savedatascript.d.toSaveStuff[_id].partconditions[_pid].state3 = _state3;
                    savedatascript.d.toSaveStuff[_id].partconditions[_pid].color = new Color(_r, _g, _b);
                    savedatascript.d.toSaveStuff[_id].partconditions[_pid].slectedRandomTipus = _rtype;

                    // `setRandom` is raised before `Refresh(false)` so that the refresh runs with
                    // the random type that was just received.
                    savedatascript.d.toSaveStuff[_id].partconditions[_pid].setRandom = true;
                    savedatascript.d.toSaveStuff[_id].partconditions[_pid].Refresh(false);
                    // A received state above 4 also disables `slideOnCollider` on the item.
                    if (savedatascript.d.toSaveStuff[_id].slideOnCollider != null && savedatascript.d.toSaveStuff[_id].partconditions[_pid].state > 4)
                    {
                        savedatascript.d.toSaveStuff[_id].slideOnCollider.Disable();
                    }
                }
            }
        }
    }
    /// <summary>
    /// A coroutine: calling it directly does nothing, so it has to be started with
    /// `StartCoroutine`. It retries while the part, or the item holding the slot, is missing or
    /// locally claimed.
    /// </summary>
    public IEnumerator PartSlotCraft(int _id, int _slotparentid, int _slotid)
    {
        bool done = false;
        int tries = 0;
        while (!done && tries < tryAgains)
        {
            tries++;
            if (savedatascript.d.toSaveStuff.ContainsKey(_id))
            {
                if (!savedatascript.d.toSaveStuff[_id].claimed)
                {
                    if (savedatascript.d.toSaveStuff[_id].part != null)
                    {
                        if (savedatascript.d.toSaveStuff.ContainsKey(_slotparentid))
                        {
                            if (savedatascript.d.toSaveStuff[_slotparentid].partslotscripts != null && savedatascript.d.toSaveStuff[_slotparentid].partslotscripts.Length > 0)
                            {
                                // `done` is set just before `Craft`, so the loop stops after this
                                // attempt. The 0.5 s wait below still runs once more before the
                                // coroutine ends.
                                if (_slotid >= 0 && _slotid < savedatascript.d.toSaveStuff[_slotparentid].partslotscripts.Length)
                                {
                                    done = true;
                                    savedatascript.d.toSaveStuff[_slotparentid].partslotscripts[_slotid].Craft(savedatascript.d.toSaveStuff[_id].part, true);
                                }
                            }
                        }
                    }
                }
            }
            yield return new WaitForSeconds(0.5f);
        }
    }
    /// <summary>
    /// Removes a part from the slot it is mounted in, unless the part is locally claimed. Parts
    /// that are not in a slot are left alone.
    /// </summary>
    public void PartSlotUnCraft(int _id)
    {
        if (savedatascript.d.toSaveStuff.ContainsKey(_id))
        {
            if (savedatascript.d.toSaveStuff[_id].claimed)
            {
                return;
            }
            if (savedatascript.d.toSaveStuff[_id].part != null)
            {
                if (savedatascript.d.toSaveStuff[_id].part.slot != null)
                {
                    savedatascript.d.toSaveStuff[_id].part.slot.UnCraft(true);
                }
            }
        }
    }
    public void UsableUpd(int _id, int _uid, float _xrot, float _yrot, float _slide)
    {
        if (savedatascript.d.toSaveStuff.ContainsKey(_id))
        {
            if (savedatascript.d.toSaveStuff[_id].usables != null && savedatascript.d.toSaveStuff[_id].usables.Length > 0)
            {
                if (_uid >= 0 && _uid < savedatascript.d.toSaveStuff[_id].usables.Length)
                {
                    // The values are passed to `UpdFromMulti` in the order slide, x-rotation,
                    // y-rotation, which differs from this method's parameter order.
                    savedatascript.d.toSaveStuff[_id].usables[_uid].UpdFromMulti(_slide, _xrot, _yrot);
                }
            }
        }
    }
    /// <summary>
    /// The building overload identifies the building by exact equality of its stored position. A
    /// position that matches no building ends the search at `Count`, and nothing is updated.
    /// </summary>
    public void UsableUpd(doublecoord _id, int _uid, float _xrot, float _yrot, float _slide)
    {
        int savedIndex = 0;
        while (savedIndex < savedatascript.d.buildings.Count && (savedatascript.d.buildings[savedIndex].pos.x != _id.x ||
            savedatascript.d.buildings[savedIndex].pos.y != _id.y ||
            savedatascript.d.buildings[savedIndex].pos.z != _id.z))
        {
            savedIndex++;
        }
        if (savedIndex < savedatascript.d.buildings.Count && savedatascript.d.buildings.Count > 0)
        {
            // In buildings, `_uid` indexes the `doors` collection instead of `usables`.
            if (savedatascript.d.buildings[savedIndex].doors != null && _uid >= 0 && _uid < savedatascript.d.buildings[savedIndex].doors.Count())
            {
                savedatascript.d.buildings[savedIndex].doors[_uid].UpdFromMulti(_slide, _xrot, _yrot);
            }
        }
    }
    //machines
    public void FluidUpdate(int itemid, int tankid, List<mainscript.fluidenum> fluidtype, List<float> amounts)
    {
        if (savedatascript.d.toSaveStuff.ContainsKey(itemid))
        {
            if (savedatascript.d.toSaveStuff[itemid].tanks != null && savedatascript.d.toSaveStuff[itemid].tanks.Length > 0)
            {
                if (tankid >= 0 && tankid < savedatascript.d.toSaveStuff[itemid].tanks.Length)
                {
                    // The tank's fluid list is replaced, not merged: it is cleared and then
                    // rebuilt from the pairs that were received.
                    savedatascript.d.toSaveStuff[itemid].tanks[tankid].F.fluids.Clear();
                    // Pairs are read only up to the shorter of the two lists. For example, 3 fluid
                    // types with 2 amounts give 2 fluids.
                    for (int i = 0; i < fluidtype.Count && i < amounts.Count; i++)
                    {
                        savedatascript.d.toSaveStuff[itemid].tanks[tankid].F.fluids.Add(new mainscript.fluid(fluidtype[i], amounts[i]));
                    }
                    // `Upd(true)` is called only after the list is complete, so the tank refreshes
                    // once with the full contents.
                    savedatascript.d.toSaveStuff[itemid].tanks[tankid].Upd(true);
                }
            }
        }
    }
    /// <summary>
    /// Same fluid replacement as the item overload, but for a tank in a building found by exact
    /// position match.
    /// </summary>
    public void FluidUpdate(doublecoord _id, int tankid, List<mainscript.fluidenum> fluidtype, List<float> amounts)
    {
        int savedIndex = 0;
        while (savedIndex < savedatascript.d.buildings.Count && (savedatascript.d.buildings[savedIndex].pos.x != _id.x ||
            savedatascript.d.buildings[savedIndex].pos.y != _id.y ||
            savedatascript.d.buildings[savedIndex].pos.z != _id.z))
        {
            savedIndex++;
        }
        if (savedIndex < savedatascript.d.buildings.Count && savedatascript.d.buildings.Count > 0)
        {
            if (savedatascript.d.buildings[savedIndex].tanks != null)
            {
                if (savedatascript.d.buildings[savedIndex].tanks.Count > 0)
                {
                    if (tankid >= 0 && tankid < savedatascript.d.buildings[savedIndex].tanks.Count)
                    {
                        savedatascript.d.buildings[savedIndex].tanks[tankid].F.fluids.Clear();
                        for (int i = 0; i < fluidtype.Count && i < amounts.Count; i++)
                        {
                            savedatascript.d.buildings[savedIndex].tanks[tankid].F.fluids.Add(new mainscript.fluid(fluidtype[i], amounts[i]));
                        }
                        savedatascript.d.buildings[savedIndex].tanks[tankid].Upd(true);
                    }
                }
            }
        }
    }
    public void TankCapUpdate(int itemid, int capid, float valve)
    {
        if (savedatascript.d.toSaveStuff.ContainsKey(itemid))
        {
            if (savedatascript.d.toSaveStuff[itemid].tanks != null && savedatascript.d.toSaveStuff[itemid].tanks.Length > 0)
            {
                if (capid >= 0 && capid < savedatascript.d.toSaveStuff[itemid].tankcapscripts.Length)
                {
                    // The valve value is stored first, then `UpdCap(false)` applies it.
                    savedatascript.d.toSaveStuff[itemid].tankcapscripts[capid].valve = valve;
                    savedatascript.d.toSaveStuff[itemid].tankcapscripts[capid].UpdCap(false);
                }
            }
        }
    }
    public void TankCapUpdate(doublecoord _id, int capid, float valve)
    {
        int savedIndex = 0;
        while (savedIndex < savedatascript.d.buildings.Count && (savedatascript.d.buildings[savedIndex].pos.x != _id.x ||
            savedatascript.d.buildings[savedIndex].pos.y != _id.y ||
            savedatascript.d.buildings[savedIndex].pos.z != _id.z))
        {
            savedIndex++;
        }
        if (savedIndex < savedatascript.d.buildings.Count && savedatascript.d.buildings.Count > 0)
        {
            // Building valves are indexed by `capid` in the building's `valves` list.
            if (capid >= 0 && capid < savedatascript.d.buildings[savedIndex].valves.Count)
            {
                savedatascript.d.buildings[savedIndex].valves[capid].valve = valve;
                savedatascript.d.buildings[savedIndex].valves[capid].UpdCap(false);
            }
        }
    }
    public void CarUpdate(Steamworks.CSteamID _sid, int carid, float steer, float horn, float gas, float brake, float clutch, float _bikeGas)
    {
        if (savedatascript.d.toSaveStuff.ContainsKey(carid))
        {
            if (savedatascript.d.toSaveStuff[carid].car != null)
            {
                // The sender's Steam ID goes along with the driving inputs so the car can tell
                // which player is controlling it.
                savedatascript.d.toSaveStuff[carid].car.UpdMultiValues(_sid, steer, horn, gas, brake, clutch, _bikeGas);
            }
        }
    }
    public void CarUpdateHandbrake(int carid, float handbrake)
    {
        if (savedatascript.d.toSaveStuff.ContainsKey(carid))
        {
            if (savedatascript.d.toSaveStuff[carid].car != null)
            {
                savedatascript.d.toSaveStuff[carid].car.UpdMultiHandbrake(handbrake);
            }
        }
    }
    public void CarUpdateLamps(int carid, int lamp, int interiorlamp)
    {
    }
    public void CarUpdateGear(int carid, int gear)
    {
        if (savedatascript.d.toSaveStuff.ContainsKey(carid))
        {
            if (savedatascript.d.toSaveStuff[carid].car != null)
            {
                savedatascript.d.toSaveStuff[carid].car.UpdMultiGear(gear);
            }
        }
    }
    public void CarUpdateIgnition(int carid, bool ignition, bool start, float rpm)
    {
        if (savedatascript.d.toSaveStuff.ContainsKey(carid))
        {
            if (savedatascript.d.toSaveStuff[carid].car != null)
            {
                // The ignition flag, starting flag and engine rpm are applied together in one
                // call.
                savedatascript.d.toSaveStuff[carid].car.UpdMultiIgnition(ignition, start, rpm);
            }
        }
    }
    //switchable
    public void UpdFlashlight(int itemid, bool ON, bool[] broken)
    {
        if (savedatascript.d.toSaveStuff.ContainsKey(itemid))
        {
            if (savedatascript.d.toSaveStuff[itemid].flashlight != null)
            {
                savedatascript.d.toSaveStuff[itemid].flashlight.UpdMulti(ON, broken);
            }
        }
    }
    /// <summary>
    /// In buildings, `idinbuilding` indexes the `buttons` list, which takes the same `UpdMulti`
    /// call as a flashlight.
    /// </summary>
    public void UpdFlashlight(doublecoord _id, int idinbuilding, bool ON, bool[] broken)
    {
        int savedIndex = 0;
        while (savedIndex < savedatascript.d.buildings.Count && (savedatascript.d.buildings[savedIndex].pos.x != _id.x ||
        savedatascript.d.buildings[savedIndex].pos.y != _id.y ||
        savedatascript.d.buildings[savedIndex].pos.z != _id.z))
        {
            savedIndex++;
        }
        if (savedIndex < savedatascript.d.buildings.Count && savedatascript.d.buildings.Count > 0)
        {
            if (idinbuilding >= 0 && idinbuilding < savedatascript.d.buildings[savedIndex].buttons.Count)
            {
                savedatascript.d.buildings[savedIndex].buttons[idinbuilding].UpdMulti(ON, broken);
            }
        }
    }
    //busdoor
    public void UpdBus(int _id, bool[] _opened, bool[] _signed)
    {
        if (savedatascript.d.toSaveStuff.ContainsKey(_id))
        {
            if (savedatascript.d.toSaveStuff[_id].busdoorscript != null)
            {
                // `noMultiSync` is raised before any door changes.
                savedatascript.d.toSaveStuff[_id].busdoorscript.noMultiSync = true;

                // Iterates only up to the shortest of the two received arrays and the door array,
                // so length mismatches drop the extra entries.
                for (int i = 0; i < _opened.Length && i < _signed.Length && i < savedatascript.d.toSaveStuff[_id].busdoorscript.doors.Length; i++)
                {
                    // Both change flags are computed before the new values are assigned, so they
                    // compare old against new. They are overwritten for each door, so each
                    // `Refresh` sees the flags for that door only.
                    savedatascript.d.toSaveStuff[_id].busdoorscript.changed2 = savedatascript.d.toSaveStuff[_id].busdoorscript.doors[i].Bopened != _opened[i];
                    savedatascript.d.toSaveStuff[_id].busdoorscript.changed = savedatascript.d.toSaveStuff[_id].busdoorscript.changed2 || savedatascript.d.toSaveStuff[_id].busdoorscript.doors[i].Bsigned != _signed[i];
                    savedatascript.d.toSaveStuff[_id].busdoorscript.doors[i].Bopened = _opened[i];
                    savedatascript.d.toSaveStuff[_id].busdoorscript.doors[i].Bsigned = _signed[i];

                    savedatascript.d.toSaveStuff[_id].busdoorscript.Refresh(savedatascript.d.toSaveStuff[_id].busdoorscript.doors[i]);
                }
            }
        }
    }
    //licenseplate
    public void UpdLicensePlate(int _id, string _text)
    {
        if (savedatascript.d.toSaveStuff.ContainsKey(_id))
        {
            if (savedatascript.d.toSaveStuff[_id].rendszam != null)
            {
                // Stores the text, shows it on the text component, and sets `same` to true.
                savedatascript.d.toSaveStuff[_id].rendszam.S = _text;
                savedatascript.d.toSaveStuff[_id].rendszam.text.text = _text;
                savedatascript.d.toSaveStuff[_id].rendszam.same = true;
            }
        }
    }
    //radio
    public void UpdRadio(int _id, bool _on, float _volume, float _frequency, bool _am)
    {
        if (savedatascript.d.toSaveStuff.ContainsKey(_id))
        {
            if (savedatascript.d.toSaveStuff[_id].radio != null)
            {
                // `TurnRadio` is called only when the on/off state actually changes, so the
                // repeated updates do not toggle it again.
                if (savedatascript.d.toSaveStuff[_id].radio.ON != _on)
                {
                    savedatascript.d.toSaveStuff[_id].radio.TurnRadio(_on);
                }
                savedatascript.d.toSaveStuff[_id].radio.v = _volume;
                savedatascript.d.toSaveStuff[_id].radio.amfm = _am;
                savedatascript.d.toSaveStuff[_id].radio.currentTeker = _frequency;
                // Volume, band and tuning are all written first, and then applied together by
                // `UpdValues(false)`.
                savedatascript.d.toSaveStuff[_id].radio.UpdValues(false);
            }
        }
    }
    //random
    public void UpdRndType(int _id, int _rid, int _type)
    {
        if (savedatascript.d.toSaveStuff.ContainsKey(_id))
        {
            if (savedatascript.d.toSaveStuff[_id].randoms != null)
            {
                if (_rid >= 0 && _rid < savedatascript.d.toSaveStuff[_id].randoms.Length)
                {
                    // Sets the selected random type for entry `_rid`, then lets that entry refresh
                    // itself.
                    savedatascript.d.toSaveStuff[_id].randoms[_rid].rtipus = _type;
                    savedatascript.d.toSaveStuff[_id].randoms[_rid].Refresh();
                }
            }
        }
    }
    //food
    public void UpdFood(int _id, int _index, float _hp, bool _ateOnce)
    {
        if (savedatascript.d.toSaveStuff.ContainsKey(_id))
        {
            if (savedatascript.d.toSaveStuff[_id].food != null)
            {
                savedatascript.d.toSaveStuff[_id].food.index = _index;
                savedatascript.d.toSaveStuff[_id].food.hp = _hp;
                savedatascript.d.toSaveStuff[_id].food.ateOnce = _ateOnce;
                // `index`, `hp` and `ateOnce` are written first, then `UpdParts(false)` is called
                // to apply them.
                savedatascript.d.toSaveStuff[_id].food.UpdParts(false);
            }
        }
    }
    //inventory
    public void UpdInventory(Steamworks.CSteamID _sid, int _id, bool _stored, bool _equipped, bool _pickedup)
    {
        // Applies another player's stored, equipped and picked-up flags for an item, then
        // re-parents it to that player.
        if (savedatascript.d.toSaveStuff.ContainsKey(_id))
        {
            // Returns early, with no flags changed, when `HasNoAttachment()` is false.
            if (!savedatascript.d.toSaveStuff[_id].HasNoAttachment()) { return; }
            savedatascript.d.toSaveStuff[_id].mpstored = _stored;
            savedatascript.d.toSaveStuff[_id].mpequipped = _equipped;
            savedatascript.d.toSaveStuff[_id].mppickedup = _pickedup;
            if (savedatascript.d.toSaveStuff[_id].P != null)
            {
                savedatascript.d.toSaveStuff[_id].P.mpPickedup = _pickedup;
                // If a remote player has picked up an item that the local player is holding, the
                // local player lets go of it first, either from the right hand, through a general
                // drop, or both.
                if (_pickedup)
                {
                    if (savedatascript.d.toSaveStuff[_id].P.inRightHand)
                    {
                        mainscript.M.player.RightHandRelease();
                    }
                    if (savedatascript.d.toSaveStuff[_id].P.pickedUp)
                    {
                        mainscript.M.player.Drop();
                    }
                }
            }

            UpdItemParent(_sid, savedatascript.d.toSaveStuff[_id]);
        }
    }
    /// <summary>
    /// Shows or hides an item and attaches it to a player's hand according to its mp flags. `_sid`
    /// selects the player whose hand it goes into.
    /// </summary>
    public void UpdItemParent(Steamworks.CSteamID _sid, tosaveitemscript _tosave)
    {
        // The item is hidden only when it is stored and not equipped. For example, stored=true and
        // equipped=false hides it, while stored=true and equipped=true keeps it visible.
        _tosave.gameObject.SetActive(!_tosave.mpstored || _tosave.mpequipped);
        if (_tosave.gameObject.activeSelf)
        {
            // Collisions between the visible item and every synced player are turned back on
            // first. The holder's collisions are then turned off below, so only the player holding
            // the item passes through it.
            for (int i = 0; i < sns.s.syncplayer.players.Count; i++)
            {
                sns.s.syncplayer.players[i].mpscript.IgnoreCollision(_tosave.transform, false);
            }
        }
        if (_tosave.mpequipped || _tosave.mppickedup)
        {
            snTempPlayerSync.player pl = sns.s.syncplayer.GetPlayerBySteamID(_sid);
            if (pl != null)
            {
                pl.mpscript.IgnoreCollision(_tosave.transform, true);
            }
            snTempPlayerSync.player mpPl = sns.s.syncplayer.GetPlayerBySteamID(_sid);
            if (mpPl != null)
            {
                // The item follows the holder's hand and has gravity turned off so it does not
                // fall out.
                _tosave.transform.parent = mpPl.mpscript.handParent;
            }

            if (_tosave.P.RB == null) { _tosave.P.RB = _tosave.P.GetComponent<Rigidbody>(); }
            if (_tosave.P.RB != null) { _tosave.P.RB.useGravity = false; }
        }
        else
        {
            // When the item is not held, it is detached from any hand. Gravity is on unless the
            // local player's pickup still has it.
            _tosave.transform.parent = null;
            if (_tosave.P != null)
            {
                if (_tosave.P.RB == null) { _tosave.P.RB = _tosave.P.GetComponent<Rigidbody>(); }
                if (_tosave.P.RB != null) { _tosave.P.RB.useGravity = !_tosave.P.pickedUp; }
            }            
        }
    }
    //attachable
    public IEnumerator UpdAttachable(int _id, bool _attach, bool _hasColliderOrTarget, bool _colliderOrTarget, int _colliderOrTargetId, int _attachedID, Vector3 _pos)
    {
        bool done = false;
        int tries = 0;
        while (!done && tries < tryAgains)
        {
            tries++;
            if (savedatascript.d.toSaveStuff.ContainsKey(_id))
            {
                if (savedatascript.d.toSaveStuff[_id].attachable != null)
                {
                    if (_attach)
                    {
                        // An item that is already attached is detached first, so `Load` always
                        // starts from a detached state.
                        if (savedatascript.d.toSaveStuff[_id].attachable.attached)
                        {
                            done = true;
                            // `dontSendMulti` is set before each `Detach` or `Load`, so the remote
                            // change is applied locally without being sent out again.
                            savedatascript.d.toSaveStuff[_id].attachable.dontSendMulti = true;
                            savedatascript.d.toSaveStuff[_id].attachable.Detach();
                        }

                        savedatascript.d.toSaveStuff[_id].attachable.dontSendMulti = true;
                        savedatascript.d.toSaveStuff[_id].attachable.hasColliderOrTarget = _hasColliderOrTarget;
                        savedatascript.d.toSaveStuff[_id].attachable.colliderOrTarget = _colliderOrTarget;
                        savedatascript.d.toSaveStuff[_id].attachable.colliderOrTargetId = _colliderOrTargetId;
                        // The target item is linked only if it is present; otherwise `Load` runs
                        // with whatever `targetTosave` the item already had.
                        if (savedatascript.d.toSaveStuff.ContainsKey(_attachedID))
                        {
                            savedatascript.d.toSaveStuff[_id].attachable.targetTosave = savedatascript.d.toSaveStuff[_attachedID];
                        }
                        done = true;
                        savedatascript.d.toSaveStuff[_id].attachable.Load(_pos);
                    }
                    else
                    {
                        if (savedatascript.d.toSaveStuff[_id].attachable.attached)
                        {
                            done = true;
                            savedatascript.d.toSaveStuff[_id].attachable.dontSendMulti = true;
                            savedatascript.d.toSaveStuff[_id].attachable.Detach();
                        }
                    }                    
                }
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

}
