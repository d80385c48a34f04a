/*
 * Handles a world item being grabbed, held, stored in the inventory, dropped and mounted into part
 * slots. Pickup clears any physics lock, creating or restoring a Rigidbody if there is none, and
 * sets the body's mass to 1. It also turns off gravity unless dontAffectGravity is set, moves the
 * colliders in cols and cols2 to the picked-up layer and swaps in the slide material. Drop
 * reverses these steps using the constraints saved in FStart and each layerScript's defLayer and
 * dpm. RefreshCrafted switches usable, meter, headlight, wheel and gumi state when the item is
 * mounted or unmounted. FStart must run before Pickup, which calls it if it has not run. In
 * multiplayer, picking up claims the item, dropping unclaims it, and SyncInventory reports its
 * held and stored state.
 */
using System.Collections.Generic;
using UnityEngine;

public class pickupable : MonoBehaviour
{
    /// <summary>
    /// Cleared by UnPhysicsLock; nothing in this class sets it true.
    /// </summary>
    public bool isPhyslocked;
    public int physLockParentID;
    public int physLockID;
    /// <summary>
    /// Suspension presets: UpdWheels(false) applies the def values in FStart and Drop, and
    /// UpdWheels(true) applies the new values in Pickup.
    /// </summary>
    public setsuspensionOnPickup[] setSuspensionOnPickup;
    [System.Serializable]
    public class setsuspensionOnPickup
    {
        public List<WheelCollider> wheels;
        public float defSuspension;
        public float defDamper;
        public float defTarget;
        public float newSuspension;
        public float newDamper;
        public float newTarget;
        /// <summary>
        /// Scratch spring whose three fields are overwritten before each assignment; JointSpring is
        /// a struct, so every wheel receives its own copy.
        /// </summary>
        JointSpring asd;
        /// <summary>
        /// Picks the new or def triple from the flag and writes the same spring to every wheel in
        /// the list; an empty list changes nothing.
        /// </summary>
        public void Upd(bool _pickedup)
        {
            if (_pickedup)
            {
                foreach (WheelCollider w in wheels)
                {
                    asd.spring = newSuspension;
                    asd.damper = newDamper;
                    asd.targetPosition = newTarget;
                    w.suspensionSpring = asd;
                }
            }
            else
            {
                foreach (WheelCollider w in wheels)
                {
                    asd.spring = defSuspension;
                    asd.damper = defDamper;
                    asd.targetPosition = defTarget;
                    w.suspensionSpring = asd;
                }
            }


        }
    }
    /// <summary>
    /// A null preset array is skipped, so items without presets can still call this from Pickup and
    /// Drop.
    /// </summary>
    public void UpdWheels(bool _pickedup)
    {
        if (setSuspensionOnPickup != null)
        {
            foreach (setsuspensionOnPickup p in setSuspensionOnPickup)
            {
                p.Upd(_pickedup);
            }
        }
    }
    public bool mpPickedup;
    public bool dontMountTillPickup;
    public massScript mass;
    public Transform dontDisableWhenStored;
    /// <summary>
    /// Local pose of dontDisableWhenStored, saved in Stored before it is reparented and restored in
    /// UnStored after it returns under this item.
    /// </summary>
    Vector3 dontDisableWhenStoredPos;
    Quaternion dontDisableWhenStoredRot;
    public bool dontMount; public bool dontAffectGravity;
    public bool cantPickup;
    public bool cantPickupWhileMount;
    public Transform disableThisWhenStored;
    /// <summary>
    /// Caches tosave on first use; returns false when cantPickup is set or when the save component
    /// reports the item buried, and items without that component rely on cantPickup alone.
    /// </summary>
    public bool CanPickup()
    {

        if (tosave == null)
            tosave = GetComponent<tosaveitemscript>();
        if (tosave != null)
            return (!cantPickup) && !tosave.IsBuried();
        else
            return !cantPickup;

    }
    /// <summary>
    /// Inventory slot number, with 0 meaning not stored; SyncInventory sends inIninventory != 0, so
    /// a slot of 0 would be reported as not stored.
    /// </summary>
    public int inIninventory;
    public void Stored(int slot)
    {
        inIninventory = slot;
        if (tube != null)
            tube.Store(slot);
        if (dontDisableWhenStored != null)
        {
            // The pose is read here while still relative to this item, because it changes meaning
            // once the parent becomes the player.
            dontDisableWhenStoredPos = dontDisableWhenStored.localPosition;
            dontDisableWhenStoredRot = dontDisableWhenStored.localRotation;
            // Uses m, which FStart assigns, so Stored must not run before FStart.
            dontDisableWhenStored.parent = m.player.transform;
        }
        SyncInventory();
    }
    public void UnStored()
    {
        inIninventory = 0;
        if (tube != null)
            tube.UnStore();
        if (dontDisableWhenStored != null)
        {
            dontDisableWhenStored.parent = this.transform;
            dontDisableWhenStored.localPosition = dontDisableWhenStoredPos;
            dontDisableWhenStored.localRotation = dontDisableWhenStoredRot;
        }
        SyncInventory();
    }
    public bool cantPickupWhileSitting;
    public bool canPickupItself;
    public bool inInterior;
    public Vector3 localPosOnCar;
    public mainscript.RBStore RBs;
    mainscript m;
    public bool fixedInCar;
    public float lastInteriorSensed;
    public int interiorSensedNum;
    public bool doubleHand;
    public Transform LeftHandPos;
    public bool canInventory;
    public Sprite invImg;
    public bool canHoldRightHand;
    public Transform RightHandPos;
    public bool disableRHFix;
    public Vector3 RHP;
    public Vector3 RHR;
    public bool noRot;
    public bool moveWithRot;
    public Transform ScrollPos;
    public bool useRecenter;
    public Vector3 recenterPos;
    public bool useRecenterRot;
    public Vector3 recenterRot;
    public Rigidbody RB;
    public layerScript[] cols;
    public layerScript[] cols2;
    public float collisionSoundM;
    public AudioClip collideSound;

    /// <summary>
    /// Velocity captured by Drop(bool) before mass and constraints are restored; Drop(Vector3)
    /// writes it back before adding its force.
    /// </summary>
    public Vector3 v1;
    /// <summary>
    /// Sends only in multiplayer and only when a save component exists: saved id, whether stored,
    /// whether in the right hand, and whether picked up.
    /// </summary>
    public void SyncInventory()
    {
        if (tosave == null)
            tosave = GetComponent<tosaveitemscript>();
        if (tosave != null)
        {
            if (mainscript.M.multi)
            {
                sns.s.SInventory(tosave.idInSave, inIninventory != 0, inRightHand, pickedUp);
            }
        }
    }
    public partconditionscript condition;

    public tavcsoscript tavcso;
    public flashlightscript lampa;
    public weaponscript weapon;
    public ammoscript ammo;
    public partscript part;
    public usablescript usable;
    public headlightscript headlight;
    public meterscript meter;
    public wheelscript wheel;
    public tankscript tank;
    public attachablescript attach;
    public gumiscript gumi;
    public tubescript tube;
    public radioscript radio;
    public sprayscript spray;
    public drotkefescript drotkefe;
    public spricniscript spricni;
    public computerscript computer;
    public meleeweaponscript melee;
    public ragdollchildpos ragdoll;
    public wearable wear;
    public ediblescript edible;
    public cigiscript cigi;
    public Transform parentBeforeMount;
    public bool disableOnUnCraft;
    public bool DONTdisableUsableOnUnCraft;
    public bool disableOnCraft;
    public float recenterDist;
    /// <summary>
    /// Set by Pickup and cleared by Drop; it pauses interior sensing, sets collision loudness and
    /// decides whether OnDestroy forces a player drop.
    /// </summary>
    public bool pickedUp;
    public bool inRightHand;
    public bool crafted;

    /// <summary>
    /// FStart calls Crafted(false) instead, so the initial refresh does not call usable.Crafted or
    /// usable.UnCrafted.
    /// </summary>
    public void Crafted()
    {
        Crafted(true);
    }
    public void Crafted(bool resetRot)
    {
        RefreshCrafted(crafted, resetRot);
        if (collideSound != null)
        {

            // The clip object is parented to this item so the sound follows it.
            mainscript.PlayClipAtPoint(collideSound, transform.position, 0.25f, true, mainscript.AudioPriorities[4]).transform.parent = transform;
        }
        if (mainscript.M.multi)
        {
            tosaveitemscript t = GetComponent<tosaveitemscript>();
            if (t != null)
            {
                // Only the server or the client that has claimed the item reports the mount state.
                if ((sns.s.lobby.isServer) || t.claimed)
                {
                    if (part != null)
                    {
                        if (crafted)
                        {
                            if (part.slot != null)
                            {
                                // Linear search for the slot's index on the owning item. With
                                // slots [A,B,C] and part.slot == B, slotid becomes 1; if no entry
                                // matches, slotid ends equal to the array length.
                                int slotid = 0;
                                for (; slotid < part.slot.tosaveitem.partslotscripts.Length; slotid++)
                                {
                                    if (part.slot.tosaveitem.partslotscripts[slotid] == part.slot)
                                    {
                                        break;
                                    }
                                }
                                t.Crafted(part.slot.tosaveitem.idInSave, slotid);
                            }
                        }
                        else
                        {
                            // Sent whenever crafted is false, even when the part has no slot.
                            t.UnCrafted();
                        }

                    }
                }
            }
        }
    }
    /// <summary>
    /// Constraints saved in FStart and restored in Drop; if no Rigidbody existed at FStart, this
    /// keeps the default value, None.
    /// </summary>
    public UnityEngine.RigidbodyConstraints RBC;
    public bool started;
    public List<partslotscript> slots;
    public tosaveitemscript tosave;
    setcenterofmass smass;
    /// <summary>
    /// Treats the item as mounted when _crafted is true or its attachable is attached. The
    /// disableOnUnCraft block runs after disableOnCraft, so with both flags set and
    /// DONTdisableUsableOnUnCraft clear, usable ends enabled while mounted and disabled while
    /// loose. meter.nullaz runs whenever the item enters its disabled state.
    /// </summary>
    public void RefreshCrafted(bool _crafted, bool resetRot)
    {
        // Mass is refreshed first, before any other component reacts to the mount change.
        UpdMass();
        if (_crafted || ((attach != null) && (attach.attached)))
        {
            if ((usable != null) && (resetRot))
                usable.Crafted();
            if (disableOnCraft)
            {
                if (usable != null)
                    usable.disable = true;
                if (meter != null)
                    meter.nullaz();
            }
            if (disableOnUnCraft)
            {
                if (usable != null)
                    if (!DONTdisableUsableOnUnCraft)
                        usable.disable = false;
            }
        }
        else
        {
            if ((usable != null) && (resetRot))
                usable.UnCrafted(transform);
            if (disableOnCraft)
            {
                if (usable != null)
                    usable.disable = false;
            }
            if (disableOnUnCraft)
            {
                if (usable != null)
                    if (!DONTdisableUsableOnUnCraft)
                        usable.disable = true;
                if (meter != null)
                    meter.nullaz();
            }
        }
        // slots must be assigned; a null list throws here.
        foreach (partslotscript s in slots)
        {
            // Headlights in child slots turn off when this part sits in no slot, and refresh
            // otherwise. An item without a partscript counts as sitting in no slot.
            if ((s.part != null) && (s.part.p.headlight != null))
            {
                if ((part == null) || (part.slot == null))
                {
                    s.part.p.headlight.SwitchState(0);
                }
                else
                {
                    s.part.p.headlight.RefreshLights();
                }
            }
        }
        if (headlight != null)
        {
            if ((part == null) || (part.slot == null))
            {
                headlight.SwitchState(0);
            }
            else
            {
                headlight.RefreshLights();
            }
        }
        // Wheel and gumi refresh last, after headlights.
        if (wheel != null)
            wheel.Refresh();
        if (gumi != null)
            gumi.Refresh();
    }
    /// <summary>
    /// Falls back to a massScript on this object when none is cached; FStart caches one from this
    /// object or its parents, and a missing one throws at mass.Upd.
    /// </summary>
    void UpdMass()
    {
        if (mass == null)
            mass = GetComponent<massScript>();
        mass.Upd();
    }
    /// <summary>
    /// Skipped when Pickup has already called FStart.
    /// </summary>
    void Start()
    {
        if (!started)
            FStart();
    }
    /// <summary>
    /// Order matters: default suspension is applied first, and m is cached before LayerStart and
    /// Crafted use it. started is set before Crafted(false), so later calls see the item as
    /// initialised. Setting DroppedTime ten seconds in the past makes anything measuring time since
    /// the last drop see the item as dropped long ago.
    /// </summary>
    public void FStart()
    {
        UpdWheels(false);
        DroppedTime = Time.time - 10;
        if (disableThisWhenStored == null)
            disableThisWhenStored = transform;
        m = mainscript.M;
        // RB and RBC are captured only when a Rigidbody already exists; otherwise UnPhysicsLock
        // obtains one later.
        if (GetComponent<Rigidbody>() != null)
        {
            RB = GetComponent<Rigidbody>();
            RBC = RB.constraints;
        }
        mass = GetComponentInParent<massScript>();
        if (tosave == null)
            tosave = GetComponent<tosaveitemscript>();
        LayerStart();
        started = true;
        Crafted(false);
    }
    /// <summary>
    /// Starts each collider helper that has not started and points its p back at this item; only
    /// cols are linked, not cols2.
    /// </summary>
    public void LayerStart()
    {
        foreach (layerScript col in cols)
        {
            if (!col.started)
            {
                col.FStart();
            }
            col.p = this;
        }
    }
    /// <summary>
    /// While not held, checks at most once every ten seconds whether the item overlaps the interior
    /// layer within 0.1 units. lastInteriorSensed starts at 0, so the first check happens once
    /// Time.time passes 10.
    /// </summary>
    void FixedUpdate()
    {

        if (((Time.time - lastInteriorSensed) > 10) && (!pickedUp))
        {
            lastInteriorSensed = Time.time;
            Collider[] cake = Physics.OverlapSphere(transform.position, 0.1f, m.interiorLayer);
            if (cake.Length != 0)
            {
                lastInteriorSensed = Time.time;
                inInterior = true;
            }
            else
            {
                inInterior = false;
            }
        }
    }
    /// <summary>
    /// Sets the item's own colliders, then cols2, which passes the layer on to parts mounted in
    /// child slots.
    /// </summary>
    public void changeLayer(int layer)
    {
        foreach (layerScript col in cols)
        {
            col.gameObject.layer = layer;
        }
        ChangeLayer2(layer);
    }
    public void resetLayer()
    {
        foreach (layerScript col in cols)
        {
            col.gameObject.layer = col.defLayer;
        }
        ResetLayer2();
    }
    /// <summary>
    /// The usable object must carry a layerScript, or this throws.
    /// </summary>
    public void usableLayer()
    {
        if (usable != null)
        {
            usable.gameObject.layer = usable.GetComponent<layerScript>().defLayer;
        }
    }
    /// <summary>
    /// Detaches from an attachment before clearing the physics lock and reparenting.
    /// </summary>
    public void Pick()
    {
        if ((attach != null) && (attach.attached))
        {
            attach.Detach();
        }

        UnPhysicsLock();
    }
    /// <summary>
    /// Makes the item a free physics body. dontMountTillPickup and cantPickupWhileMount are cleared
    /// and the ragdoll is unfrozen. When RB is missing, either setcenterofmass is unpaused and the
    /// Rigidbody is read back from this object, or an existing body is fetched, or a new
    /// ContinuousDynamic one is added with mass from mass.Mass().
    /// </summary>
    public void UnPhysicsLock()
    {
        isPhyslocked = false;
        cantPickupWhileMount = false;
        if (dontMountTillPickup)
        {
            dontMountTillPickup = false;
        }
        if (ragdoll != null)
            ragdoll.UnFreeze();
        if (RB == null)
        {
            if (GetComponent<setcenterofmass>() != null)
            {
                GetComponent<setcenterofmass>().hadRigidbodyOnPause = true;
                GetComponent<setcenterofmass>().UnPause();
                RB = GetComponent<Rigidbody>();
                RB.mass = mass.Mass();
            }
            else
            {
                RB = GetComponent<Rigidbody>();
                if (RB == null)
                {
                    RB = gameObject.AddComponent<Rigidbody>();
                    RB.mass = mass.Mass();
                    RB.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
                }
            }
        }
        inInterior = false;
        // A null parentBeforeMount moves the item to the scene root.
        transform.parent = parentBeforeMount;

    }
    /// <summary>
    /// FStart runs first so RB, mass and the cols links exist. RB must be non-null after Pick,
    /// since mass is set on it directly.
    /// </summary>
    public void Pickup()
    {

        if (!started)
            FStart();
        Pick();
        pickedUp = true;
        UpdWheels(pickedUp);
        RB.mass = 1;
        if ((ragdoll != null) && (ragdoll.setAllMassOnPickup))
        {
            // Ragdoll bodies heavier than 1 are capped at 1 and lighter ones are left alone; Drop
            // restores every body from its own mass.Mass().
            for (int a = 0; a < ragdoll.ps.Length; a++)
            {
                if (ragdoll.ps[a].RB == null)
                    ragdoll.ps[a].RB = ragdoll.ps[a].GetComponent<Rigidbody>();
                if ((ragdoll.ps[a].RB != null) && (ragdoll.ps[a].RB.mass > 1))
                {
                    ragdoll.ps[a].RB.mass = 1;
                }
            }
        }
        if (!dontAffectGravity)
            RB.useGravity = false;
        foreach (layerScript col in cols)
        {
            col.gameObject.layer = mainscript.pickedUpLayer;
        }
        ChangeLayer2(mainscript.pickedUpLayer);
        // Colliders in cols get the slide material; ResetMaterial in Drop restores each one's dpm.
        ChangeMaterial(mainscript.M.slideMaterial);
        if (melee != null)
        {
            melee.handling = mainscript.M.player.meleeWeaponHandle;
        }
        if (mainscript.M.multi)
        {
            tosaveitemscript t = GetComponent<tosaveitemscript>();
            if (t != null)
            {
                t.Claim(true);
            }
        }

        UpdMass();
        SyncInventory();
    }
    /// <summary>
    /// Releases the player's hold when a held item is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        Drop2();
    }
    public void Drop2()
    {
        // Checks only that the player holds something, not that it is this item.
        if (pickedUp)
        {
            if (mainscript.M.player.pickedUp != null)
            {
                mainscript.M.player.Drop(true);
            }
        }
    }
    public float DroppedTime = 0;
    public void Drop(bool dontUnClaimMulti = false)
    {
        DroppedTime = Time.time;
        pickedUp = false;
        UpdWheels(pickedUp);
        if (RB != null)
        {
            // Velocity is read before mass, gravity and constraints change.
            v1 = RB.velocity;
            RB.mass = mass.Mass();
            if (!dontAffectGravity)
                RB.useGravity = true;
            RB.constraints = RBC;
        }
        if ((ragdoll != null) && (ragdoll.setAllMassOnPickup))
        {
            for (int a = 0; a < ragdoll.ps.Length; a++)
            {
                if ((ragdoll.ps[a].RB != null))
                {
                    ragdoll.ps[a].RB.mass = ragdoll.ps[a].mass.Mass();

                }
            }
        }
        foreach (layerScript col in cols)
        {
            col.gameObject.layer = col.defLayer;
        }
        ResetLayer2();
        ResetMaterial();
        if (melee != null)
        {
            melee.handling = null;
        }
        if (mainscript.M.multi)
        {
            // dontUnClaimMulti keeps the claim, but the inventory state is still sent.
            if (!dontUnClaimMulti)
                UnClaim();
            SyncInventory();
        }
        if (attach != null)
        {
            attach.SetCollider(true);
        }

        UpdMass();
    }
    /// <summary>
    /// Calls Drop(true) so the claim is kept while velocity is restored and the force applied, then
    /// unclaims. AddForce uses the default ForceMode.Force.
    /// </summary>
    public void Drop(Vector3 v)
    {
        Drop(true);
        if (RB != null)
        {
            RB.velocity = v1;
            RB.AddForce(v);
        }
        if (mainscript.M.multi)
        {
            UnClaim();
        }
        UpdMass();
    }
    public void UnClaim()
    {
        tosaveitemscript t = GetComponent<tosaveitemscript>();
        if (t != null)
        {
            t.Claim(false);
        }
    }
    public void Claim()
    {
        tosaveitemscript t = GetComponent<tosaveitemscript>();
        if (t != null)
        {
            t.Claim(true);
        }
    }
    /// <summary>
    /// Entries carrying a partslotscript with a mounted part call that part's changeLayer, which
    /// does its own cols and cols2, so nested parts are handled recursively.
    /// </summary>
    public void ChangeLayer2(int layer)
    {
        foreach (layerScript col in cols2)
        {
            col.gameObject.layer = layer;
            if (col.GetComponent<partslotscript>() != null)
            {
                if (col.GetComponent<partslotscript>().part != null)
                    col.GetComponent<partslotscript>().part.p.changeLayer(layer);
            }
        }
    }
    public void ResetLayer2()
    {
        foreach (layerScript col in cols2)
        {
            col.gameObject.layer = col.defLayer;
            if (col.GetComponent<partslotscript>() != null)
            {
                if (col.GetComponent<partslotscript>().part != null)
                    col.GetComponent<partslotscript>().part.p.resetLayer();
            }

        }
    }
    /// <summary>
    /// Every entry in cols must have a Collider, or this throws.
    /// </summary>
    public void ChangeMaterial(PhysicMaterial material)
    {
        foreach (layerScript col in cols)
        {
            col.GetComponent<Collider>().material = material;
        }
    }
    /// <summary>
    /// Restores dpm when set; otherwise clears the material, so the collider falls back to Unity's
    /// default physics material.
    /// </summary>
    public void ResetMaterial()
    {
        foreach (layerScript col in cols)
        {
            if (col.dpm == null)
                col.GetComponent<Collider>().material = null;
            else
                col.GetComponent<Collider>().material = col.dpm;
        }
    }
    public void SLocalPos(int _parentId, Transform _t)
    {
        if (tosave == null)
            tosave = GetComponent<tosaveitemscript>();
        if (tosave != null)
        {
            // Offset, forward and up are given in _t's rotation frame through
            // InverseTransformDirection, which ignores _t's scale.
            sns.s.SLocalPos(_parentId, tosave.category, tosave.id, tosave.idInSave, _t.InverseTransformDirection(transform.position - _t.position), _t.InverseTransformDirection(transform.forward), _t.InverseTransformDirection(transform.up));
        }
    }
    /// <summary>
    /// Silent for items resting indoors. Loudness is relative speed × collisionSoundM × (1 if held,
    /// otherwise 0.3), and the 0.075 threshold is subtracted as volume. With speed 2 and
    /// collisionSoundM 0.1, a loose item gives 0.06, so no sound; a held one gives 0.2, so volume
    /// 0.125.
    /// </summary>
    private void OnCollisionEnter(Collision c)
    {
        if ((collideSound != null) && !(inInterior && !pickedUp))
        {
            // This local m is the loudness and hides the mainscript field m.
            float m = c.relativeVelocity.magnitude * collisionSoundM * (pickedUp ? 1 : 0.3f);
            if (m > 0.075f)
            {

                mainscript.PlayClipAtPoint(collideSound, c.GetContact(0).point, m - 0.075f, mainscript.AudioPriorities[7]);
            }
        }
    }
}
