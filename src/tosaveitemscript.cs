/*
 * Keeps a world item registered for saving, tracks whether it is buried, and sends its state to
 * other players in multiplayer. Start runs FInit and, when manualStart is set, FStart, which
 * registers the item with savedatascript.d and starts the items in its part slots in turn. FStart
 * then gives every child component its index through IDForMulti and schedules a full SyncAll. In
 * multiplayer, state is only sent while this side is the server or holds the claim and nobody else
 * has claimed it. OnDestroy takes the item out of toSaveStuff and either keeps it as far stuff or
 * removes it for good.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.Rendering;

/// <summary>
/// Most references below are set ahead of time; only RB, P, useThisForDistance and outline are
/// filled in by this class when left null.
/// </summary>
public class tosaveitemscript : MonoBehaviour
{
    /// <summary>
    /// Read once in FStart(): scaleDestroyOnStart always adds a scaleDestroyScript, while this flag
    /// adds one only when the reduced gibs setting is on.
    /// </summary>
    public bool scaleDestroyOnStartIfReducedGibs = false;
    public bool scaleDestroyOnStart = false;

    /// <summary>
    /// Set only by Bury and UnBury; if it is true when FInit runs, the rigidbody is made kinematic
    /// straight away.
    /// </summary>
    public bool buried = false;
    /// <summary>
    /// Time.time of the last UnBury that ended a buried state; IsRecentlyUnburied compares against
    /// it.
    /// </summary>
    public float unburiedTime;
    /// <summary>
    /// Lets UpdBuried act at most once per frame.
    /// </summary>
    private float buryLastUpdTime;
    /// <summary>
    /// Working values for IsBuriedRay, overwritten on every call and not kept between calls.
    /// </summary>
    private Collider[] buryRayCols;
    private float buryLowestPointOfObj;
    private float buryCurrentPoint;
    private bool buryHitSame;
    private Collider buryLowestCol;
    private RaycastHit[] buryhit;
    private tosaveitemscript hitTosave;

    /// <summary>
    /// Awake detaches the item from its parent unless this is set or category is 1.
    /// </summary>
    public bool dontUnparent = false;
    /// <summary>
    /// Set through DoClaim; while true, or while this side is the server, the item sends its own
    /// position and craft events.
    /// </summary>
    public bool claimed = false;
    // pickuped in claim script - coroutine
    // equip - equipped - mirrorhadnle - weapon script - weaponbase
    // stored - weaponbase
    public bool mppickedup = false;
    public bool mpequipped = false;
    public bool mpstored = false;
    /// <summary>
    /// Cleared whenever this side claims; while true, MultiUpd, MorePosUpd, Crafted and UnCrafted
    /// send nothing.
    /// </summary>
    public bool otherClaimed = false; // ha valaki claimolta, de azt leéri, akkor claim jobboldali kattintás

    /// <summary>
    /// Start calls FStart() only when this is set; otherwise FStart has to be called from
    /// elsewhere.
    /// </summary>
    public bool manualStart = false;
    /// <summary>
    /// Defaults to this transform in FInit; its position and euler angles are what ForcePosUpd
    /// sends.
    /// </summary>
    public Transform useThisForDistance;

    /// <summary>
    /// Key used to remove the entry from savedatascript.d.toSaveStuff on destroy, and the id given
    /// to usables, tanks, tank caps, the car and the flashlight for network messages.
    /// </summary>
    public int idInSave; //online save
    /// <summary>
    /// id and category are sent with position updates and used to look up the prefab for
    /// ragdollPos.
    /// </summary>
    public int id;
    public int category;

    /// <summary>
    /// Picks the OnDestroy branch: false keeps the item as far stuff, true removes it from the
    /// chunk and, on the server, from every client. When it is set, PreDestroy also unstores the
    /// physlocks.
    /// </summary>
    public bool removeFromMemory;

    /// <summary>
    /// Both RandomSpawned overloads reroll the fluid of every tank in this array.
    /// </summary>
    public tankscript[] randomizetanks;

    /// <summary>
    /// Guards both FStart overloads so they run only once, and OnDestroy does save bookkeeping only
    /// when this is set.
    /// </summary>
    public bool started = false;
    public bool loaded = false;
    public bool fixStackoverflow = false;

    public Vector3 startPos;

    public Rigidbody RB;
    public pickupable P;
    public partconditionscript[] partconditions;
    public ammoscript ammo;
    public weaponscript weapon;
    /// <summary>
    /// IDForMulti and FStart loop over usables, tanks, tankcapscripts, partslotscripts,
    /// mirrorsStart and physlocks with no null check, so these must be arrays or lists, possibly
    /// empty, before FStart runs.
    /// </summary>
    public tankscript[] tanks;
    public tankcapscript[] tankcapscripts;
    public partslotscript[] partslotscripts;
    public partscript part;
    public usablescript[] usables;
    public radioscript radio;
    public meterscript meter;
    public carscript car;
    public enginescript engine;
    public flashlightscript flashlight;
    public attachablescript attachable;
    public attachTargetscript[] attachTargets;
    public attachgripscript attachgrip;
    public seatscript[] seats;
    public nyulscript nyul;
    public ragdollchildpos ragdollPos;
    public buildingscript building;
    public busdoorscripts busdoorscript;
    public colorscript[] colors;
    public objSlideOnColliderScript slideOnCollider;
    public rendszamscript rendszam;
    public randomTypeSelector[] randoms;
    public door_rot[] door_rots;
    public ginlampscript ginlamp;
    public wearable wear;
    public ediblescript food;
    public playermodeloutfitscript outfit;
    public randomScaleScript[] randomScales;
    public thumbleweedScript thumbleweed;
    public newAiScript npc;
    public paintingScript painting;
    public List<mirrorscript> mirrorsStart;
    public List<interiorLightScript> interiorLights;
    public spawnInBoxScript spawnBox;
    public mountStuff[] physlocks;

    public bool debugprint = false; 

    /// <summary>
    /// Last position and rotation captured by ForcePosUpd.
    /// </summary>
    public Vector3 syncLastPos;
    public Vector3 syncLastRot;

    /// <summary>
    /// Stops a second delayed release from being queued while one is still waiting.
    /// </summary>
    bool unClaimCoroutineStarted = false;

    /// <summary>
    /// Added in OutlineOn the first time the item needs an outline.
    /// </summary>
    public Outline outline;

    public void PreLoadStuff()
    {
        // Raises the "preLoadStuff" mod event with this item as the sender.
        mainscript.CallModEvent(this, "preLoadStuff");
    }

    /// <summary>
    /// Making the rigidbody kinematic keeps physics from moving a buried item. The outline is
    /// refreshed so the buried dev colours apply.
    /// </summary>
    public void Bury()
    {
        if (RB == null)
        {
            RB = GetComponent<Rigidbody>();
        }
        if (RB != null)
        {
            RB.isKinematic = true;
        }
        buried = true;
        UpdOutline();
    }

    public void UnBury()
    {
        // The time is stamped only when the item really was buried, so calling UnBury on an item
        // that is not buried does not restart the one-second window.
        if (buried)
        {
            unburiedTime = Time.time;
        }
        if (RB == null)
        {
            RB = GetComponent<Rigidbody>();
        }
        if (RB != null)
        {
            RB.isKinematic = false;
        }
        buried = false;
        UpdOutline();
    }

    public bool IsRecentlyUnburied()
    {
        // Example: unburied at Time.time 10, this returns true until 11.
        return Time.time < unburiedTime + 1f;
    }

    public void UpdBuried(float _shovelSpeed)
    {
        // A second call in the same frame finds less than deltaTime since the last one and
        // returns, so several callers in one frame raise the item only once.
        if(Time.time - buryLastUpdTime < Time.deltaTime)
        {
            return;
        }
        buryLastUpdTime = Time.time;

        // Raises the item by shovel speed times frame time; at speed 0.5 and 0.02 s per frame it
        // rises 0.01 units. The ray check then unburies it once its bottom has cleared the ground.
        transform.position += Vector3.up * Time.deltaTime * _shovelSpeed;
        IsBuriedRay();
    }

    /// <summary>
    /// A buried item whose rigidbody is no longer kinematic is treated as unburied and set so;
    /// otherwise the ray check decides.
    /// </summary>
    public bool IsBuried()
    {
        if (buried)
        {
            if (RB == null)
            {
                RB = GetComponent<Rigidbody>();
            }
            if (RB != null)
            {
                if (!RB.isKinematic)
                {
                    UnBury();
                    return false;
                }
            }
            return IsBuriedRay();
        }
        return false;
    }

    /// <summary>
    /// Checks whether the item's lowest point is still under whatever lies beneath it, and calls
    /// UnBury when it is not. Returns true only when no foreign surface is found below the item's
    /// bottom.
    /// </summary>
    public bool IsBuriedRay()
    {
        buryhit = Physics.RaycastAll(transform.position, Vector3.down, Mathf.Infinity);
        // Sorting nearest first means the first hit that qualifies is the closest surface under
        // the pivot.
        buryhit = buryhit.OrderBy(x => x.distance).ToArray();

        // The item's lowest point is the smallest y of each solid collider's closest point to a
        // spot 10000 units below. Disabled colliders, triggers, wheel colliders and layer 9 are
        // skipped.
        buryRayCols = GetComponentsInChildren<Collider>();
        buryLowestPointOfObj = float.MaxValue;
        foreach (Collider c in buryRayCols)
        {
            if (c.enabled && !c.isTrigger && c.gameObject.layer != 9 && c.GetComponent<WheelCollider>() == null)
            {
                buryCurrentPoint = c.ClosestPoint(transform.position + Vector3.down * 10000f).y;
                if (buryCurrentPoint < buryLowestPointOfObj)
                {
                    buryLowestPointOfObj = buryCurrentPoint;
                    buryLowestCol = c;
                }
            }
        }

        // Hits on the item's own colliders and on anything under an fpscontroller are ignored. Any
        // other hit whose point lies lower than the item's bottom means the item sits above the
        // surface, unless that surface is another buried item.
        foreach (RaycastHit r in buryhit)
        {
            buryHitSame = false;
            foreach (Collider c in buryRayCols)
            {
                if (r.collider == c)
                {
                    buryHitSame = true;
                    break;
                }
            }
            if (!buryHitSame)
            {
                if (r.collider.GetComponentInParent<fpscontroller>() == null)
                {
                    // Example: bottom at y -0.3 and terrain hit at y 0 keeps the item buried; once
                    // the bottom reaches y 0.1, the same hit is lower and the item is unburied.
                    // With no qualifying colliders the lowest point stays float.MaxValue, so any
                    // foreign hit unburies it.
                    if (r.point.y < buryLowestPointOfObj)
                    {
                        hitTosave = r.transform.GetComponent<tosaveitemscript>();
                        if (hitTosave == null || (hitTosave != null && !hitTosave.buried))
                        {
                            UnBury();
                            return false;
                        }
                    }
                }
            }
        }

        return true;
    }


    void Awake()
    {
        // The item must be added to the parent's childmoverscript list before it is detached
        // below, because after that the parent is gone.
        if (transform.parent != null && transform.parent.GetComponent<childmoverscript>() != null)
        {
            transform.parent.GetComponent<childmoverscript>().childs.Add(transform);
        }
        if (category != 1 && !dontUnparent) transform.parent = null;
    }

    private void Start()
    {
        // The position is taken before FInit and FStart run, so it is the position the item was
        // placed at.
        startPos = transform.position;

        FInit();
        if(manualStart)
        {
            FStart();
        }
    }

    /// <summary>
    /// Safe to call many times: it only fills in references that are still null. Start and both
    /// FStart overloads call it.
    /// </summary>
    public void FInit()
    {
        if (RB == null)
        {
            RB = GetComponent<Rigidbody>();
        }
        if (RB != null && buried)
        {
            RB.isKinematic = true; // csak simán eltuszol, szóval eleve kinematikusan kell lennie
        }
        if (P == null)
        {
            P = GetComponent<pickupable>(); // erőforrásral kapni ezt is az indítást lassítja
        }
        if (useThisForDistance == null)
        {
            useThisForDistance = transform;
        }
    }

    /// <summary>
    /// Keyed start: it registers with savedatascript.d under _key and removes the item from its
    /// chunk. Parts in its slots get the plain FStart(). Unlike FStart(), it does no ragdoll prefab
    /// lookup, delayed sync, scaling, painting or spawn box start.
    /// </summary>
    public void FStart(int _key)
    {
        if (started)
        {
            return;
        }
        if (debugprint)
        {
            Debug.Log(gameObject.name + " tosaveitemscript.FStart()", gameObject);
        }

        FInit();
       

        savedatascript.d.AddNew(this, _key);

        savedatascript.d.RemoveFromChunk(this);

        // started is set before the slotted parts are started, so any path that comes back to this
        // item returns early.
        started = true;
        foreach (partslotscript l in partslotscripts)
        {
            if (l.part != null)
            {
                l.part.tosaveitem.FStart();
            }
        }

        IDForMulti();
    }

    /// <summary>
    /// Full start: it registers the item, starts slotted parts, assigns network ids, then queues a
    /// delayed full sync before the per-feature starts.
    /// </summary>
    public void FStart()
    {
        if (started)
        {
            return;
        }
        FInit();

        savedatascript.d.AddNew(this);
        
        started = true;
        foreach (partslotscript l in partslotscripts)
        {
            if (l != null)
            if (l.part != null)
            {
                l.part.tosaveitem.FStart();
            }
        }
        if (ragdollPos != null)
        {
            // Gives the ragdoll the database prefab matching this item's category and id.
            ragdollPos.prefab = itemdatabase.d.ReturnItem(category, id);
        }
        IDForMulti();

        DelaySendAll();

        if (randomScales != null)
        {
            for (int i = 0; i < randomScales.Length; i++)
            {
                randomScales[i].FStart();
            }
        }

        if(painting != null)
        {
            painting.FStart();
        }

        if(spawnBox != null)
        {
            spawnBox.FStart();
        }

        // Adds the scale-destroy component only at start; changing the settings later does not add
        // or remove it.
        if (scaleDestroyOnStart || (scaleDestroyOnStartIfReducedGibs && settingsscript.s.S.BReducedGibs))
        {
            gameObject.AddComponent<scaleDestroyScript>();
        }
    }

    /// <summary>
    /// Sends the full state only in multiplayer. Coroutines cannot run on an inactive object, so an
    /// inactive item calls SyncAll at once, and SyncAll returns immediately for an inactive object.
    /// </summary>
    void DelaySendAll()
    {
        if (mainscript.M.multi)
        {
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(DoDelaySendAll());
            }
            else
            {
                SyncAll();
            }
        }
    }

    IEnumerator DoDelaySendAll()
    {
        yield return new WaitForSeconds(1f);
        // Checks again after the one-second wait, because multiplayer may have ended in the
        // meantime.
        if (mainscript.M.multi)
        {
            SyncAll();
        }
    }

    /// <summary>
    /// Each child component gets this item's idInSave and its position in its own array, so network
    /// messages address it as the pair (idInSave, index). Reordering these arrays changes the ids.
    /// </summary>
    public void IDForMulti()
    {
        if (radio != null)
        {
            radio.tosave = this;
        }

        if (randoms != null)
        {
            for (int i = 0; i < randoms.Length; i++)
            {
                randoms[i].tosave = this;
                randoms[i].inTosaveId = i;
            }
        }

        if (seats != null)
        {
            for (int i = 0; i < seats.Length; i++)
            {
                seats[i].seatID = i;
            }
        }

        if(rendszam != null)
        {
            rendszam.tosave = this;
        }

        for(int i = 0; i < usables.Length; i++)
        {
            usables[i].tosaveid = idInSave;
            usables[i].usableid = i;
            usables[i].setid = true;
        }

        for(int i = 0; i < tanks.Length; i++)
        {
            tanks[i].SetTankId(idInSave, i);
        }

        for(int i = 0; i < tankcapscripts.Length; i++)
        {
            tankcapscripts[i].SetTankCapId(idInSave, i);
        }

        if (car != null)
        {
            car.carid = idInSave;
            car.setid = true;
        }

        if(flashlight != null)
        {
            flashlight.SetId(idInSave);
        }

        if (colors != null)
        {
            for(int i = 0; i < colors.Length; i++)
            {
                colors[i].tosave = this;
                colors[i].idInTosave = i;
            }
        }

        if (ammo != null)
        {
            ammo.tosave = this;
        }

        for(int i = 0; i < mirrorsStart.Count; i++)
        {
            mirrorsStart[i].FStart();
        }

        for (int i = 0; i < physlocks.Length; i++)
        {
            physlocks[i].id = i;
            physlocks[i].FStart();
        }

        // If the outline was already on, it is turned off and set again half a second later
        // through UpdOutline2, but only while this component is enabled.
        UpdOutline();

        if (enabled && outline != null)
        {
            if (outline.enabled)
            {
                StartCoroutine(UpdOutline2());
            }
        }
    }

    /// <summary>
    /// Only items being removed for good unstore what their physlocks hold.
    /// </summary>
    public void PreDestroy()
    {
        if (removeFromMemory)
        {
            foreach(mountStuff m in physlocks)
            {
                m.Unstore();
            }
        }
    }

    /// <summary>
    /// Only items that finished FStart take part. The item leaves toSaveStuff first and is then
    /// either kept as far stuff or dropped.
    /// </summary>
    void OnDestroy()
    {
        if (started)
        {
            if (savedatascript.d.toSaveStuff.ContainsKey(idInSave))
            {
                savedatascript.d.toSaveStuff.Remove(idInSave);
            }
            if (thumbleweed != null)
            {
                // A tumbleweed that fails CheckWalls is removed for good instead of being kept.
                if (!thumbleweed.CheckWalls()) removeFromMemory = true;
            }
            if (!removeFromMemory)
            {
                savedatascript.d.AddToFarStuff(this);
            }
            else
            {
                // Only the server tells clients to remove the item; every side removes it from its
                // chunk.
                if (sns.s.lobby.isServer) sns.s.SRemoveItem(idInSave);
                savedatascript.d.RemoveFromChunk(this);
            }
        }
    }

    public bool HasNoAttachment()
    {
        // && binds before ||, so this is false when the item sits in a part slot or its attachable
        // is attached.
        return !(part != null && part.slot != null || attachable != null && attachable.attached);
    }

    public void Refresh()
    {
        if(attachable != null)
        {
            attachable.Refresh();
        }
    }

    /// <summary>
    /// Sends position only when this side is the server or holds the claim and nobody else has
    /// claimed it. Cars and picked-up items also get the extra sends from MorePosUpd.
    /// </summary>
    public void MultiUpd()
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        if (sns.s.lobby.isServer || claimed)
        {
            if (!otherClaimed)
            {
                ForcePosUpd(false);

                if (car != null || (P != null && P.pickedUp))
                {
                    if(gameObject.activeInHierarchy)
                    StartCoroutine(MorePosUpd());
                }
            }
        }
    }

    public void StartUpd()
    {
    }

    /// <summary>
    /// Position is sent only for unparented items, when forced, or when P reports inRightHand.
    /// Velocity goes out whenever there is a rigidbody, but as zero while P reports pickedUp.
    /// </summary>
    public void ForcePosUpd(bool sendPosIfHasParent)
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        syncLastPos = useThisForDistance.position;
        syncLastRot = useThisForDistance.eulerAngles;

        if (transform.parent == null || sendPosIfHasParent || (P != null && P.inRightHand))
        {
            sns.s.SItemPosUpd(category, id, idInSave, syncLastPos, syncLastRot);
        }

        if(RB == null)
        {
            RB = GetComponent<Rigidbody>();
        }
        if(RB != null)
        {
            if (P == null || (P != null && !P.pickedUp))
            {
                sns.s.SItemVelocityUpd(idInSave, RB.velocity, RB.angularVelocity);
            }
            else
            {
                sns.s.SItemVelocityUpd(idInSave, Vector3.zero, Vector3.zero);
            }
        }
    }

    /// <summary>
    /// Spreads three extra sends across one check interval: with checkInterval 1 they fall at 0.25,
    /// 0.5 and 0.75 s. It stops as soon as this side loses the right to send.
    /// </summary>
    IEnumerator MorePosUpd()
    {
        int moreCount = 3;
        for (int i = 0; i < moreCount; i++)
        {
            yield return new WaitForSeconds(itemPlaceRemoveScript.checkInterval / ((float)moreCount + 1));
            if (sns.s.lobby.isServer || claimed)
            {
                if (!otherClaimed)
                {
                    ForcePosUpd(false);
                }
                else
                {
                    break;
                }
            }
            else
            {
                break;
            }
        }
    }

    /// <summary>
    /// Does nothing outside multiplayer or when the state would not change. Claiming happens at
    /// once. Releasing waits 0.05 s in a coroutine, or happens at once if the object is inactive
    /// and cannot run one.
    /// </summary>
    public void Claim(bool _claim)
    {
        if (mainscript.M.multi && claimed != _claim)
        {
            if (_claim == false)
            {
                if (!unClaimCoroutineStarted)
                {
                    if (gameObject.activeInHierarchy)
                    {
                        unClaimCoroutineStarted = true;
                        StartCoroutine(unClaim());
                    }
                    else
                    {
                        DoClaim(false);
                    }
                }
            }
            else
            {
                DoClaim(_claim);
            }
        }
    }

    /// <summary>
    /// Before a held claim is given up, a forced position send passes the final position on even
    /// for parented items. Claiming also clears otherClaimed, and the new claim state is always
    /// sent.
    /// </summary>
    public void DoClaim(bool _claim)
    {
        if (claimed)
        {
            if (!_claim)
            {
                ForcePosUpd(true);
            }
        }
        claimed = _claim;
        if (_claim)
        {
            otherClaimed = false;
        }
        sns.s.SClaim(idInSave, _claim);
    }

    IEnumerator unClaim()
    {
        // Realtime wait, so a changed time scale does not stretch the delay. The flag is cleared
        // only after the release has been sent.
        yield return new WaitForSecondsRealtime(0.05f);
        DoClaim(false);
        unClaimCoroutineStarted = false;
    }

    /// <summary>
    /// Sends every synced feature of the item in turn; the inventory sync is sent only when P
    /// allows inventory.
    /// </summary>
    public void SyncAll()
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        ForcePosUpd(true);
        ForceCraftUpd();
        ForceUsableUpd();
        ForcePartConditionUpd();
        ForceTanksUpd();
        ForceTankCapsUpd();
        CarUpdMultiSendAll();
        FlashLightUpd();
        ForceAttachableUpd();
        BusDoorUpd();
        LicensePlateUpd();
        RadioUpd();
        RandomTypesUpd();
        if(P != null)
        {
            if (P.canInventory)
            {
                P.SyncInventory();
            }
        }
        FoodUpd();
        AmmoUpd();
        WeaponUpd();
        ColorUpd();
    }

    /// <summary>
    /// Crafted and UnCrafted use the same rule as MultiUpd for who may send.
    /// </summary>
    public void UnCrafted()
    {
        if (claimed || sns.s.lobby.isServer)
        {
            if (!otherClaimed)
            {
                sns.s.SUnCrafted(idInSave);
            }
        }
    }

    public void Crafted(int slotparentid, int slotid)
    {
        if (claimed || sns.s.lobby.isServer)
        {
            if (!otherClaimed)
            {
                sns.s.SCrafted(idInSave, slotparentid, slotid);
            }
        }
    }

    /// <summary>
    /// Finds this part's slot by its position in the parent item's partslotscripts. Example: slots
    /// [A, B, C] with this part in B sends index 1. If the slot is not found, the loop ends with i
    /// equal to the array length.
    /// </summary>
    public void ForceCraftUpd()
    {
        if(part != null && part.slot != null)
        {
            if(part.slot.tosaveitem.partslotscripts != null && part.slot.tosaveitem.partslotscripts.Length != 0)
            {
                int i = 0;
                while (i < part.slot.tosaveitem.partslotscripts.Length)
                {
                    if (part.slot.tosaveitem.partslotscripts[i] == part.slot) break;
                    i++;
                }
                sns.s.SCrafted(idInSave, part.slot.tosaveitem.idInSave, i);
            }
        }
    }

    public void ForceUsableUpd()
    {
        if (usables != null)
        {
            for(int i = 0; i < usables.Length; i++)
            {
                usables[i].SyncMulti(true);
            }
        }
    }

    public void ForceAttachableUpd()
    {
        if (attachable != null)
        {
            attachable.SendMulti();
        }
    }

    public void ForcePartConditionUpd()
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        if (partconditions != null)
        {
            for(int i = 0; i < partconditions.Length; i++)
            {
                // Each condition is sent by its index with its three states, selected random type
                // and colour channels.
                sns.s.SPartConditionUpd(idInSave, i, partconditions[i].state, partconditions[i].state2, partconditions[i].state3, partconditions[i].slectedRandomTipus, partconditions[i].color.r, partconditions[i].color.g, partconditions[i].color.b);
            }
        }
    }

    public void ForceTanksUpd()
    {
        if (tanks != null)
        {
            for(int i = 0; i < tanks.Length; i++)
            {
                // Sends the fluid list of each tank by its index.
                sns.s.STank(idInSave, i, tanks[i].F.fluids);
            }
        }
    }

    public void ForceTankCapsUpd()
    {
        if(tankcapscripts != null)
        {
            for(int i = 0; i < tankcapscripts.Length; i++)
            {
                // Sends each tank cap's valve value by its index.
                sns.s.STankCap(idInSave, i, tankcapscripts[i].valve);
            }
        }
    }

    public void CarUpdMultiSendAll()
    {
        if(car != null)
        {
            car.UpdMultiSendAll();
        }
    }

    public void FlashLightUpd()
    {
        if(flashlight != null)
        {
            flashlight.SendMulti();
        }
    }

    public void BusDoorUpd()
    {
        if(busdoorscript != null)
        {
            busdoorscript.SendMulti();
        }
    }

    public void LicensePlateUpd()
    {
        if (rendszam != null)
        {
            rendszam.SendMulti();
        }
    }

    public void RandomTypesUpd()
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        if (randoms != null)
        {
            for (int i = 0; i < randoms.Length; i++)
            {
                randoms[i].SendMulti();
            }
        }
    }

    public void RadioUpd()
    {
        if (radio != null)
        {
            radio.SendMulti();
        }
    }

    public void FoodUpd()
    {
        if (food != null)
        {
            food.UpdMulti();
        }
    }

    public void AmmoUpd()
    {
        if (ammo != null)
        {
            ammo.SendAmmoMulti();
        }
    }

    public void WeaponUpd()
    {
        if (weapon != null)
        {
            weapon.SWeapon();
        }
    }

    public void ColorUpd()
    {
        if (colors != null)
        {
            for(int i = 0; i < colors.Length; i++)
            {
                colors[i].SColor();
            }
        }
    }

    /// <summary>
    /// Sets up a freshly spawned item from the spawn table entry _item. Sprayscript items keep
    /// their ammo.
    /// </summary>
    public void RandomSpawned(newRandomStuffSpawnScript.item _item)
    {
        if(ammo != null && GetComponent<sprayscript>() == null)
        {
            // Unity's integer Random.Range leaves out the upper bound, so the ammo falls in [fr1,
            // fr2). Example: fr1 = fr2 = 5 gives 5, which then falls to the item's own ammoRmin to
            // ammoRmax range because the bounds are equal.
            ammo.SetIntAmmo(Random.Range((int)_item.fr1, (int)_item.fr2));
            if(ammo.GetAmmo() > ammo.max || _item.fr1 == _item.fr2)
            {
                if (ammo.floatOrInt)
                {
                    ammo.SetFloatAmmo(Random.Range(ammo.ammoRmin, ammo.ammoRmax));
                }
                else
                {
                    ammo.SetIntAmmo((int)Random.Range(ammo.ammoRmin, ammo.ammoRmax));
                }
            }
        }

        if (partconditions != null) if (partconditions.Length != 0)
        if(partconditions[0] != null)
        {
            partconditions[0].randomStart = true;
            // An entry range of 0..0 keeps the condition's own range, and if that range is also
            // 0..0 it becomes 0..4. Any other entry range replaces it.
            if (_item.ir1 == 0 && _item.ir2 == 0)
            {
                if (partconditions[0].randomMin == 0 && partconditions[0].randomMax == 0)
                {
                    partconditions[0].randomMin = 0;
                    partconditions[0].randomMax = 4;
                }
            }
            else
            {
                partconditions[0].randomMin = _item.ir1;
                partconditions[0].randomMax = _item.ir2;
            }
        }

        if(tanks != null) if(tanks.Length != 0)
            if(tanks[0] != null)
            {
                // Overrides from the entry apply only to tanks without alwaysDefaultFluid. The
                // first tank and its otherTanks are rerolled either way.
                if (!tanks[0].alwaysDefaultFluid)
                {
                    if (_item.overrideFluidAmount)
                    {
                        if (_item.minFluid > 0f)
                        {
                            // A positive minimum fluid sets a negative empty chance.
                            tanks[0].emptyChance = -1f;
                        }
                        tanks[0].minFluid = _item.minFluid;
                        tanks[0].maxFluid = _item.maxFluid;  
                    }

                    if (_item.overrideFluidType)
                    {
                        tanks[0].randomFluids = _item.fluids;
                        tanks[0].noMixedFluids = _item.noMixedFluids;
                    }

                    if (_item.overrideMixChance)
                    {
                        tanks[0].mixChance = _item.mixChance;
                    }
                }

                tanks[0].RandomFluid();
                foreach (tankscript t in tanks[0].otherTanks)
                {
                    t.RandomFluid();
                }
            }

        if(randomizetanks != null)
        {
            foreach(tankscript t in randomizetanks)
            {
                t.RandomFluid();
            }
        }

        if(food != null)
        {
            food.hp = Random.Range(0f, 1f);
            // The index is drawn from [0, parts.Length - 2); for 5 parts that is 0 to 2. The clamp
            // keeps it at 0 or above.
            food.index = Random.Range(0, food.parts.Length - 2);
            if(food.index < 0)
            {
                food.index = 0;
            }
        }
    }

    /// <summary>
    /// Spawn without a table entry: ammo is full, and the condition range defaults to 0..1 if it
    /// was unset.
    /// </summary>
    public void RandomSpawned()
    {
        if (ammo != null && GetComponent<sprayscript>() == null)
        {
            if (ammo.floatOrInt)
            {
                ammo.SetFloatAmmo(ammo.max);
            }
            else
            {
                ammo.SetIntAmmo((int)ammo.max);
            }
        }

        if (partconditions != null) if (partconditions.Length != 0)
                if (partconditions[0] != null)
                {
                    partconditions[0].randomStart = true;
                    if (partconditions[0].randomMin == 0 && partconditions[0].randomMax == 0)
                    {
                        partconditions[0].randomMin = 0;
                        partconditions[0].randomMax = 1;
                    }
                }

        if (tanks != null) if (tanks.Length != 0)
                if (tanks[0] != null)
                {
                    // Engine and coolant-tank items get an empty chance of 1 and all other tanks
                    // 0; mixing is turned off.
                    if (engine != null || GetComponent<coolantTankscript>() != null)
                    {
                        tanks[0].emptyChance = 1f;
                    }
                    else
                    {
                        tanks[0].emptyChance = 0f;
                    }
                    tanks[0].mixChance = 0f;
                    tanks[0].RandomFluid();
                    foreach (tankscript t in tanks[0].otherTanks)
                    {
                        t.RandomFluid();
                    }
                }

        if (randomizetanks != null)
        {
            foreach (tankscript t in randomizetanks)
            {
                t.RandomFluid();
            }
        }
    }


    /// <summary>
    /// Turns the outline off and applies it again half a second after IDForMulti.
    /// </summary>
    IEnumerator UpdOutline2()
    {
        yield return new WaitForSeconds(0.5f);
        OutlineOff();
        UpdOutline();
    }

    public void UpdOutline()
    {
        // Outlines show only while mainscript.M.showDevBacons is on.
        if (mainscript.M.showDevBacons)
        {
            OutlineOn();
        }
        else
        {
            OutlineOff();
        }
    }

    void OutlineOff()
    {
        if(outline != null)
        {
            outline.enabled = false;
        }
    }

    void OutlineOn()
    {
        // Only pickupables and items with npc, nyul or randomFlyer get an outline. Buried settings
        // come first, then weapon or melee, then creatures, then the default.
        if (P == null && npc == null && nyul == null && GetComponent<randomFlyer>() == null) return;

        if(outline == null)
        {
            outline = gameObject.AddComponent<Outline>();
        }

        if (buried)
        {
            outline.OutlineColor = mainscript.M.devBuriedOutlineColor;
            outline.OutlineMode = mainscript.M.devBuriedOutlineMode;
            outline.OutlineWidth = mainscript.M.devBuriedOutlineWidth;
        }
        else
        {
            if (weapon != null || (P != null && P.melee != null))
            {
                outline.OutlineColor = mainscript.M.devWeaponOutlineColor;
                outline.OutlineMode = mainscript.M.devWeaponOutlineMode;
                outline.OutlineWidth = mainscript.M.devWeaponOutlineWidth;
            }
            else
            {
                if (npc != null || nyul != null || GetComponent<randomFlyer>() != null)
                {
                    outline.OutlineColor = mainscript.M.devNpcOutlineColor;
                    outline.OutlineMode = mainscript.M.devNpcOutlineMode;
                    outline.OutlineWidth = mainscript.M.devNpcOutlineWidth;
                }
                else
                {
                    outline.OutlineColor = mainscript.M.devOutlineColor;
                    outline.OutlineMode = mainscript.M.devOutlineMode;
                    outline.OutlineWidth = mainscript.M.devOutlineWidth;
                }
            }
        }

        outline.enabled = true;
    }
}
