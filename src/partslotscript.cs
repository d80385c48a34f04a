/*
 * Manages a mount point that a partscript can be attached to and detached from. One frame after
 * Start, SpawnPart may create a part from the item database, chosen either as a fixed id or by
 * weighted random draw, and then FStart mounts whatever part is assigned. Craft parents the part
 * under T, stores and removes its Rigidbody, and refreshes mass. UnCraft reverses this and
 * rebuilds the Rigidbody. CanCraft decides which parts fit by comparing string type lists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class partslotscript : MonoBehaviour
{
    /// <summary>
    /// When set, UnCraft places the released part at T's position plus VfixDt, overriding any DT
    /// position.
    /// </summary>
    public bool fixDt;
    public Vector3 VfixDt;
    /// <summary>
    /// When set, UnCraft gives the released part the absolute world rotation VfixDtR, overriding
    /// DT's rotation.
    /// </summary>
    public bool fixDtR;
    public Vector3 VfixDtR;
    public int id;
    public tosaveitemscript tosaveitem;
    public pickupable pick;
    public bool cantCraft;
    public bool cantUnCraft;
    /// <summary>
    /// Active while a part is mounted and inactive while the slot is empty; inverse flips both
    /// states.
    /// </summary>
    public GameObject InstalledG;
    public bool inverse;
    public partscript part;
    public Transform T;
    /// <summary>
    /// Optional drop transform: UnCraft copies its position and rotation to the released part, then
    /// applies localRotationAfterMount on top.
    /// </summary>
    public Transform DT;
    public List<mainscript.partstuff> S;
    /// <summary>
    /// Turns off the colliders of the mounted part, and of parts in its own slots, while it is
    /// mounted; Craft and UnCraft also honour this flag on the slot of pick's part.
    /// </summary>
    public bool disableCollidersOnCraft;
    /// <summary>
    /// If either side has an empty maintipus list, the first CanCraft check passes; otherwise the
    /// two lists need a common entry.
    /// </summary>
    public string[] maintipus;
    public string[] tipus;
    public bool debug;

    [System.Serializable]
    public class randomPart
    {
        public int id;
        public float chance;
    }

    public bool enableSpawn;
    public int spawn_def;//If chance fails
    public float spawnChance;//Chance to spawn

    /// <summary>
    /// Probability, from 0 to 1, that a spawned part is drawn from randomParts rather than being
    /// spawn_def.
    /// </summary>
    public float randomChance;

    public int selectedID;

    public randomTypeSelector randomTypeToStart;

    public bool debugprint;

    /// <summary>
    /// Sum of all randomParts chances, computed during SpawnPart as the upper bound of the draw.
    /// </summary>
    private float maxChance;

    public randomPart[] randomParts;

    /// <summary>
    /// Mounts an already assigned part after running its own FStart, or sets InstalledG to the
    /// empty-slot state. T falls back to this object's transform, so this must run before Craft
    /// uses T.
    /// </summary>
    public void FStart()
    {
        if (T == null)
        {
            T = transform;
        }
        if (part != null)
        {
            part.FStart();
            Craft(part);
        }
        else
        {
            if(InstalledG!=null)
                InstalledG.SetActive(inverse);
        }
    }

    void Start()
    {
        StartCoroutine(DoSpawnStart());
    }

    /// <summary>
    /// Waits one frame before spawning, so SpawnPart runs after Start rather than inside it.
    /// </summary>
    IEnumerator DoSpawnStart()
    {
        yield return null;
        SpawnPart();
    }

    public void Craft(partscript p)
    {
        Craft(p, true);
    }
    public void Craft(partscript p, bool a)
    {
        if (InstalledG != null)
        {
            InstalledG.SetActive(!inverse);
        }
        // The Rigidbody's settings are kept in RBs and the component is removed, so the part moves
        // with the slot; UnCraft rebuilds it from RBs.
        if (p.p.RB != null)
        {
            p.p.RBs = new mainscript.RBStore(p.p.RB);
            Destroy(p.p.RB);
        }
        // With a separate pivot T, the pivot goes under the slot and the part's own transform goes
        // under the pivot; otherwise the part's transform is its own pivot.
        if (p.T != null)
        {
            p.T.parent = T;
            p.transform.parent = p.T;
        }
        else
        {
            p.T = p.transform;
            p.transform.parent = T;
        }
        // Zeroing the position and applying the mount rotation puts the pivot exactly on the slot.
        p.T.localPosition = Vector3.zero;
        p.T.localEulerAngles = p.localRotationAfterMount;
        p.p.crafted = true;
        p.slot = this;
        part = p;
        p.Crafted(true);
        p.p.Crafted();
        // The attached part changed, so mass is recomputed on the owning item's massScript, and a
        // car also refreshes its wheel lock size.
        tosaveitem.GetComponent<massScript>().Upd();
        if (tosaveitem.car != null)
        {
            tosaveitem.car.UpdWheelLockSize();
        }
        bool disableColliders = false;
        if (pick != null)
        {
            if (pick.part != null)
            {
                if (pick.part.slot != null)
                {
                    disableColliders = pick.part.slot.disableCollidersOnCraft;
                }
            }
        }
        if (disableCollidersOnCraft || disableColliders)
        {
            foreach (layerScript l in p.p.cols)
            {
                l.GetComponent<Collider>().enabled = false;
            }
            // Colliders of parts mounted one level down, in this part's slots, are switched off
            // too; deeper levels are not visited.
            foreach (partslotscript s in p.p.slots)
            {
                if (s != null)
                {
                    if (s.part != null)
                    {
                        foreach (layerScript l in s.part.p.cols)
                        {
                            l.GetComponent<Collider>().enabled = false;
                        }
                    }
                }
            }
        }
    }

    public bool UnCraft()
    {
        return UnCraft(false);
    }
    /// <summary>
    /// Unmounts the part. Returns false, leaving the part mounted, when a cover is still mounted,
    /// unless falling off. Assumes part is not null.
    /// </summary>
    public bool UnCraft(bool _fallOff)
    {
        // A falling-off removal ignores the cover; a normal one refuses while the cover slot holds
        // a part, and changes nothing.
        if (!_fallOff)
        {
            if (part.cover_CantCraftIfCovered != null)
            {
                if(part.cover_CantCraftIfCovered.part != null)
                    return false;
            }
        }
        if (part != null)
        {
            part.Crafted(false);
        }
        if (_fallOff)
        {
            if (part != null)
            {
                // Stops the fallen part from being mounted again until it has been picked up.
                part.p.dontMountTillPickup = true;
            }
        }
        if (InstalledG != null)
        {
            InstalledG.SetActive(inverse);
        }
        bool disableColliders = false;
        if (pick != null)
        {
            if (pick.part != null)
            {
                if (pick.part.slot != null)
                {
                    disableColliders = pick.part.slot.disableCollidersOnCraft;
                }
            }
        }
        if (disableCollidersOnCraft ||disableColliders)
        {
            foreach (layerScript l in part.p.cols)
            {
                l.GetComponent<Collider>().enabled = true;
            }
            foreach (partslotscript s in part.p.slots)
            {
                if (s != null)
                {
                    if (s.part != null)
                    {
                        foreach (layerScript l in s.part.p.cols)
                        {
                            l.GetComponent<Collider>().enabled = true;
                        }
                    }
                }
            }
        }
        // The part is unparented first, so the position and rotation settings that follow are in
        // world space. When DT, fixDt and fixDtR are all set, fixDt replaces DT's position and
        // fixDtR replaces DT's rotation.
        part.T.parent = null;
        if (DT != null)
        {
            part.T.position = DT.position;
            part.T.rotation = DT.rotation;
            part.T.Rotate(part.localRotationAfterMount);
        }
        if (fixDt)
        {
            part.T.position = T.position + VfixDt;
        }
        if (fixDtR)
        {
            part.T.eulerAngles = VfixDtR;
        }
        // Restores the pivot arrangement Craft changed: the part's transform becomes the root
        // again and T becomes its child.
        if (part.T != part.transform)
        {
            part.transform.parent = null;
            part.T.parent = part.transform;
        }
        // Rebuilds the Rigidbody from the settings stored at Craft time.
        part.p.RB = part.p.RBs.AddRB(part.p.gameObject);
        part.p.crafted = false;
        part.p.resetLayer();
        part.slot = null;
        part.p.Crafted();
        // Cleared last because every earlier step reads part.
        part = null;
        tosaveitem.GetComponent<massScript>().Upd();
        if (tosaveitem.car != null)
        {
            tosaveitem.car.UpdWheelLockSize();
        }
        return true;
    }

    /// <summary>
    /// Rejects any part while the slot is occupied. After the maintipus check, the first shared
    /// tipus entry decides: true unless the candidate's cover slot holds a part. An empty tipus
    /// list on either side gives false. Example: slot tipus {a, b}, part tipus {b} and no cover
    /// gives true.
    /// </summary>
    public bool CanCraft(partscript PP)
    {
        if (part != null)
        {
            return false;
        }
        bool ok = false;
        if (maintipus.Length < 1|| PP.maintipus.Length < 1)
        {
            ok = true;
        }
        else
        {
            foreach (string m1 in maintipus)
            {
                foreach (string m2 in PP.maintipus)
                {
                    if (m1 == m2)
                    {
                        ok = true;
                    }
                }
            }
        }
        if (ok)
        {
            foreach (string m1 in tipus)
            {
                foreach (string m2 in PP.tipus)
                {
                    if (m1 == m2)
                    {
                        if (PP.cover_CantCraftIfCovered == null)
                        {
                            return true;
                        }
                        else
                        {
                            if (PP.cover_CantCraftIfCovered.part == null)
                            {
                                return true;
                            }
                        }
                        return false;
                    }
                }
            }
        }
        return false;
    }

    //Spawn one of random parts or use default ID
    public void SpawnPart()
    {
        if (debugprint)
        {
            Debug.Log("partslotscript.SpawnPart()", gameObject);
        }
        // Runs the type selector's setup first and, if a part is already assigned, sets up that
        // part's save data too.
        if (randomTypeToStart != null)
        {
            randomTypeToStart.FStart();
            if (part != null)
            {
                part.tosaveitem.FStart();
            }
        }
        if (enableSpawn && part == null)
        {
            // spawnChance gates any spawn at all; when it fails, the slot stays empty unless a
            // part was already set.
            if (Random.Range(0f, 1f) < spawnChance)
            {
                if (Random.Range(0f, 1f) < randomChance)
                {
                    // The chances are overwritten in place with running totals, then a value in
                    // [0, maxChance] picks the first entry whose total reaches it. Example:
                    // chances 1 and 3 become 1 and 4, and a draw of 2.5 selects the second id.
                    maxChance = 0;
                    for (int r = 0; r < randomParts.Length; r++)
                    {
                        maxChance += randomParts[r].chance;
                        randomParts[r].chance = maxChance;
                    }
                    float rnd = Random.Range(0f, maxChance);
                    for (int r = 0; r < randomParts.Length; r++)
                    {
                        if (rnd <= randomParts[r].chance)
                        {
                            selectedID = randomParts[r].id;
                            break;
                        }
                    }
                }
                else
                {
                    selectedID = spawn_def;
                }
                // Looks up the prefab for selectedID in the item database and creates it; FStart
                // below mounts it.
                GameObject thisPart = Instantiate(itemdatabase.d.ReturnItem(0, selectedID));
                part = thisPart.GetComponent<partscript>();
                if (part != null)
                    part.tosaveitem.FStart();
            }
        }
        // Mounts whatever part is now assigned, or sets the empty-slot state.
        FStart();
    }
}
