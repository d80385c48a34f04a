/*
 * Components that pick and apply random or derived visual states for game objects: variant
 * selection, randomised doors and windows, vehicle rear lights, reflection probe toggling, licence
 * plates, a revolver cylinder, road poles and ropes, and a grid of terrain tiles around the
 * player. Most apply their state through a public Refresh, Upd or Set method, which other code may
 * also call directly. The terrain grid component splits its work between a background thread and
 * the main-thread Update, handing the coordinate list back and forth through a volatile flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Enables exactly one weighted variant out of tipusok and applies that variant's object,
/// transform, part, fluid and material settings, then passes the same index down to child
/// selectors.
/// </summary>
public class randomTypeSelector : MonoBehaviour
{
    public tosaveitemscript tosave;
    public int inTosaveId;
    /// <summary>
    /// Variants to choose from; after FStart each chance field holds a running total rather than
    /// its own weight.
    /// </summary>
    public tipus[] tipusok;
    [System.Serializable]
    public class tipus
    {
        public float chance;
        public GameObject[] objects;
        public Transform[] Move;
        public Transform[] Target;
        public partslotscript[] partslots;
        public partscript[] parts;
        public tankscript tank;
        public mainscript.fluidcontainer fluid;
        public Renderer[] R;
        public Material M;
    }
    public bool started;
    public bool forceStart;
    /// <summary>
    /// Index of the chosen variant; also set from outside, by a parent selector or by loaded/synced
    /// data, before calling Refresh.
    /// </summary>
    public int rtipus;
    public randomTypeSelector[] childs;
    public bool debugprint;
    /// <summary>
    /// Only the server, or a game with no multiplayer, rolls automatically at start; other
    /// instances rely on rtipus being set and Refresh called.
    /// </summary>
    private void Start()
    {
        if (forceStart && mainscript.M.isServerOrNoMulti())
            FStart();
    }
    /// <summary>
    /// The started flag makes this a one-shot roll, which matters because the loop below overwrites
    /// the chance weights with cumulative sums.
    /// </summary>
    public void FStart()
    {
        if (started || !enabled)
            return;
        if (debugprint)
            Debug.Log(gameObject.name + " RandomTypeSelector.FStart()", gameObject);
        started = true;
        // Weights 1, 3, 1 become 1, 4, 5, so a roll in [1, 4) selects index 1.
        float sumChance = 0;
        for (int i = 0; i < tipusok.Length; i++)
        {
            sumChance += tipusok[i].chance;
            tipusok[i].chance = sumChance;
        }
        // Finds the first cumulative bound above the roll; if every chance is zero the loop ends
        // with rtipus equal to the array length, which Refresh resets to 0.
        float random = Random.Range(0f, sumChance);
        for (rtipus = 0; rtipus < tipusok.Length; rtipus++)
        {
            if (random < tipusok[rtipus].chance)
            {
                break;
            }
        }
        Refresh();
    }
    public void Refresh()
    {
        started = true;
        if (debugprint)
            Debug.Log(gameObject.name + " Refresh: " + rtipus, gameObject);
        // Guards against an out-of-range index from a bad roll or synced value by falling back to
        // variant 0.
        if (rtipus >= tipusok.Length)
        {
            Debug.Log("Random Tipus Error: " + rtipus + " , max: " + tipusok.Length);
            rtipus = 0;
        }
        // Deactivates every variant's objects first, so objects shared between variants end up
        // active if the chosen one lists them.
        for (int i = 0; i < tipusok.Length; i++)
            for (int j = 0; j < tipusok[i].objects.Length; j++)
                tipusok[i].objects[j].SetActive(false);

        for (int j = 0; j < tipusok[rtipus].objects.Length; j++)
            tipusok[rtipus].objects[j].SetActive(true);

        // Target is indexed in step with Move, so it must be at least as long as Move.
        for (int j = 0; j < tipusok[rtipus].Move.Length; j++)
        {
            tipusok[rtipus].Move[j].position = tipusok[rtipus].Target[j].position;
            tipusok[rtipus].Move[j].rotation = tipusok[rtipus].Target[j].rotation;
        }

        // Assigns parts to slots by index; parts must be at least as long as partslots.
        if (tipusok[rtipus].partslots != null && tipusok[rtipus].partslots.Length > 0 && tipusok[rtipus].parts != null && tipusok[rtipus].parts.Length > 0)
        {
            for (int j = 0; j < tipusok[rtipus].partslots.Length; j++)
            {
                tipusok[rtipus].partslots[j].part = tipusok[rtipus].parts[j];
                tipusok[rtipus].parts[j].gameObject.SetActive(true);
            }
        }
        if (tipusok[rtipus].tank != null)
        {
            // Replaces the tank contents with fresh copies of the variant's fluid entries, so the
            // template list is not shared with the tank.
            tipusok[rtipus].tank.F.fluids = new System.Collections.Generic.List<mainscript.fluid>();
            for (int j = 0; j < tipusok[rtipus].fluid.fluids.Count; j++)
            {
                tipusok[rtipus].tank.F.fluids.Add(new mainscript.fluid());
                tipusok[rtipus].tank.F.fluids[j].type = tipusok[rtipus].fluid.fluids[j].type;
                tipusok[rtipus].tank.F.fluids[j].amount = tipusok[rtipus].fluid.fluids[j].amount;
            }
            tipusok[rtipus].tank.Upd(false);
        }

        if (tipusok[rtipus].R != null && tipusok[rtipus].R.Length > 0)
            for (int i = 0; i < tipusok[rtipus].R.Length; i++)
                tipusok[rtipus].R[i].sharedMaterial = tipusok[rtipus].M;

        // Children are forced into the same variant index and have forceStart cleared, so their
        // own Start never rolls independently.
        for (int j = 0; j < childs.Length; j++)
        {
            childs[j].forceStart = false;
            childs[j].rtipus = rtipus;
            childs[j].Refresh();
        }
    }
    /// <summary>
    /// Sends the chosen index tagged with the save item id and this selector's position within that
    /// item; it does nothing without a tosave reference.
    /// </summary>
    public void SendMulti()
    {
        if(tosave!=null)
            sns.s.SRndType(tosave.idInSave, inTosaveId, rtipus);
    }
}
public class randomUsableSet : MonoBehaviour
{
    public static float chance = 0.25f;
    public static float individualChance = 0.25f;
    public List<usablescript> doors;
    public List<usablescript> windows;
    public List<usablescript> misc;
    /// <summary>
    /// Gives every door, window and misc usable a uniform value in [0, 1] plus X and Y values drawn
    /// from each usable's own min/max range.
    /// </summary>
    public void Upd()
    {
        Debug.Log("RandomUsable", gameObject);
        foreach (var u in doors)
            u.Refresh(Random.Range(0f, 1f), Random.Range(u.minX, u.maxX), Random.Range(u.minY, u.maxY));
        foreach (var u in windows)
            u.Refresh(Random.Range(0f, 1f), Random.Range(u.minX, u.maxX), Random.Range(u.minY, u.maxY));
        foreach (var u in misc)                                                                        
            u.Refresh(Random.Range(0f, 1f), Random.Range(u.minX, u.maxX), Random.Range(u.minY, u.maxY));
    }
}
/// <summary>
/// Drives brake, reverse and head lamp materials and light objects from the state of whichever car
/// this object belongs to.
/// </summary>
public class rearlights : MonoBehaviour
{
    public Material HLampOn, HLampOff;
    public Material FLampOn, FLampOff;
    public Material RLampOn, RLampOff;
    public Renderer[] FLamp;
    public Renderer[] RLamp;
    public Renderer[] HLamp;
    public GameObject[] RLight;
    public GameObject[] FLight;
    public bool RDontOverwrite, HDontOverwrite, FDontOverwrite;
    public carscript car;
    public utanfutoscript utanfuto;
    public partscript part;
    public carscript currentCar;
    /// <summary>
    /// Resolves the car each frame: a direct car link first, then the vehicle hitched to a trailer,
    /// then the car owning the slot a part sits in; with none found every lamp is switched off.
    /// </summary>
    private void Update()
    {
        currentCar = null;
        if (car != null)
            currentCar = car;
        else if(utanfuto != null)
        {
            if (utanfuto.rear != null && utanfuto.rear.currentCar != null)
                currentCar = utanfuto.rear.currentCar;
        }
        else if(part != null)
        {
            if(part.slot != null && part.slot.tosaveitem != null && part.slot.tosaveitem.car != null)
                currentCar = part.slot.tosaveitem.car;
        }
        if (currentCar == null)
        {
            UpdOff();
        }
        else
        {
            Upd(currentCar);
        }
        // Raises a mod event after the lamps are set, so handlers can adjust the result every
        // frame.
        mainscript.CallModEvent(this, "RearlightsPostUpdate");
    }
    public void UpdOff()
    {
        foreach (GameObject g in RLight)
            g.SetActive(false);

        foreach (Renderer r in RLamp)
            r.material = RLampOff;

        foreach (GameObject g in FLight)
            g.SetActive(false);

        foreach (Renderer r in FLamp)
            r.material = FLampOff;

        foreach (Renderer r in HLamp)
            r.material = HLampOff;
    }
    /// <summary>
    /// With ignition off everything is forced off; with ignition on each lamp group is decided
    /// separately, and the DontOverwrite flags leave a group's off material untouched so other code
    /// can set it.
    /// </summary>
    public void Upd(carscript c)
    {
        if (c.localIgnition)
        {
            // Lamp modes 1 and 2 both turn the head lamps on.
            if (c.lampak == 1 || c.lampak == 2)
            {
                foreach (Renderer r in HLamp)
                    r.material = HLampOn;
            }
            else if(!HDontOverwrite)
            {
                foreach (Renderer r in HLamp)
                    r.material = HLampOff;
            }

            // Brake input above 0.01 counts as braking, which ignores tiny residual pedal values.
            if (c.brake > 0.01f)
            {
                foreach (GameObject g in FLight)
                    g.SetActive(true);

                foreach (Renderer r in FLamp)
                    r.material = FLampOn;
            }
            else
            {
                foreach (GameObject g in FLight)
                    g.SetActive(false);
                if (!FDontOverwrite)
                {
                    foreach (Renderer r in FLamp)
                        r.material = FLampOff;
                }
            }

            // The gear table is indexed at gear + 1, so gear value -1 reads entry 0; any gear with
            // a negative ratio lights the reversing lamps.
            if (c.gears[c.gear + 1].ratio < 0f)
            {
                foreach (GameObject g in RLight)
                    g.SetActive(true);

                foreach (Renderer r in RLamp)
                    r.material = RLampOn;
            }
            else
            {
                foreach (GameObject g in RLight)
                    g.SetActive(false);
                if (!RDontOverwrite)
                {
                    foreach (Renderer r in RLamp)
                        r.material = RLampOff;
                }
            }
        }
        else
        {
            // Ignition off ignores the DontOverwrite flags and switches every group off.
            foreach (GameObject g in RLight)
                g.SetActive(false);

            foreach (Renderer r in RLamp)
                r.material = RLampOff;

            foreach (GameObject g in FLight)
                g.SetActive(false);

            foreach (Renderer r in FLamp)
                r.material = FLampOff;

            foreach (Renderer r in HLamp)
                r.material = HLampOff;
        }
    }
}
/// <summary>
/// Registers with the global reflections list so a settings change can call Upd on every probe; it
/// unregisters on destroy to keep that list free of dead entries.
/// </summary>
public class reflectionsscript : MonoBehaviour
{
    ReflectionProbe RP;
    void Start()
    {
        mainscript.M.reflections.Add(this);
        RP = GetComponent<ReflectionProbe>();
        Upd(settingsscript.s.S.BReflection);
    }
    void OnDestroy()
    {
        mainscript.M.reflections.Remove(this);
    }
    public void Upd(bool pB)
    {
        RP.enabled = pB;
        // Reapplies individual-face time slicing on each call, spreading probe updates over
        // several frames.
        RP.timeSlicingMode = ReflectionProbeTimeSlicingMode.IndividualFaces;
    }
}
public class releaseMeshOnDestroy : MonoBehaviour
{
    void OnDestroy()
    {
        // Destroys the mesh filter's shared mesh along with the object; passing true allows this
        // even when that mesh is an asset.
        DestroyImmediate(GetComponent<MeshFilter>().sharedMesh, true);
    }

}
/// <summary>
/// Holds a licence plate string, shows it on a TextMeshPro label, and mirrors it onto a linked
/// plate.
/// </summary>
public class rendszamscript : MonoBehaviour
{
    public tosaveitemscript tosave;
    /// <summary>
    /// Linked plate that receives the same text through Same whenever this one is set.
    /// </summary>
    public rendszamscript sameAsThis;
    public TMPro.TextMeshPro text;
    public string S;
    public bool same;
    public void Set(string _s)
    {
        S = _s;
        Updated();
    }
    /// <summary>
    /// Marks the plate as a copy, so its own Start does not overwrite the mirrored text with a
    /// random one.
    /// </summary>
    public void Same(string _s)
    {
        Set(_s);
        same = true;
    }
    void Updated()
    {
        text.text = S;
        if (sameAsThis != null)
            sameAsThis.Same(S);
    }
    /// <summary>
    /// Random plate: three uppercase letters, a dash and three digits, e.g. KQX-407.
    /// </summary>
    void Start()
    {
        if (!same)
            Set(RandomChar().ToString() + RandomChar().ToString() + RandomChar().ToString() + "-" + RandomNum().ToString() + RandomNum().ToString() + RandomNum().ToString());
    }
    /// <summary>
    /// Range with int arguments excludes the upper bound, giving character codes 65 to 90, the
    /// letters A to Z.
    /// </summary>
    char RandomChar()
    {
        return ((char)Random.Range(65, 91));
    }
    char RandomNum()
    {
        return ((char)Random.Range(48, 58));
    }
    /// <summary>
    /// Sends this plate's text to other players.
    /// </summary>
    public void SendMulti()
    {
        sns.s.SLicensePlate(this);
    }
}
/// <summary>
/// Tracks which revolver chambers hold rounds, keeps the visible bullet objects in sync, and
/// animates the cylinder by queued steps.
/// </summary>
public class revolverScript : MonoBehaviour
{
    public weaponscript w;
    /// <summary>
    /// Per-chamber loaded flags, indexed in step with the Bullets objects.
    /// </summary>
    public bool[] bullets;
    public Transform ShootBulletPos;
    public bool started;
    public Vector3 cylinderStartRotation;
    public Transform Cylinder;
    public GameObject[] Bullets;
    public Vector3 Axis;
    public float angle;
    public float duration;
    bool isRotating = false;
    float duration2;
    public AudioClip teker;
    public float tekerVolume;
    /// <summary>
    /// Pending cylinder steps: positive values rotate one way, negative the other, and Update
    /// consumes them one animation at a time.
    /// </summary>
    public int tekeres;
    public int CylinderRotated;
    /// <summary>
    /// Fresh weapons fill chambers 0 up to the ammo count; after LoadedFromSave the saved flags are
    /// kept. The ammo count must not exceed the chamber count.
    /// </summary>
    void Start()
    {
        if (!started)
        {
            bullets = new bool[Bullets.Length];
            for (int i = 0; i < w.ammo.GetAmmo(); i++)
                bullets[i] = true;
        }

        Refresh();
    }
    public void LoadedFromSave()
    {
        started = true;
    }
    /// <summary>
    /// Unloading removes one round, clearing the highest-numbered loaded chamber, and into another
    /// container only when that container accepts it; loading takes one round and fills the lowest
    /// empty chamber.
    /// </summary>
    public void Reload(ammoscript _ammo, bool unload)
    {
        if (unload)
        {
            if (_ammo != null)
            {
                if (_ammo.CanReload(w.ammo))
                {
                    if (_ammo.w != null)
                        _ammo.w.Reload(w.ammo, false);
                    else
                        _ammo.Reload(w.ammo, 1);
                    for (int i = bullets.Length - 1; i >= 0; i--)
                        if (bullets[i])
                        {
                            bullets[i] = false;
                            break;
                        }
                }
            }
            else
            {
                for (int i = bullets.Length - 1; i >= 0; i--)
                    if (bullets[i])
                    {
                        bullets[i] = false;
                        break;
                    }
            }
        }
        else
        {
            if (w.ammo.CanReload(_ammo))
            {
                w.ammo.Reload(_ammo, 1);
                for (int i = 0; i < bullets.Length; i++)
                    if (!bullets[i])
                    {
                        bullets[i] = true;
                        break;
                    }
            }
        }
        Refresh();
    }
    /// <summary>
    /// Shows or hides each bullet object to match its chamber flag.
    /// </summary>
    public void Refresh()
    {
        for (int i = 0; i < Bullets.Length; i++)
            Bullets[i].SetActive(bullets[i]);
    }
    /// <summary>
    /// Each shot attempt queues one cylinder step, even when it fails.
    /// </summary>
    public bool Shot(int _shotCount, int _s, bool _useAmmo)
    {
        if (w.CanShoot())
        {
            tekeres++;
            // The firing chamber is the one whose bullet object sits nearest ShootBulletPos, so it
            // follows the cylinder's current rotation.
            int selBul = GetSelectedBullet();
            // A chamber that is empty, or marked loaded while the weapon has no ammo, is cleared
            // and the shot fails; with _useAmmo false a loaded chamber fires without spending the
            // round.
            if (bullets[selBul] && w.ammo.GetAmmo() > 0)
            {
                if (_useAmmo)
                {
                    bullets[selBul] = false;
                    w.ammo.Decrease(1, true);
                }
                return true;
            }
            else
                bullets[selBul] = false;
            return false;
        }
        return false;
    }
    /// <summary>
    /// Starts at most one rotation at a time, moving one queued step into CylinderRotated per
    /// animation.
    /// </summary>
    private void Update()
    {
        if (isRotating == false)
        {
            if (tekeres > 0)
            {
                tekeres--;
                CylinderRotated++;
                StartCoroutine(DoRotate());
            }
            else if (tekeres < 0)
            {
                tekeres++;
                CylinderRotated--;
                StartCoroutine(DoRotate(false));
            }
        }
    }
    /// <summary>
    /// The sound plays at the start of each step; the end rotation is fixed up front from the
    /// current local rotation, so steps accumulate.
    /// </summary>
    IEnumerator DoRotate(bool left = true)
    {
        mainscript.PlayClipAtPoint(teker, Cylinder.position, tekerVolume, true, mainscript.AudioPriorities[4]);
        isRotating = true;
        float startedTime = Time.time;
        Quaternion start = Cylinder.localRotation;
        Quaternion end = Cylinder.localRotation * Quaternion.Euler(left ? Axis * angle : -Axis * angle);
        duration2 = duration;
        while (Time.time - startedTime < duration2)
        {
            // Shortens the step while more are queued: with duration 0.3 and 3 steps still pending
            // a step takes 0.1, and the divisor is capped at 5.
            duration2 = duration / Mathf.Clamp(Mathf.Abs(tekeres), 1, 5);
            Cylinder.localRotation = Quaternion.Lerp(start, end, Mathf.InverseLerp(startedTime, startedTime + duration2, Time.time));
            yield return null;
        }
        // Snaps to the exact end so interpolation error does not build up across steps.
        Cylinder.localRotation = end;
        isRotating = false;
        Refresh();
    }
    /// <summary>
    /// Sets an absolute position of i steps from the start rotation without animating, e.g. to
    /// restore a synced or saved state.
    /// </summary>
    public void RotateTo(int i)
    {
        CylinderRotated = i;
        Cylinder.localRotation = Quaternion.Euler(cylinderStartRotation) * Quaternion.Euler(CylinderRotated * Axis * angle);
    }
    /// <summary>
    /// Scrolling queues one step in the direction of the scroll and, in multiplayer, sends the
    /// weapon state.
    /// </summary>
    public void RWheel(float r)
    {
        if (r < 0f)
        {
            tekeres++;
            if (mainscript.M.multi)
            {
                w.SWeapon();
            }
            
        }
        else if (r > 0f)
        {
            tekeres--;
            if (mainscript.M.multi)
            {
                w.SWeapon();
            }
            
        }
    }
    /// <summary>
    /// Compares squared distances, which keeps the same ordering as true distances; ties keep the
    /// lower index, and with no bullets it returns 0.
    /// </summary>
    public int GetSelectedBullet()
    {
        float minDist = float.MaxValue;
        int minInd = 0;
        for (int i = 0; i < Bullets.Length; i++)
        {
            float dist = (ShootBulletPos.transform.position - Bullets[i].transform.position).sqrMagnitude;
            if (dist < minDist)
            {
                minDist = dist;
                minInd = i;
            }
        }

        return minInd;
    }
}
/// <summary>
/// Road piece helpers: a seeded random tilt for a pole, a collider baked from the skinned mesh, and
/// links to a rope and a lamp.
/// </summary>
public class roadscript : MonoBehaviour
{
    public Transform randomPoleRotTransform;
    public float randomPoleRotChance1;
    public int randomPoleRotAngleX1;
    public int randomPoleRotAngleY1;
    public int randomPoleRotAngleZ1;
    public float randomPoleRotChance2;
    public int randomPoleRotAngleX2;
    public int randomPoleRotAngleY2;
    public int randomPoleRotAngleZ2;
    System.Random rnd;
    float rpole;
    public doublecoord doublePos;
    public Transform nr;
    /// <summary>
    /// Seeding with the piece index plus the world seed gives the same tilt for the same piece
    /// every time the world is built.
    /// </summary>
    public void RandomPoleRot(int _index)
    {
        if (randomPoleRotTransform != null)
        {
            rnd = new System.Random(_index + mainscript.M.seed);
            // Picks between two rotation sets by weight; with chances 0.2 and 0.8 a roll of 0.5
            // uses the second set, and with both at zero no rotation is applied.
            rpole = (float)rnd.NextDouble() * (randomPoleRotChance1 + randomPoleRotChance2);
            // Next excludes its upper bound, so each axis gets a whole number of degrees from -a
            // to a-1; a negative configured angle makes Next throw.
            if (rpole < randomPoleRotChance1)
                randomPoleRotTransform.Rotate(rnd.Next(-randomPoleRotAngleX1, randomPoleRotAngleX1), rnd.Next(-randomPoleRotAngleY1, randomPoleRotAngleY1), rnd.Next(-randomPoleRotAngleZ1, randomPoleRotAngleZ1));
            else if (rpole - randomPoleRotChance1 < randomPoleRotChance2)
                randomPoleRotTransform.Rotate(rnd.Next(-randomPoleRotAngleX2, randomPoleRotAngleX2), rnd.Next(-randomPoleRotAngleY2, randomPoleRotAngleY2), rnd.Next(-randomPoleRotAngleZ2, randomPoleRotAngleZ2));
        }
    }
    public Transform[] bones;
    public float boneLength, maxAngleVertical, maxAngleHorizontal;
    public Vector3 boneForward;
    public float heightAboveSand;
    public MeshCollider meshCollider;
    public SkinnedMeshRenderer skinnedMeshRenderer;
    public Mesh bakedMesh;
    /// <summary>
    /// Snapshots the current skinned pose into a new mesh and uses it for the collider; it has to
    /// be called again after the bones move.
    /// </summary>
    public void BakeCollider()
    {
        bakedMesh = new Mesh();
        skinnedMeshRenderer.BakeMesh(bakedMesh);
        meshCollider.sharedMesh = bakedMesh;
    }
    void OnDestroy()
    {
        Destroy(bakedMesh);
    }
    public ropeScript rope;
    public kozlampa koz;
}
/// <summary>
/// Stretches rope meshes from this object towards target points on another ropeScript.
/// </summary>
public class ropeScript : MonoBehaviour
{
    public bool connectAtStart;
    public List<Transform> ropes;
    public List<Transform> ropeTargets;
    public ropeScript connected;
    /// <summary>
    /// Set by Connect, so a connection made before Start is not redone by connectAtStart.
    /// </summary>
    bool alreadyConnected;
    void Start()
    {
        if (connectAtStart && !alreadyConnected && connected != null)
            Connect(connected);
    }
    /// <summary>
    /// Aims every rope at one chosen target point.
    /// </summary>
    public void Connect(ropeScript _target, int _connectTo)
    {
        connected = _target;
        for (int i = 0; i < ropes.Count; i++)
        {
            ropes[i].LookAt(_target.ropeTargets[_connectTo]);
            // Scales local z by distance / 100, so a mesh 100 units long in z reaches the target;
            // 250 units away gives scale 2.5.
            ropes[i].localScale = new Vector3(1, 1, (_target.ropeTargets[_connectTo].position - ropes[i].position).magnitude / 100f);
        }
        alreadyConnected = true;
    }
    /// <summary>
    /// Pairs ropes with targets by index, stopping at the shorter list.
    /// </summary>
    public void Connect(ropeScript _target)
    {
        connected = _target;
        for (int i = 0; i < ropes.Count && i < _target.ropeTargets.Count; i++)
        {
            ropes[i].LookAt(_target.ropeTargets[i]);
            ropes[i].localScale = new Vector3(1, 1, (_target.ropeTargets[i].position - ropes[i].position).magnitude / 100f);
        }
        alreadyConnected = true;
    }
}
/// <summary>
/// Keeps a square grid of terrain tiles centred on the player, with a background thread building a
/// distance-sorted coordinate list and the main thread placing or moving one tile per frame.
/// </summary>
public class newNewRandomMapGenRegi : MonoBehaviour
{
    public GameObject TerrainPrefab;
    public List<Transform> Terrains;
    public List<Vector3> TerrainCoords;
    public Vector3 playerPos;
    public Vector3 playerPos2;
    public Vector3 lastPlayerPos;
    public float gridSize;
    public int genDistance;
    public System.Threading.Thread TH1;
    /// <summary>
    /// Set on destroy to end the background loop.
    /// </summary>
    volatile bool stopThread;
    void InitNewThreads()
    {
        TH1 = new System.Threading.Thread(MasikMag);
        TH1.Start();
    }
    void Start()
    {
        InitNewThreads();
    }
    void OnDestroy()
    {
        stopThread = true;
    }
    /// <summary>
    /// Hand-off flag: false means the thread may rebuild TerrainCoords, true means the main thread
    /// owns the list and works through it.
    /// </summary>
    public bool mag2disable;
    public float controlDist;
    public int genDist2;
    /// <summary>
    /// Runs only while the main thread owns the coordinate list.
    /// </summary>
    void Update()
    {
        if (System.Threading.Volatile.Read(ref mag2disable))
        {
            int x = 0;
            // Drops leading coordinates that already have a tile, so each frame's work lands on a
            // missing cell.
            while (TerrainCoords.Count > 0 && VanOlyan(TerrainCoords[0]) && x < TerrainCoords.Count)
            {
                x++;
                TerrainCoords.RemoveAt(0);
            }
            if (TerrainCoords.Count > 0 && !VanOlyan(TerrainCoords[0]))
            {
                // Tiles are created until genDist2 * 2 squared exist (64 for genDist2 = 4); after
                // that the farthest tile is reused.
                if (Terrains.Count < genDist2 * 2 * (genDist2 * 2))
                    PlaceTerrain(TerrainCoords[0]);
                else
                    MoveTerrain(TerrainCoords[0]);
                TerrainCoords.RemoveAt(0);
            }

            playerPos = transform.InverseTransformPoint(mainscript.M.player.transform.position);
            // Dist is squared, so controlDist is compared against a squared distance; the rebuild
            // is requested only once the queue is empty.
            if (Dist(playerPos, lastPlayerPos) > controlDist && TerrainCoords.Count < 1)
            {
                lastPlayerPos = playerPos;
                System.Threading.Volatile.Write(ref mag2disable, false);
            }
        }
    }
    public void PlaceTerrain(Vector3 pV)
    {
        GameObject g = Instantiate(TerrainPrefab, transform.TransformPoint(pV), Quaternion.identity, transform);
        Terrains.Add(g.transform);
    }
    /// <summary>
    /// Moves the tile farthest from the player in world space to the new cell.
    /// </summary>
    public void MoveTerrain(Vector3 pV)
    {
        float maxDist = 0;
        Transform max = null;
        for (int i = 0; i < Terrains.Count; i++)
        {
            float dist = Dist(Terrains[i].position, mainscript.M.player.transform.position);
            if (dist > maxDist)
            {
                maxDist = dist;
                max = Terrains[i];
            }
        }
        max.position = transform.TransformPoint(pV);
    }
    /// <summary>
    /// Exact position equality works because tiles are only ever placed through the same
    /// TransformPoint of grid coordinates.
    /// </summary>
    public bool VanOlyan(Vector3 pV)
    {
        bool van = false;
        Vector3 abs = transform.TransformPoint(pV);
        foreach (Transform t in Terrains)
            if (t.position == abs)
            {
                van = true;
                break;
            }
        return van;
    }
    /// <summary>
    /// Busy loop on the worker thread; it reads playerPos, which Update writes, and fills
    /// TerrainCoords before handing it back.
    /// </summary>
    public void MasikMag()
    {
        while (!stopThread)
        {
            if (!System.Threading.Volatile.Read(ref mag2disable))
            {
                // Snaps the player to the grid: with gridSize 100, x = 149 rounds to 100.
                playerPos2 = new Vector3(Mathf.RoundToInt(playerPos.x / gridSize) * gridSize, 0, Mathf.RoundToInt(playerPos.z / gridSize) * gridSize);
                TerrainCoords.Clear();
                // Offsets run from -genDistance to genDistance - 1 cells, so genDistance 2 gives a
                // 4 by 4 grid with one more cell on the negative side.
                for (int i = 0; i < genDistance * 2; i++)
                    for (int j = 0; j < genDistance * 2; j++)
                    {
                        Vector3 pV = playerPos2 + new Vector3(j * gridSize - genDistance * gridSize, 0, i * gridSize - genDistance * gridSize);
                        TerrainCoords.Add(pV);
                    }
                // Bubble sort by squared distance, nearest first, so the main thread fills the
                // cells nearest the player first.
                for (int i = 0; i < TerrainCoords.Count - 1; i++)
                    for (int j = 1; j < TerrainCoords.Count - i; j++)
                        if (Dist(TerrainCoords[j], playerPos2) < Dist(TerrainCoords[j - 1], playerPos2))
                        {
                            Vector3 t = TerrainCoords[j];
                            TerrainCoords[j] = TerrainCoords[j - 1];
                            TerrainCoords[j - 1] = t;
                        }
                // Publishing the flag last hands over a fully built and sorted list.
                System.Threading.Volatile.Write(ref mag2disable, true);
            }
        }
    }
    /// <summary>
    /// Squared distance, cheaper than the true length and with the same ordering.
    /// </summary>
    public float Dist(Vector3 v1, Vector3 v2)
    {
        return (v1 - v2).sqrMagnitude;
    }
}
