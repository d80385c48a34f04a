using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using System;
using System.IO;
using NAudio;
using NAudio.Wave;
using System.Linq;
using TMPro;
using static ls;
using UnityEngine.SceneManagement;
using UnityEngine.XR;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.Networking;
using UnityEngine.Audio;
using System.Text;
using System.Security;
using System.Linq.Expressions;

public class mainscript : MonoBehaviour
{
    /// <summary>
    /// Handlers placed in ModEvents receive the sender and a free-form event-type string whenever
    /// CallModEvent runs. The list is static, so it outlives any single mainscript instance and
    /// scene reloads, and registered handlers stay until something removes them.
    /// </summary>
    public delegate void ModEvent(object sender, string eventType);
    public static List<ModEvent> ModEvents = new List<ModEvent>();

    public Color[] devBaconTextColors;
    public Color devBuriedOutlineColor;
    public float devBuriedOutlineWidth;
    public Outline.Mode devBuriedOutlineMode;
    public Color devOutlineColor;
    public float devOutlineWidth;
    public Outline.Mode devOutlineMode;
    public Color devNpcOutlineColor;
    public float devNpcOutlineWidth;
    public Outline.Mode devNpcOutlineMode;
    public Color devWeaponOutlineColor;
    public float devWeaponOutlineWidth;
    public Outline.Mode devWeaponOutlineMode;

    public Material depthMaterial;

    /// <summary>
    /// Mount locks are split by storage type when added: basket locks go into physicsLocks0, which
    /// Update refreshes every 0.5 s, and every other type goes into physicsLocks1, refreshed after
    /// more than 1.5 s.
    /// </summary>
    public List<mountStuff> physicsLocks0 = new List<mountStuff>();
    public List<mountStuff> physicsLocks1 = new List<mountStuff>();
    /// <summary>
    /// Time.time of the most recent refresh of each lock list; Update compares these values to
    /// decide when UpdPhysicsLock0 and UpdPhysicsLock1 run again.
    /// </summary>
    private float lastPhysicsLockTime0;
    private float lastPhysicsLockTime1;

    /// <summary>
    /// Destroyed stimulus components stay in this list as Unity-null entries until CheckStimulNull
    /// prunes them.
    /// </summary>
    public List<stimulscript> allStimuls = new List<stimulscript>();

    /// <summary>
    /// Chooses the list by storage type alone, so the same lock added twice is stored twice and its
    /// Upd then runs twice per refresh.
    /// </summary>
    public void AddPhysicsLock(mountStuff _physicsLock)
    {
        if (_physicsLock.sType == mountStuff.storageType.basket)
        {
            physicsLocks0.Add(_physicsLock);
        }
        else
        {
            physicsLocks1.Add(_physicsLock);
        }
    }

    /// <summary>
    /// Stamps the refresh time first so the Update throttle counts from this call, drops entries
    /// whose objects were destroyed, then lets each remaining lock run its Upd.
    /// </summary>
    public void UpdPhysicsLock0()
    {
        lastPhysicsLockTime0 = Time.time;
        // Unity's overloaded == null is also true for destroyed components, so this removes them
        // and Upd only reaches live locks.
        physicsLocks0.RemoveAll(item => item == null);
        foreach (var physicsLock in physicsLocks0)
        {
            physicsLock.Upd();
        }
    }

    /// <summary>
    /// Same steps as UpdPhysicsLock0, applied to the non-basket list on its slower schedule.
    /// </summary>
    public void UpdPhysicsLock1()
    {
        lastPhysicsLockTime1 = Time.time;
        physicsLocks1.RemoveAll(item => item == null);
        foreach (var physicsLock in physicsLocks1)
        {
            physicsLock.Upd();
        }
    }
    public S3DCamsHandlerScript s3d;

    /// <summary>
    /// Removes destroyed or null stimuli in place, walking forward and stepping the index back
    /// after each removal so the element that slides into the freed slot is still checked.
    /// </summary>
    public void CheckStimulNull()
    {
        for (int i = 0; i < allStimuls.Count; i++)
        {
            if (allStimuls[i] == null)    
            {
                allStimuls.RemoveAt(i);
                // Without this step-back two adjacent nulls would leave the second one behind; for
                // example [a, null, null, b] becomes [a, b] only because index 1 is examined again
                // after the first removal.
                i--;
            }
        }
    }

    public List<developerBaconScript> devBacons = new List<developerBaconScript>();

    public Material MTerrain;
    public Material MGrass;
    public Material[] MsGrassOff;
    public Material[] MsGrassOn;
    public List<Texture> paintings;
    public LayerMask floorLayerMask;
    public GameObject randomFlyerPrefab;
    [Serializable]
    public class randomPlayerColor
    {
        public randomSegmentColor[] color;
    }
    [Serializable]
    public class randomSegmentColor
    {
        public Gradient[] color;
    }
    public randomPlayerColor[] randomRagdolColors;
    public GameObject testRagdolPrefab;
    public float tireSmokeRate;
    public sandStormSpawnScript sandStormSpawn;

    /// <summary>
    /// Instantiates the ragdoll, runs its save-item start, gives every child rigidbody the same
    /// velocity so the body moves as one piece, and then re-measures and randomises the outfit. The
    /// prefab must carry tosaveitemscript and playermodeloutfitscript, because both are used
    /// without a null check.
    /// </summary>
    public void SpawnRagdol(GameObject _prefab, Vector3 _pos, Quaternion _rot, Vector3 _velocity)
    {
        GameObject ragdol = Instantiate(_prefab, _pos, _rot);
        ragdol.GetComponent<tosaveitemscript>().FStart();
        playermodeloutfitscript outfit = ragdol.GetComponent<playermodeloutfitscript>();
        foreach (Rigidbody rb in ragdol.GetComponentsInChildren<Rigidbody>())
        {
            rb.velocity = _velocity;
        }
        outfit.ReSetDistance();
        outfit.SetRandom(false);
    }

    /// <summary>
    /// The survival sliders show for foodStatShowTime seconds after player.statsShowTime; Update
    /// keeps them opaque for the first foodStatHideTime seconds and fades them out over the last
    /// foodStatHideTime second of that window.
    /// </summary>
    private float foodStatShowTime = 5.0f;
    private float foodStatHideTime = 1.0f;
    /// <summary>
    /// Alpha that Update computes for the fading phase of the survival sliders.
    /// </summary>
    private float survivalSliderShowLerp; 
    public float eatVolume;
    public float eatCrunchyVolume;
    public AudioClip[] soundEat;
    public AudioClip[] soundEatCrunchy;
    public float jouleToHp;
    public float woundHealTime;
    public bool disableSunFlare;
    public LayerMask UnderMapSensLayerMask;

    #region SoundSettings
    public static int sandLayer = 17;
    public static int sandLayer2 = 19;
    public static int pickedUpLayer = 20;
    /// <summary>
    /// Shared hold threshold in seconds, readable by other classes through the static field.
    /// </summary>
    public static float holdButtonTime = 0.25f;
    /// <summary>
    /// CheckHoliday indexes this array with the holiday value minus one, so entry 0 belongs to
    /// halloween and entry 1 to christmass. The second range, December 15 to January 15, ends
    /// before it starts and is handled there as a range that crosses the new year.
    /// </summary>
    public static holidayDate[] holidayDates = new holidayDate[] {
        new holidayDate(10, 15, 11, 15),
        new holidayDate(12, 15, 01, 15) };
    [Serializable]
    public class holidayDate
    {
        public int startMonth;
        public int startDay;
        public int endMonth;
        public int endDay;
        public holidayDate(int _startMonth, int _startDay, int _endMonth, int _endDay)
        {
            startMonth = _startMonth;
            startDay = _startDay;
            endMonth = _endMonth;
            endDay = _endDay;
        }
    }

    public enum soundHitType { 
        metal,
        blood,
        plant,
        wood,
        sand,
        glass
    }

    /// <summary>
    /// Priority table for one-shot audio sources; the PlayClipAtPoint overloads that take no
    /// priority use entry 4, which is 70. In Unity a lower priority number means a more important
    /// source.
    /// </summary>
    public static byte[] AudioPriorities = new byte[8]
    {
        10, 25, 40, 55, 70, 80, 85, 100
    };

    public enum holiday {
        none,
        halloween,
        christmass
    }

    [Serializable]
    public class walkSound
    {
        public float volume;
        public List<AudioClip> clips;
    }

    public enum walkSoundType {
        road,
        desert,
        winter,
        grass,
        wood
    }
    public List<walkSound> walkSounds;

    private static int maxAudioCount = 32;
    private static List<AudioSource> OneShotAudios = new List<AudioSource>();

    public GameObject GrassCam;
    public bool AIDisable;

    #endregion

    public List<GrassMaterialRemoveScript> GrassMaterialRemoveList = new List<GrassMaterialRemoveScript>();
    public List<Vector2> computerPos = new List<Vector2>();

    public LayerMask statLayer;
    public string[] StatStrings;

    public float gibMainChildsRandomRot;
    public float gibMainChildsRandomPos;
    public float gibMainChildsAddForce;
    public float gibMainChildsAddTorque;

    public LayerMask mountLayerMask;
    #region PropertyMeleeTIMDLES
    [Serializable]
    public class meleeHitSound
    {
        public AudioClip[] a;
    }
    public meleeHitSound[] meleeHitSounds;

    public doublecoord playerSpawnStartPos;

    /// <summary>
    /// Each of these two arrays has seven entries, as many as ammoType has members.
    /// </summary>
    public static float[] ammoMass = new float[7] { 0.0005f, 0.0102f, 0f, 0f, 0.01f, 0f, 0.006f };
    public static float[] ammoVelocity = new float[7] { 300f, 376.4f, 0f, 0f, 641.3f, 0f, 365f };
    /// <summary>
    /// Six entries, as many as soundHitType has members.
    /// </summary>
    public static float[] hitVolume = new float[6] { 0.3f, 0.6f, 0.4f, 0.4f, 0.5f, 0.4f };

    public enum ammoType
    {
        bbgun,
        magnum,
        paint,
        jizzonit,
        geppityu,
        cigi,
        shotgun
    }
    #endregion

    #region TIMDLES
    public static float engineStartChanceTime = 1f;
    public static float minWheelMotorTorque = 0f;
    public static float rpmChange = 2000f;
    public static float jamIncrease = 0.3f;
    public static float jamDecrease = 0.1f;
    public static float maxJamValue = 0.3f;
    public static float lightTurnOffValue = 0.2f;
   
    /// <summary>
    /// Eighteen entries, as many as defFallOffChance has members in declaration order; the entries
    /// for none and gumi hold -1.
    /// </summary>
    public static float[] fallOffPowerNeeded = new float[18]{
        -1f,
        0.2f,
        0.2f,
        0.2f,
        0.2f,
        0.2f,
        0f,
        0.6f,
        -1f,
        0.3f,
        0.6f,
        0.7f,
        0.6f,
        0.5f,
        0.3f,
        0.3f,
        0.7f,
        0.01f
    };

    public enum defFallOffChance
    {
        none,
        frontMirror,
        headlight,
        sideMirror,
        napEllenzo,
        radio,
        hubcap,
        wheel,
        gumi,
        kmh,
        coolant,
        engine,
        door,
        bumper,
        hood,
        kesztyutarto,
        seat,
        foreignfragiletank
    }
    #endregion

    #region CarSettings
    public GameObject bugR;
    public List<LODGroup> lods;
    /// <summary>
    /// Holds the level last forced through SetLod; Awake starts it at -1 before any level has been
    /// forced.
    /// </summary>
    public int lodsLast;
    bool showOldCrosshair = false;
    public float autoShiftMinTime;
    public float autoShiftStopSpeed;
    public float CarMinSpeedDif;
    public float CarMaxSpeedDif;
    /// <summary>
    /// ReflectionDisableDistance compares this against a squared distance, so 2500 admits
    /// reflections within 50 units of the player.
    /// </summary>
    public static float reflectionDistance = 2500f;
    /// <summary>
    /// At most this many reflections are turned on in one ReflectionDisableDistance pass.
    /// </summary>
    public static int maxReflectionCount = 10;
    /// <summary>
    /// Seconds between two ReflectionDisableDistance passes.
    /// </summary>
    public static float reflectionCheckTime = 5f;
    public float HPtoNM;
    public float HPtoNMModifier;

    public itemdatabase.CarType currentCar;
    public float minTubeVerticalHeight, maxTubeVerticalHeight;
    /// <summary>
    /// Layer masks and default radii that scans and tank lookups elsewhere use with these values.
    /// </summary>
    public LayerMask tankLayer;
    public float defTankRadius;
    public LayerMask scanLayer;
    public float defScanRadius;
    public string[] carHelp;
    public string[] carHelpAutoClutch;
    public string[] carHelpAutoShift;
    public string[] motorHelp;
    public string[] motorHelpAutoClutch;
    public string[] motorHelpAutoShift;
    public string[] bikeHelp;
    public string[] bikeHelpAutoClutch;
    public string[] bikeHelpAutoShift;
    public string[] selectedCarHelp;
    public string[] selectedMotorHelp;
    public string[] selectedBikeHelp;
    /// <summary>
    /// Receives a prepared help-text array from RefreshHelpTexts, chosen by vehicle kind and
    /// gearbox settings.
    /// </summary>
    public List<helptextscript> helpTexts;
    public itemdatabase.CarType StartCar;
    public float WheelSlip1Min, WheelSlip2Min, WheelSlip1Max, WheelSlip2Max, WheelSlip1, WheelSlip2;
    [Serializable]
    public class kerekagyProperty
    {
        public float radius;
        public float mass;
        public float slip1;
        public float slip2;
    }
    public kerekagyProperty[] kerekagyProperties;
    #endregion

    public LayerMask sleepLayerMask;
    public float sleepCamRingMin;
    public float sleepCamRingMax;
    public float sleepCamHeightMin;
    public float sleepCamHeightMax;
    public float sleepCamDegHMin;
    public float sleepCamDegHMax;
    public float sleepCamDegVMin;
    public float sleepCamDegVMax;
    public bool sleepRadioAdvanced;
    /// <summary>
    /// Recomputed each frame while awake: true only after the cooldown from the last sleep has
    /// passed, while the cursor is locked and the player is not in a camera view.
    /// </summary>
    public bool canSleep;
    public bool sleeping;
    /// <summary>
    /// Multiplier applied to fluid transfers and temperature change; Update holds it at 1 while
    /// awake or dead and sets it to sleepModifierDef while sleeping.
    /// </summary>
    public float sleepModifier;
    /// <summary>
    /// Derived once in FStart as sleepTimeInGame / sleepRealTime * 0.5.
    /// </summary>
    public float sleepModifierDef;
    /// <summary>
    /// Minimum gap in seconds between the end of one sleep and the start of the next.
    /// </summary>
    public float minTimeBeforeSleep;
    public float sleepTimeInGame;
    public float sleepRealTime;
    /// <summary>
    /// Time.time at which the current or last sleep ends; it also anchors the cooldown, since
    /// sleeping becomes possible again only after sleepEndTime + minTimeBeforeSleep.
    /// </summary>
    public float sleepEndTime;
    /// <summary>
    /// Progress of holding the sleep input, from 0 to 1; reaching 1 starts sleep.
    /// </summary>
    public float sleepValue;
    public float sleepGain;

    /// <summary>
    /// Reports whether today falls inside the date range of the given holiday. A range whose end is
    /// not after its start is treated as crossing the new year and is tested both as last year's
    /// start to this year's end and as this year's start to next year's end.
    /// </summary>
    public static bool CheckHoliday(holiday _h)
    {
        try
        {
            bool _in = false;
            // Dropping the time of day keeps the comparisons at whole days, so the end date counts
            // as inside the range for its whole day.
            DateTime currentDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
            // holiday.none is 0 and would index -1; that throws and the catch returns false.
            // ResetMusics and ResetTalks test for none before calling, so none never reaches this
            // line from them.
            DateTime prevStart = new DateTime(currentDate.Year - 1, holidayDates[(int)_h - 1].startMonth, holidayDates[(int)_h - 1].startDay);
            DateTime thisYearStart = new DateTime(currentDate.Year, holidayDates[(int)_h - 1].startMonth, holidayDates[(int)_h - 1].startDay);
            DateTime thisYearEnd = new DateTime(currentDate.Year, holidayDates[(int)_h - 1].endMonth, holidayDates[(int)_h - 1].endDay);
            DateTime nextYearEnd = new DateTime(currentDate.Year + 1, holidayDates[(int)_h - 1].endMonth, holidayDates[(int)_h - 1].endDay);
            // Plain range check, which decides halloween: October 15 to November 15 of the current
            // year, both ends inclusive.
            if (DateTime.Compare(currentDate, thisYearStart) >= 0 && DateTime.Compare(currentDate, thisYearEnd) <= 0)
            {
                _in = true;
            }
            else if (DateTime.Compare(thisYearEnd, thisYearStart) <= 0)
            {
                if (DateTime.Compare(currentDate, prevStart) >= 0 && DateTime.Compare(currentDate, thisYearEnd) <= 0)
                {
                    _in = true;
                }
                else if (DateTime.Compare(currentDate, thisYearStart) >= 0 && DateTime.Compare(currentDate, nextYearEnd) <= 0)
                {
                    _in = true;
                }
            }
            return _in;
        }
        catch
        {
            Debug.Log("CLOG Date Based Item Spawn not working");
            return false;
        }
    }
    public float maxCarVelocity;
    /// <summary>
    /// currentTempM is rewritten each frame in Update from the day-night temperature; outsideTempM
    /// sets its upper bound.
    /// </summary>
    public float currentTempM;
    public float outsideTempM;
    public float minSteamTemp;
    public float coolantEvaporateRate;
    public float minCarTemp;
    public float maxCarTemp;
    public float carMinStartTemp;
    public float carMaxStartTemp;
    public float minIdealCarTemp;
    public float maxIdealCarTemp;
    public float carNoPowerTemp;
    public static bool isSaving;
    public AudioClip[] CarCoolingSounds;
    public float minCoolSoundTemp;
    public float maxCoolSoundTemp;
    public float minCoolTimeMin, minCoolTimeMax, maxCoolTimeMin, maxCoolTimeMax, minCoolVolumeMin, minCoolVolumeMax, maxCoolVolumeMin, maxCoolVolumeMax, minCoolPitchMin, minCoolPitchMax, maxCoolPitchMin, maxCoolPitchMax;

    /// <summary>
    /// Scales how much extra temperature change speed adds in calcTempChange.
    /// </summary>
    public float tempChangeMoveModifier;
    /// <summary>
    /// Reused scratch fields for calcTempChange's intermediate values.
    /// </summary>
    private float tc;
    private float returntemp;
    private float tempdifvalue;
    /// <summary>
    /// Divides the ambient difference in calcTempChange; a larger value makes the size of the
    /// difference matter less.
    /// </summary>
    public float tempDifferenceModifier;

    /// <summary>
    /// Interior colliders handed to every sand storm's trigger modules by DoUpdInteriorTriggers.
    /// </summary>
    public List<Collider> interiorCols = new List<Collider>();

    /// <summary>
    /// Starts the reassignment as a coroutine on this controller, and only when the singleton
    /// exists.
    /// </summary>
    public void UpdInteriorTriggers()
    {
        if (M)
        {
            StartCoroutine(DoUpdInteriorTriggers());
        }
    }
    /// <summary>
    /// Sorts the interior colliders by squared distance to the player, waits one frame, then writes
    /// each collider into the matching slot of every sand storm's two trigger modules.
    /// </summary>
    IEnumerator DoUpdInteriorTriggers()
    {
        if (!M || !player)
        {
            yield break;
        }
        // Nearest first, so slot 0 of every storm's triggers receives the collider closest to the
        // player; the sorted order replaces the list for later callers too.
        interiorCols = interiorCols.OrderBy(x => (player.transform.position - x.transform.position).sqrMagnitude).ToList();
        yield return null;
        for (int i = 0; i < napszak.sandStorms.Count; i++)
        {
            for (int j = 0; j < interiorCols.Count; j++)
            {
                napszak.sandStorms[i].bt.SetCollider(j, interiorCols[j]);
                napszak.sandStorms[i].st.SetCollider(j, interiorCols[j]);
            }
        }
    }

    /// <summary>
    /// Invokes handlers in registration order on the calling thread. An exception from one handler
    /// is not caught here, so it propagates and the later handlers do not run; a handler that adds
    /// to or removes from ModEvents during the loop makes the enumerator throw.
    /// </summary>
    public static void CallModEvent(object sender, string eventType)
    {
        if (ModEvents.Count > 0)
        {
            foreach (ModEvent modEvent in ModEvents)
            {
                modEvent.Invoke(sender, eventType);
            }
        }
    }

    /// <summary>
    /// Overload for objects that do not move: speed 0 removes the motion term.
    /// </summary>
    public float calcTempChange(float currentTemp, float heatTransfer)
    {
        return calcTempChange(currentTemp, 0, heatTransfer);
    }
    /// <summary>
    /// Returns this frame's temperature step for an object at currentTemp moving toward the ambient
    /// napszak.temp. The step grows with the ambient gap, with speed relative to maxCarVelocity,
    /// with heatTransfer and with sleepModifier.
    /// </summary>
    public float calcTempChange(float currentTemp, float speed, float heatTransfer)
    {
        // The gap factor is clamped to 1..1000, so small differences still move the temperature at
        // the base rate. For example, ambient 20, current 80 and modifier 10 give |−60| / 10 = 6.
        tempdifvalue = Mathf.Clamp(Mathf.Abs((napszak.temp - currentTemp) / tempDifferenceModifier), 1, 1000);
        // The sign points toward the ambient temperature, and Time.deltaTime makes the step
        // frame-rate independent.
        tc = (((napszak.temp > currentTemp) ? 1 : -1)) * Time.deltaTime;
        // Continuing the example at 60 fps, speed 0, heatTransfer 60 and sleepModifier 1: −(1/60)
        // × (60/60) × 6 × 1 = −0.1 degrees this frame. At full speed the base part is multiplied
        // by 1 + tempChangeMoveModifier.
        returntemp = (tc + (tc * tempChangeMoveModifier * Mathf.InverseLerp(0, maxCarVelocity, speed))) * (heatTransfer / 60) * tempdifvalue * sleepModifier;
        return returntemp;
    }

    public List<GameObject> Grasss;
    public bool rizseshusi;

    /// <summary>
    /// Set by PressedEscape and consumed by DoAfterRender, so the menu opens only after the
    /// screenshot for its background has been taken.
    /// </summary>
    public bool enterMenu;

    public bool settingsOpen;

    public GameObject Audio;
    public AudioMixerGroup defGroup;
    public AudioMixer Mixer;
    public settingsscript SettingObj;
    public settingsscript.DrawDistanceSetting DDS;


    public gamemodesettingsscript.gamemodesettings GSettings;

    /// <summary>
    /// Time.time of death; Update measures the 14-second fade-out from it.
    /// </summary>
    public float deathTime;
    public bool died;
    public AudioClip SdeathBell;

    public AudioClip SSkidRoad;
    public AudioClip SSkidDirt;
    public float SkidRoadVolume;
    public float SkidRoadPitchMin;
    public float SkidRoadPitchMax;
    public float SkidDirtVolume;
    public float SkidDirtPitchMin;
    public float SkidDirtPitchMax;

    [Serializable]
    public class conditionmaterial
    {
        public string tipus;
        public bool colorOnly;
        public Material New;
        public Material Used;
        public Material Middle;
        public Material Old;
        public Material Rusty;
        public List<Color> colors;
    }
    public List<conditionmaterial> conditionmaterials;

    /// <summary>
    /// Sprites made by ActuallyTakeScreenShot are runtime objects that Unity does not free with the
    /// scene, so the current one is destroyed along with the controller.
    /// </summary>
    void OnDestroy()
    {
        if (menu.menuBackGroundImage.sprite != null)
        {
            Destroy(menu.menuBackGroundImage.sprite);
        }
    }

    public bool loadedRoads;
    public bool loaded;
    public float loadFreezeTime;
    public float loadFreezeTimeStart;

    /// <summary>
    /// True while a save is being loaded; FStart freezes time and physics for it, and Update clears
    /// it once terrain and save data are ready.
    /// </summary>
    public bool load;

    public bool multi;

    /// <summary>
    /// Pairs a prefab with its numeric id; ItemIDGive fills in the ids.
    /// </summary>
    [Serializable]
    public class ItemId { public GameObject prefab; public int id; }

    public List<ItemId> ItemIds;

    /// <summary>
    /// Numbers the entries by list position. Inserting or reordering entries changes every id after
    /// that point; for example, inserting at index 2 moves the former index-2 prefab to id 3.
    /// </summary>
    public void ItemIDGive()
    {
        for (int i = 0; i < ItemIds.Count; i++)
        {
            ItemIds[i].id = i;
        }
    }
    public int screenshotFactor;

    public PhysicMaterial slideMaterial;

    public LayerMask interiorLayer;

    public int seed;
    public string biome;

    #region RADIO

    /// <summary>
    /// Server-side or single-player radio step, called each frame from Update for the FM and AM
    /// channel lists. Each channel starts its first clip, or advances when the clip's elapsed time
    /// reaches its length; any change to a stock channel is then broadcast through
    /// RadioChannelMultiplayerUpd.
    /// </summary>
    public void RADIO(List<radioCH> _radio)
    {
        // Cleared on every call, so the flag only reflects changes made during this call.
        changedRadio = false;
        // With the developer flag on, F3 skips every channel to its next clip.
        if (rizseshusi && Input.GetKeyDown(KeyCode.F3))
        {
            for (int i = 0; i < _radio.Count; i++)
            {
                _radio[i].AdvanceRadio();
            }
            changedRadio = true;
        }
        for (int i = 0; i < _radio.Count; i++)
        {
            // A channel without a clip is started immediately, which is what fills all channels on
            // the first frames.
            if (_radio[i].currentClip == null)
            {
                _radio[i].AdvanceRadio();
                // Starting a custom channel does not count as a change, so only stock channels
                // cause a broadcast here.
                if (!_radio[i].custom) changedRadio = true;
            }
            else if (_radio[i].cTime >= _radio[i].currentClip.length)
            {
                radioTekeres = 0;
                _radio[i].AdvanceRadio();
                changedRadio = true;
            }
            else
            {
                // Elapsed time is measured with scaled Time.time, so it stops while the game is
                // paused at timeScale 0 and runs twice as fast while sleeping at timeScale 2.
                _radio[i].cTime = Time.time - _radio[i].startTime;
                if (_radio[i].cTime >= _radio[i].currentClip.length)
                {
                    radioTekeres = 0;
                    _radio[i].AdvanceRadio();
                    changedRadio = true;
                }
            }
        }
        if (changedRadio)
        {
            RadioChannelMultiplayerUpd();
        }
    }

    /// <summary>
    /// Client-side radio step: it only advances elapsed time from each channel's startTime; clip
    /// changes arrive from the server through RadioChannelFromMultiplayerUpd. Unscaled time is used
    /// here because UpdFromMulti also anchors startTime to unscaled time.
    /// </summary>
    public void RADIO2(List<radioCH> _radio)
    {
        for (int i = 0; i < _radio.Count; i++)
        {
            _radio[i].cTime = Time.unscaledTime - _radio[i].startTime;
        }
    }

    /// <summary>
    /// Only the host sends: for each FM and each AM channel it packs the current combined clip
    /// index from GetCurrentIndex and the elapsed time into parallel arrays and passes them to
    /// sns.s.SRadioChannel.
    /// </summary>
    public void RadioChannelMultiplayerUpd()
    {
        if (multi && sns.s.lobby.isServer)
        {
            int[] rfmclips = new int[radioChs.Count];
            float[] rfmcTimes = new float[radioChs.Count];
            for (int i = 0; i < rfmclips.Length; i++)
            {
                rfmclips[i] = radioChs[i].GetCurrentIndex();
                rfmcTimes[i] = radioChs[i].cTime;
            }
            int[] ramclips = new int[radioChsAM.Count];
            float[] ramcTimes = new float[radioChsAM.Count];
            for (int i = 0; i < ramclips.Length; i++)
            {
                ramclips[i] = radioChsAM[i].GetCurrentIndex();
                ramcTimes[i] = radioChsAM[i].cTime;
            }
            sns.s.SRadioChannel(rfmclips, rfmcTimes, ramclips, ramcTimes);
        }
    }

    /// <summary>
    /// Applies received radio state channel by channel, pairing local channels with array entries
    /// by position; extra local channels or extra received entries are ignored.
    /// </summary>
    public void RadioChannelFromMultiplayerUpd(int[] _fmClips, float[] _fmTimes, int[] _amClips, float[] _amTimes)
    {
        for (int i = 0; i < radioChs.Count && i < _fmClips.Length; i++)
        {
            radioChs[i].UpdFromMulti(i, _fmClips, _fmTimes);
        }
        for (int i = 0; i < radioChsAM.Count && i < _amClips.Length; i++)
        {
            radioChsAM[i].UpdFromMulti(i, _amClips, _amTimes);
        }
    }

    /// <summary>
    /// One radio station: pools of music and talk clips with optional per-clip volumes and holiday
    /// gates, plus the playback state of the clip now playing. Clips are drawn at random without
    /// repeats until a pool is empty, and music and talk alternate when both exist.
    /// </summary>
    [Serializable]
    public class radioCH
    {
        public string name;
        public float FR;
        public bool custom;
        public List<AudioClip> music;
        public List<AudioClip> talk;
        /// <summary>
        /// Per-clip volume by matching index; a missing entry or 0 means full volume.
        /// </summary>
        public List<float> musicVolume;
        public List<float> talkVolume;
        /// <summary>
        /// Per-clip holiday gate by matching index; these lists need at least as many entries as
        /// music and talk, since the reset methods index them directly.
        /// </summary>
        public List<holiday> musicHoliday;
        public List<holiday> talkHoliday;

        public AudioClip currentClip;
        public float currentVolume;
        /// <summary>
        /// Time value at which the current clip started, so the elapsed time is the clock minus
        /// startTime.
        /// </summary>
        public float startTime;
        public float cTime;
        public float cMaxTime;
        /// <summary>
        /// Indices not yet played since the last refill; a drawn index is removed, so no clip
        /// repeats until the pool empties and ResetMusics or ResetTalks refills it.
        /// </summary>
        public List<int> avaiableMusic;
        public List<int> avaiableTalk;
        /// <summary>
        /// True when the last pick was music; AdvanceRadio reads it to alternate.
        /// </summary>
        public bool Bmusic;

        /// <summary>
        /// Draws a random unplayed music index, refilling the pool first when it is empty, and
        /// resets the elapsed time. For example, with pool {0, 2, 5}, drawing 2 leaves {0, 5}.
        /// </summary>
        public void SelectRandomMusic()
        {
            Bmusic = true;
            startTime = Time.time;
            if (avaiableMusic.Count < 1)
            {
                ResetMusics();
            }
            int r = avaiableMusic[UnityEngine.Random.Range(0, avaiableMusic.Count)];
            avaiableMusic.Remove(r);
            cTime = 0f;
            currentClip = music[r];
            if(r < musicVolume.Count)
            {
                // A stored volume of 0 counts as unset and plays at 1.
                currentVolume = (musicVolume[r] == 0 ? 1f : musicVolume[r]);
            }
            else
            {
                currentVolume = 1f;
            }
            cMaxTime = currentClip.length;
        }
        public void SelectRandomTalk()
        {
            Bmusic = false;
            startTime = Time.time;
            if (avaiableTalk.Count < 1)
            {
                ResetTalks();
            }
            int r = avaiableTalk[UnityEngine.Random.Range(0, avaiableTalk.Count)];
            avaiableTalk.Remove(r);
            cTime = 0f;
            currentClip = talk[r];
            if (r < talkVolume.Count)
            {
                currentVolume = (talkVolume[r] == 0 ? 1f : talkVolume[r]);
            }
            else
            {
                currentVolume = 1f;
            }
            cMaxTime = currentClip.length;
        }
        /// <summary>
        /// Refills the music pool with every index whose holiday is none or is active today
        /// according to CheckHoliday.
        /// </summary>
        public void ResetMusics()
        {
            avaiableMusic.Clear();
            for (int i = 0; i < music.Count; i++)
            {
                if ((musicHoliday[i] == holiday.none) || (CheckHoliday(musicHoliday[i])))
                {
                    avaiableMusic.Add(i);
                }
            }
        }
        /// <summary>
        /// Same refill for talk clips using talkHoliday.
        /// </summary>
        public void ResetTalks()
        {
            avaiableTalk.Clear();
            for (int i = 0; i < talk.Count; i++)
            {
                if ((talkHoliday[i] == holiday.none) || (CheckHoliday(talkHoliday[i])))
                {
                    avaiableTalk.Add(i);
                }
            }
        }
        /// <summary>
        /// Moves a channel to its next clip. A custom channel asks customRadio for a random song
        /// when the setting allows it, logging any failure instead of throwing. Stock channels
        /// alternate: after music a talk clip is chosen if there is one, otherwise music again, and
        /// the reverse after talk.
        /// </summary>
        public void AdvanceRadio()
        {
            if (custom)
            {
                if (settingsscript.s.S.BCustomRadio)
                {
                    try
                    {
                        mainscript.M.customRadio.LoadRandomSong();
                    }
                    catch
                    {
                        Debug.Log("CLOG can't load custom song, no idea why, path: " + settingsscript.s.S.SCustomRadioPath);
                    }
                }
            }
            else
            {
                if (Bmusic)
                {
                    if (talk.Count > 0)
                    {
                        SelectRandomTalk();
                    }
                    else if (music.Count > 0)
                    {
                        SelectRandomMusic();
                    }
                }
                else
                {
                    if (music.Count > 0)
                    {
                        SelectRandomMusic();
                    }
                    else if (talk.Count > 0)
                    {
                        SelectRandomTalk();
                    }
                }
            }
        }
        /// <summary>
        /// Encodes the current clip as a single index for the network: talk clips keep their own
        /// index, and music clips are offset by the talk count. With 3 talk clips, music index 2
        /// becomes 5. It returns -1 when there is no clip, when both lists are empty or when the
        /// clip is in neither list.
        /// </summary>
        public int GetCurrentIndex()
        {
            if (currentClip == null || (talk == null || (talk != null && talk.Count < 1)) && (music == null || (music != null && music.Count < 1)))
            {
                return -1;
            }
            if (talk.Contains(currentClip))
            {
                return talk.IndexOf(currentClip);
            }
            else if (music.Contains(currentClip))
            {
                return talk.Count + music.IndexOf(currentClip);
            }
            return -1;
        }
        /// <summary>
        /// Decodes an index from GetCurrentIndex and restores that clip, its volume and its elapsed
        /// time; custom channels and negative indices are skipped. With 3 talk clips, 5 is not
        /// below 3, so 5 − 3 = 2 selects music[2].
        /// </summary>
        public void UpdFromMulti(int _i, int[] _clips, float[] _times)
        {
            if (custom || _clips[_i] < 0)
            {
                return;
            }
            if (_clips[_i] < talk.Count)
            {
                currentClip = talk[_clips[_i]];
                if (_clips[_i] < talkVolume.Count)
                {
                    currentVolume = (talkVolume[_clips[_i]] == 0 ? 1f : talkVolume[_clips[_i]]);
                }
                else
                {
                    currentVolume = 1f;
                }
            }
            else
            {
                _clips[_i] = _clips[_i] - talk.Count;
                if (_clips[_i] < music.Count)
                {
                    currentClip = music[_clips[_i]];
                    if (_clips[_i] < musicVolume.Count)
                    {
                        currentVolume = (musicVolume[_clips[_i]] == 0 ? 1f : musicVolume[_clips[_i]]);
                    }
                    else
                    {
                        currentVolume = 1f;
                    }
                }
            }
            if (currentClip == null)
            {
                return;
            }
            cTime = _times[_i];
            // Backdating startTime by the received elapsed time lets RADIO2 continue from the
            // server's position, e.g. elapsed 12 s at unscaled time 100 gives startTime 88.
            startTime = Time.unscaledTime - cTime;
            cMaxTime = Time.unscaledTime + currentClip.length;
        }
    }

    /// <summary>
    /// FM channels; radioChsAM holds the AM set. Both go through RADIO or RADIO2 and the
    /// multiplayer sync.
    /// </summary>
    public List<radioCH> radioChs;
    public List<radioCH> radioChsAM;
    public float radioTekeres;
    public float radioTekeresSpeed;

    public float FRTAM;
    public float FRTFM;

    public custommusicscript customRadio;
    /// <summary>
    /// Set during RADIO when any stock channel changed clip this frame.
    /// </summary>
    private bool changedRadio;
    #endregion

    public int RHLayer;
    public float InventoryTime;
    public float refreshedTime;
    public Sprite spriteNoItem;
    public Color InvSelected;
    public Color InvUnSelected;

    public GameObject tankcaphole;
    public float playerZoomFov;
    public float FplayerZoomFovM;

    #region AUDiO

    /// <summary>
    /// Renders the 360 view each frame while it is enabled: the screenshot camera is moved to the
    /// hidden camera if that is active, or to the player camera otherwise, rendered into a cubemap
    /// and converted into the equirectangular texture shown on Canvas360. Motion blur is switched
    /// off for this render and switched back on afterwards.
    /// </summary>
    public void Make360()
    {
        if (cam == null)
        {
            // The camera is found lazily on the first call and cached in cam.
            cam = player.saveScreenshotCam.GetComponent<Camera>();
        }
        if (player.hiddenCamEnabled)
        {
            player.hiddenCam.SetActive(false);
            player.saveScreenshotCam.transform.position = player.hiddenCam.transform.position;
            player.saveScreenshotCam.transform.rotation = player.hiddenCam.transform.rotation;
        }
        else
        {
            player.saveScreenshotCam.transform.position = player.Cam.transform.position;
            player.saveScreenshotCam.transform.rotation = player.Cam.transform.rotation;
        }

        player.ppc.MotionBlurOff();
        cam.RenderToCubemap(rtCubemap);
        rtCubemap.ConvertToEquirect(rtEquirect, Camera.MonoOrStereoscopicEye.Mono);
        player.ppc.MotionBlurOn();
    }

    public GameObject ExplosionRed;
    public GameObject ExplosionBlue;
    public GameObject ExplosionPaint;
    public Material heatHazeMaterial;
    public List<reflectionsscript> reflections;
    /// <summary>
    /// 0 red
    /// 1 jizz
    /// 2 blue
    /// 3 paint
    /// </summary>
    public GameObject GetExplosionType(int i)
    {
        switch (i)
        {
            case 0:
                return ExplosionRed;
            case 1:
                return ExplosionRed;
            case 2:
                return ExplosionBlue;
            case 3:
                return ExplosionPaint;

            default:
                return ExplosionRed;
        }
    }
    #endregion

    public bool showcrosshair2;

    public bool started = false;

    public float frsav;
    public float lastfr;
    public float frstep;

    public bool crsrLocked;

    public float minFov;
    public float maxFov;
    public float minDist;
    public float maxDist;
    public float rotSens;
    public float slideSens;

    public bool spawnedobjs;

    public Material noMirrorMaterial;
    public Material defMirrorMaterial;
    public RenderTexture defMirrorTexture;
    /// <summary>
    /// A planar mirror: its renderer, transform, the reflection camera with that camera's
    /// transform, the material shown when on, and the distance to the player that MirrorsUpdate
    /// uses for sorting.
    /// </summary>
    [Serializable]
    public class mirror
    {
        public Renderer R;
        public Transform T;
        public Camera C;
        public Transform CT;
        public Material mat;
        public RenderTexture rt;
        public float distance;
        private Vector3 planeNormalDirection;

        /// <summary>
        /// Shows either the mirror material or the shared no-mirror material. The camera is kept
        /// disabled so it never renders on its own, and renders once here only when turning on with
        /// _render set.
        /// </summary>
        public void Turn(bool turnOn, bool _render, bool _depth)
        {
            R.material = turnOn ? mat : mainscript.M.noMirrorMaterial;
            C.enabled = false;
            if (turnOn)
            {
                if (_render)
                {
                    C.Render();
                }
            }
        }

        /// <summary>
        /// Places the reflection camera at the mirror image of _cam across the mirror plane and
        /// renders with an oblique projection, so geometry behind the mirror surface is clipped.
        /// </summary>
        public void MoveReflectionCam(Camera _cam)
        {
            // Component of the camera's offset from the mirror along the mirror's up axis, which
            // is its plane normal.
            planeNormalDirection = Vector3.Project(_cam.transform.position - T.position, T.up);
            // Subtracting twice that component mirrors the position across the plane; a camera 1
            // unit above the mirror ends up 1 unit below it.
            CT.position = _cam.transform.position - planeNormalDirection * 2;
            // Forward and up are reflected the same way so the view is the mirror image; up is
            // negated first.
            CT.rotation = Quaternion.LookRotation(Vector3.Reflect(_cam.transform.forward, planeNormalDirection.normalized), Vector3.Reflect(-_cam.transform.up, planeNormalDirection.normalized));
            // Side of the plane the reflection camera is on, used to flip the clip-plane normal
            // toward the visible side.
            int planeSide = Math.Sign(Vector3.Dot(T.up, T.position - CT.position));
            // The clip plane passes through a point 0.04 units along the mirror's up axis,
            // expressed in the reflection camera's space.
            Vector3 ofs = C.worldToCameraMatrix.MultiplyPoint(T.position + T.up * 0.04f);
            Vector3 n = C.worldToCameraMatrix.MultiplyVector(T.up) * (float)planeSide;
            float d = -Vector3.Dot(ofs, n);
            Vector4 pp = new Vector4(n.x, n.y, n.z, d);
            // CalculateObliqueMatrix replaces the near plane with the given camera-space plane (n,
            // d), so everything on the far side of the mirror plane is cut away.
            C.projectionMatrix = _cam.CalculateObliqueMatrix(pp);
            C.Render();
        }
    }

    /// <summary>
    /// Snapshot of a rigidbody's mass and drag values, used to recreate an equivalent body later
    /// with AddRB.
    /// </summary>
    [Serializable]
    public class RBStore
    {
        public float mass;
        public float drag;
        public float angularDrag;

        public RBStore(Rigidbody rb)
        {
            mass = rb.mass;
            drag = rb.drag;
            angularDrag = rb.angularDrag;
        }

        /// <summary>
        /// An existing rigidbody is returned unchanged, without the stored values; only a newly
        /// added body receives them, with continuous dynamic collision.
        /// </summary>
        public Rigidbody AddRB(GameObject g)
        {
            if (g.GetComponent<Rigidbody>() != null)
            {
                return g.GetComponent<Rigidbody>();
            }
            Rigidbody rb = g.AddComponent<Rigidbody>();
            rb.mass = mass;
            rb.drag = drag;
            rb.angularDrag = angularDrag;
            rb.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
            return rb;
        }
    }

    [Serializable]
    public class partstuff
    {
        public string tipus;
        public float speed;
        public bool up;
        public bool down;
    }

    public List<mirror> Mirrors;
    /// <summary>
    /// The singleton, assigned in Awake; static helpers and nested classes such as fluidcontainer
    /// and mirror reach shared settings through it.
    /// </summary>
    public static mainscript M;
    public List<pplayermelle> pplayers;
    public Transform Head;

    public fpscontroller player;
    public carscript Car;

    public List<cheatedStuff> cheatedStuffs;

    /// <summary>
    /// Objects shifted together when the world is pulled back toward the origin in VisszaRakas.
    /// </summary>
    public List<visszarako> visszarakni;
    /// <summary>
    /// Objects told to recover when LandDownUnder runs; importantLookUnderMap holds the objects
    /// whose under-map state triggers that.
    /// </summary>
    public List<visszarako> lookUnderMap;
    public List<visszarako> importantLookUnderMap;
    public List<GameObject> eltuntet;

    public menuhandler menu;

    public List<carscript> Cars;

    public List<setcenterofmass> SetCenterOfMassList;

    public List<camscript> Cams;

    public List<GameObject> lights;
    /// <summary>
    /// kozlampakOn says whether the lamps may be on at all; kozlampakSwitchedOn is their actual
    /// current state, kept by TurnLamps.
    /// </summary>
    public bool kozlampakOn;
    public bool kozlampakSwitchedOn;

    public napszakvaltakozas napszak;

    public float lastFpsTime;

    public Transform[] skystuffs;

    public AudioClip[] collide0;
    public AudioClip[] collide1;
    public AudioClip[] collide2;
    public AudioClip[] collide3;

    public Color defCrosshairColor;
    public Color canFCrosshairColor;
    public Color canECrosshairColor;
    public Color canMMBCrosshairColor;

    public float minPourSpeedSound;
    public float maxPourSpeedSound;

    public float pourSpeed;
    public float fluidTuneSpeed;

    #region FUELSTUFF
    public float defConsumption;
    public float defOilConsumption;
    public float slowOilModifier;
    public List<GameObject> tankTexts;
    public bool tankTextsOn;
    [Serializable]
    public class fluidtype
    {
        public string name;
        public w lname;
        public fluidenum type;
        public Color color;
        public Color burnColor;
    }
    public Color CH2O;
    public Color COIL;
    public Color CALCOHOL;
    public Color CFUEL;
    public Color CBLOOD;
    public Transform TCustomSpaceMain;

    public enum fluidenum
    {
        gas,
        oil,
        alcohol,
        water,
        blood,
        diesel
    }
    public fluidtype[] fluids;
    /// <summary>
    /// Fluid types counted as explosive by fluidcontainer.isExplosive.
    /// </summary>
    public fluidenum[] explosivefluids = new fluidenum[] {
        fluidenum.gas,
        fluidenum.oil,
        fluidenum.diesel
    };
    [Serializable]
    public class fluid
    {
        public fluidenum type;
        public float amount;
        public fluid() { }
        public fluid(fluidenum _type, float _amount)
        {
            type = _type;
            amount = _amount;
        }
    }
    /// <summary>
    /// A container of mixed fluids with capacity maxC. Amounts are stored per type, and shares,
    /// colours and run capability are derived from the current mix on each call, reading settings
    /// through mainscript.M.
    /// </summary>
    [Serializable]
    public class fluidcontainer
    {
        public float maxC;
        public List<fluid> fluids;
        /// <summary>
        /// f and all are public scratch values: f holds the last computed share or explosive
        /// amount, and all holds the total as last computed by GetAmount.
        /// </summary>
        public float f;
        public float all;
        private int count;
        private float r;
        private float g;
        private float b;
        private float a;
        private float f2;
        bool van;

        public fluidcontainer()
        {
            fluids = new List<fluid>();
        }

        /// <summary>
        /// True when explosive fluids make up more than 40% of the contents and the total is above
        /// 0.2. For example, 0.3 gas with 0.2 water gives 0.3 / 0.5 = 0.6 and a total of 0.5, so
        /// the result is true.
        /// </summary>
        public bool isExplosive()
        {
            f = 0f;
            foreach (fluid fl in fluids)
            {
                foreach (fluidenum v in mainscript.M.explosivefluids)
                {
                    if (fl.type == v)
                    {
                        f += fl.amount;
                    }
                }
            }
            // GetAmount runs before all is read because C# evaluates left to right, so the total
            // check uses the fresh value. An empty container gives 0/0 = NaN, which fails the
            // comparison, so the result is false.
            return (f / GetAmount() > 0.4f && all > 0.2f);
        }
        /// <summary>
        /// Sums all amounts and also caches the sum in all.
        /// </summary>
        public float GetAmount()
        {
            all = 0f;
            foreach (fluid fl in fluids)
            {
                all += fl.amount;
            }
            return all;
        }
        /// <summary>
        /// Share of one type in the whole mix; 0 when the type is absent. For example, 1 oil in a
        /// total of 4 gives 0.25.
        /// </summary>
        public float GetPercent(fluidenum type)
        {
            foreach (fluid fl in fluids)
            {
                if (fl.type == type)
                {
                    return fl.amount / GetAmount();
                }
            }
            return 0f;
        }
        public void pour(fluidcontainer C2, float value, bool directPour)
        {
            pour(C2, value, directPour, false, null);
        }
        /// <summary>
        /// Moves value (scaled by sleepModifier) out of C2 into this container, split by C2's mix,
        /// so each type contributes value × its share. With directPour, C2 loses only what actually
        /// fitted here; without it C2 is left unchanged. Filtered types are subtracted again from
        /// this container. Nothing happens when C2 is empty.
        /// </summary>
        public void pour(fluidcontainer C2, float value, bool directPour, bool filter, List<fluidenum> toFilter)
        {
            if (C2.fluids.Count == 0)
            {
                return;
            }
            value *= mainscript.M.sleepModifier;
            foreach (fluid fl in C2.fluids)
            {
                f = C2.GetPercent(fl.type);

                if (directPour)
                {
                    // ChangeOne returns the clamped amount actually added, and its negation is
                    // taken from the source. With 1 free capacity and a request of 3, the source
                    // loses 1.
                    C2.ChangeOne(-ChangeOne(value * f, fl.type), fl.type);
                }
                else
                {
                    ChangeOne(value * f, fl.type);
                }
                if (filter && toFilter.Contains(fl.type))
                {
                    ChangeOne(-value * f, fl.type);
                }
            }
        }
        /// <summary>
        /// Adds amount of one type, clamped so a positive amount never exceeds the free capacity,
        /// and returns what was applied. With maxC 10 and 9 stored, +3 becomes +1. A positive
        /// amount of a new type creates its entry; a non-positive amount of a missing type returns
        /// 0 and adds nothing.
        /// </summary>
        public float ChangeOne(float amount, fluidenum type)
        {
            amount = Mathf.Clamp(amount, float.MinValue, maxC - GetAmount());
            foreach (fluid fl in fluids)
            {
                if (fl.type == type)
                {
                    fl.amount += amount;
                    return amount;
                }
            }
            if (amount <= 0)
            {
                return 0f;
            }
            fluid newf = new fluid();
            fluids.Add(newf);
            newf.type = type;
            newf.amount = amount;
            return amount;
        }
        /// <summary>
        /// Adds or removes amount across the existing fluids by their shares without changing which
        /// types are present; useSleep chooses whether sleepModifier scales it.
        /// </summary>
        public void ChangeWithoutMix(float amount, bool useSleep)
        {
            if (useSleep)
            {
                ChangeWithoutMix(amount);
            }
            else
            {
                foreach (fluid fl in fluids)
                {
                    fl.amount += amount * GetPercent(fl.type);
                }
            }
        }
        /// <summary>
        /// Each fluid's share is read from the current totals, which already include changes to
        /// fluids earlier in the list. With one fluid, 3 water plus 0.1 becomes 3.1 at
        /// sleepModifier 1.
        /// </summary>
        public void ChangeWithoutMix(float amount)
        {
            foreach (fluid fl in fluids)
            {
                fl.amount += amount * mainscript.M.sleepModifier * GetPercent(fl.type);
            }
        }
        /// <summary>
        /// Mixes the display colours by share: 50% water and 50% oil give the average of their two
        /// colours. Types index mainscript.M.fluids by their enum value, so that array must follow
        /// fluidenum order.
        /// </summary>
        public Color GetColor()
        {
            count = fluids.Count;
            r = 0f;
            g = 0f;
            b = 0f;
            a = 0f;
            for (int i = 0; i < fluids.Count; i++)
            {
                r += mainscript.M.fluids[(int)fluids[i].type].color.r * GetPercent(fluids[i].type);
                g += mainscript.M.fluids[(int)fluids[i].type].color.g * GetPercent(fluids[i].type);
                b += mainscript.M.fluids[(int)fluids[i].type].color.b * GetPercent(fluids[i].type);
                a += mainscript.M.fluids[(int)fluids[i].type].color.a * GetPercent(fluids[i].type);
            }
            return new Color(r, g, b, a);
        }
        /// <summary>
        /// Burn colour mix: each type's weight rises linearly from 0 at a 0% share to 1 at 15% or
        /// more, and from the second fluid on the running sum is halved after adding. For two
        /// fluids at full weight the result is (c0 + c1) × 0.5.
        /// </summary>
        public Color GetBurnColor()
        {
            count = fluids.Count;
            r = 0f;
            g = 0f;
            b = 0f;
            a = 0f;
            for (int i = 0; i < fluids.Count; i++)
            {
                r += mainscript.M.fluids[(int)fluids[i].type].burnColor.r * Mathf.InverseLerp(0, 0.15f, GetPercent(fluids[i].type));
                g += mainscript.M.fluids[(int)fluids[i].type].burnColor.g * Mathf.InverseLerp(0, 0.15f, GetPercent(fluids[i].type));
                b += mainscript.M.fluids[(int)fluids[i].type].burnColor.b * Mathf.InverseLerp(0, 0.15f, GetPercent(fluids[i].type));
                a += mainscript.M.fluids[(int)fluids[i].type].burnColor.a * Mathf.InverseLerp(0, 0.15f, GetPercent(fluids[i].type));
                if (i != 0)
                {
                    r *= 0.5f;
                    g *= 0.5f;
                    b *= 0.5f;
                    a *= 0.5f;
                }
            }
            return new Color(r, g, b, a);
        }
        /// <summary>
        /// Returns how well this fuel meets a required mix, as a value from 0 to 1: for each
        /// required type, its share here compared with the required share, taking the lowest. A
        /// required type of 100% gas against a 60% gas tank gives 0.6. A missing required type or
        /// an empty tank gives 0; an empty requirement gives 1.
        /// </summary>
        public float canRun(fluidcontainer consumption, float modifier)
        {
            if (fluids.Count == 0)
            {
                return 0;
            }
            f = 1f;
            foreach (fluid f3 in consumption.fluids)
            {
                van = false;
                foreach (fluid f4 in fluids)
                {
                    if (f4.type == f3.type)
                    {
                        van = true;
                        f2 = Mathf.InverseLerp(0, consumption.GetPercent(f3.type), GetPercent(f4.type));
                        if (f2 < f)
                        {
                            f = f2;
                        }
                    }
                }
                if (!van)
                {
                    return 0;
                }
            }
            return f;
        }
    }
    #endregion

    /// <summary>
    /// Counts frames after start in multiplayer; Update asks for start data once 20 have passed.
    /// </summary>
    public uint elapsedFrames;

    /// <summary>
    /// State for RandomHorrorSound: which night is counted, the night of the next sound, when it
    /// started and how long it lasts.
    /// </summary>
    private float randomhorrorsound;
    private float randomSoundTime;
    private float horrorduration;
    private int currentNight;
    private int selectedNight;
    private bool horroradded;
    private bool horrorplaying;
    /// <summary>
    /// Horror nights are drawn 1 to 5 nights apart; the int overload of Random.Range excludes its
    /// maximum, hence maxHorrorNight + 1.
    /// </summary>
    private int minHorrorNight = 1;
    private int maxHorrorNight = 5;

    /// <summary>
    /// Previous coordinate sample in kilometres, used to derive coordspeed for the coordinate
    /// overlay.
    /// </summary>
    private Vector3 lastPlayerPos;
    private float coordspeed;
    private float lastspeedtime;
    private Vector3 c;
    private Vector3 c2;
    public Transform world;
    public TerrainGenerationSettings terrainGenerationSettings;

    public ObjectGenerationScript objCountObj;
    public ObjectGenerationScript objCountMountain;
    public ObjectGenerationScript objCountBuilding;

    public itemPlaceRemoveScript itemPlaceRemove;

    /// <summary>
    /// Count of reflections enabled in the current ReflectionDisableDistance pass, and the time of
    /// that pass.
    /// </summary>
    private int reflectionDB;
    private float reflectionLastChecked;

    private bool showStats;
    private bool showStats2;

    public DataFromMenuScript DFMS;
    private randomUsableSet ru;

    public float AntialiasingJitterSpread;
    public float AntialiasingStationaryBlending;
    public float AntialiasingMotionBlending;
    public float AntialiasingSharpness;

    private Vector3 dirvissza;
    /// <summary>
    /// Milliseconds spent in the last recentering pass and the last under-map check, measured by
    /// DoVisszaRakas.
    /// </summary>
    public float visszaTime;
    public float underTime;

    public float crashSpeedMinBlood;
    public float crashSpeedMaxBlood;

    public float crashSpeedMinHorn;
    public float crashSpeedMaxHorn;

    public float crashSpeedMinFallOff;
    public float crashSpeedMaxFallOff;

    public float crashSpeedMaxFallOffMax;

    public float crashHornChance;

    public int minNumFallOff;
    public int maxNumFallOff;

    public int minNumFallOff2;
    public int maxNumFallOff2;

    #region FPSControl
    /// <summary>
    /// Number of player-distance recenterings so far, shown in the coordinate overlay.
    /// </summary>
    int visszarakva;

    public bool showcoord;
    public bool showstat;

    public bool godmode;

    public bool fly;
    /// <summary>
    /// Multiplier set by ChTSpeed for developer fly movement, which moves at teleportDistF, U or D
    /// units per second before modifiers.
    /// </summary>
    private float teleportspeed = 1;
    private float teleportspeedmodifier;

    private float teleportDistF = 50;
    private float teleportDistU = 50;
    private float teleportDistD = 50;
    #endregion
    public bool noRandom;

    public bool nemvissza;
    public bool dontUnder;

    public GameObject Sorry;

    public bool Showkmh;
    public bool showDevBacons;

    public ParticleSystem ParticleShootStart;
    public ParticleSystem ParticleShootEnd;
    public ParticleSystem[] FoodParticles;
    public ParticleSystem[] Particles;
    public GameObject[] ShootDecals;

    public bool Enabled360;
    public Camera Display360cam;
    public Camera cam;
    public GameObject Canvas360;
    public RenderTexture rtCubemap;
    public RenderTexture rtEquirect;

    public bool chatWasOpen;
    public float mapCamViewMinLean;
    public float mapCamViewMaxLean;
    public float mapCamViewMinLeanSpeed;
    public float mapCamViewMaxLeanSpeed;
    public float mapCamViewMinHeight;
    public float mapCamViewMaxHeight;
    public float mapCamViewChange;
    public float mapCamViewTimeAdd;
    public float mapCamViewRotLerp;
    public float mapCamViewLookLerp;
    public float pushForce;
    public float selfNotGroundedPushForce;
    public float repairValueDecrease;
    public float repairValueIncrease;
    public Transform magneticField;
    public TerrainManager terrainManager;
    public float autoSaveInterval;
    public float lastSaved;
    public float canAutosaveTime;
    /// <summary>
    /// Time.time when autosave conditions last failed; saving waits until canAutosaveTime seconds
    /// have passed without a failure.
    /// </summary>
    private float dontAutosaveTime;
    /// <summary>
    /// Set once an autosave screenshot was requested; the save runs on a later frame, after the
    /// screenshot exists.
    /// </summary>
    public bool saveNextFrame;
    public mainScript2 main2;

    public GameObject TestObj;

    public visszarako mainWorld;
    public visszarako mainRoadWorld;

    public List<digholescript2> holes;

    public int nyulAlive;
    public int nyulAll;

    public PostProcessVolume PPVDOF;
    public PostProcessVolume PPVMAIN;
    public PostProcessVolume PPVSunGlasses;
    public PostProcessProfile postProcessMain;
    public PostProcessProfile postProcessC64;
    AmbientOcclusion PPAmbientOcclusion;
    Bloom PPBloom;
    MotionBlur PPMotionBlur;
    ColorGrading PPColorGrading;
    DepthOfField PPDepthOfField;
    AutoExposure PPEyeAdaptation;

    public bool show3Dcrosshair;
    public Material crosshair3DMaterial;

    /// <summary>
    /// Seconds CapsLock has been held; a release under 0.25 s counts as a tap that toggles fly.
    /// </summary>
    private float capsDown;
    bool askedStartStuff;

    public Texture2D menuBackGroundSaveSprite;

    /// <summary>
    /// Registers this instance as M before anything else can reach it, keeps an existing
    /// mainScript2.s if one is already set, prepares the stat slots and language and settings, and
    /// starts the recentering coroutine, which keeps running while this component is enabled.
    /// </summary>
    public void Awake()
    {
        if (mainScript2.s == null)
        {
            mainScript2.s = main2;
        }
        M = this;
        lodsLast = -1;
        // 23 slots, indices 0 to 22, filled by the stat overlay in Update.
        StatStrings = new string[23];
        menu.language.FStart();
        menu.Settings.FStart();
        StartCoroutine(DoVisszaRakas());
    }

    /// <summary>
    /// TurnAngle with its result clamped to ±minmaxangle degrees.
    /// </summary>
    public static float TurnAngle(float a, float c, float minmaxangle)
    {
        return Mathf.Clamp(TurnAngle(a, c), -minmaxangle, minmaxangle);
    }
    /// <summary>
    /// Angle in degrees whose sine is a / c; the ratio is clamped to −1..1 so Asin never gets an
    /// invalid input. For example, a = 1 and c = 2 give 30°, and a = 3 with c = 2 gives 90°.
    /// </summary>
    public static float TurnAngle(float a, float c)
    {
        return Mathf.Asin(Mathf.Clamp(a / c, -1f, 1f)) * Mathf.Rad2Deg;
    }

    /// <summary>
    /// Refreshes the cached post-process settings from the main profile and flips colour grading on
    /// or off, so each call toggles it.
    /// </summary>
    public void ChUpdatePP()
    {
        postProcessMain.TryGetSettings(out PPAmbientOcclusion);
        postProcessMain.TryGetSettings(out PPBloom);
        postProcessMain.TryGetSettings(out PPMotionBlur);
        postProcessMain.TryGetSettings(out PPColorGrading);
        postProcessMain.TryGetSettings(out PPDepthOfField);
        postProcessMain.TryGetSettings(out PPEyeAdaptation);
        PPColorGrading.enabled.value = !(PPColorGrading.enabled.value);
    }

    /// <summary>
    /// Forces the given level on every registered LOD group and remembers it in lodsLast.
    /// </summary>
    public void SetLod(int _i)
    {
        lodsLast = _i;
        for (int i = 0; i < lods.Count; i++)
        {
            lods[i].ForceLOD(_i);
        }
    }

    /// <summary>
    /// Enters the death state: sleep ends, the death volume starts at weight 0 and Update ramps it
    /// up over 14 seconds from deathTime, and the HUD is hidden.
    /// </summary>
    public void Died()
    {
        sleeping = false;
        player.DeadV.weight = 0;
        player.deathSens = 0.8f;
        deathTime = Time.time;

        died = true;

        player.DeadV.enabled = true;

        showcrosshair2 = false;
    }

    /// <summary>
    /// Leaves the death state and shows the HUD again; the death fade stops ramping because Update
    /// only drives it while died is true.
    /// </summary>
    public void Revive()
    {
        died = false;
        player.DeadV.enabled = false;

        showcrosshair2 = true;
    }

    /// <summary>
    /// The inventory bar shows for InventoryTime seconds after this call.
    /// </summary>
    public void RefreshInventory()
    {
        refreshedTime = Time.time;
    }

    /// <summary>
    /// Repeats roughly every two seconds of real time: at the end of a frame it runs the
    /// recentering pass, waits one second, checks whether any important object is under the map,
    /// then waits another second. Real-time waits keep it running while timeScale is 0.
    /// </summary>
    IEnumerator DoVisszaRakas()
    {
        while (enabled)
        {
            yield return new WaitForEndOfFrame();
            visszaTime = Time.realtimeSinceStartup;
            if (!nemvissza)
            {
                // nemvissza switches off the recentering pass without stopping the loop.
                VisszaRakas();
            }
            visszaTime = (Time.realtimeSinceStartup - visszaTime) * 1000;
            yield return new WaitForSecondsRealtime(1f);
            underTime = Time.realtimeSinceStartup;
            // Fly mode and dontUnder skip the under-map check. The first important object found
            // under the map triggers LandDownUnder for the whole lookUnderMap list, then the loop
            // stops.
            if (!dontUnder && !fly)
            {
                foreach (visszarako v in importantLookUnderMap)
                {
                    if (v.isUnderMap())
                    {
                        LandDownUnder();
                        break;
                    }
                }
            }
            underTime = (Time.realtimeSinceStartup - underTime) * 1000;
            yield return new WaitForSecondsRealtime(1f);
        }
    }

    /// <summary>
    /// One-time game start, called from Update on the first frame while started is false. It
    /// prepares the menu and settings, finds the Player object, builds the custom-space root and
    /// the item ids, freezes time and physics while a save is loading, sets up grass materials,
    /// starts terrain and item placement, and applies the settings.
    /// </summary>
    public void FStart()
    {
        started = true;
        Debug.Log("CLOG VERSION: " + Application.version);
        UnityWebRequest f = new UnityWebRequest();
        f.url = "h";

        Debug.Log("CLOG mainscript FStart");
        crsrLocked = true;
        menu.FStart();
        menu.Menu.gameObject.SetActive(false);
        SettingObj = menu.Settings;
        SettingObj.gameObject.SetActive(false);
        SettingObj.FStart();
        player = GameObject.Find("Player").GetComponent<fpscontroller>();
        Head = player.Th;
        TCustomSpaceMain = new GameObject().transform;
        TCustomSpaceMain.gameObject.name = "CustomSpaceMain";
        TCustomSpaceMain.position = Vector3.zero;
        TCustomSpaceMain.gameObject.AddComponent<visszarako>();
        // Starting refreshedTime at −InventoryTime keeps the inventory bar hidden at start,
        // because Time.time − refreshedTime already equals InventoryTime.
        refreshedTime = -InventoryTime;
        ItemIDGive();
        // Loading freezes the simulation; Update keeps it frozen until the data and enough terrain
        // are ready.
        if (load)
        {
            Time.timeScale = 0f;
            Physics.autoSimulation = false;
            savedatascript.d.SetDataFromSave();
        }
        else
        {
            // Backdating the last sleep end by the cooldown makes sleep available at once, since
            // canSleep needs Time.time > sleepEndTime + minTimeBeforeSleep.
            sleepEndTime = Time.time - minTimeBeforeSleep;
        }
        lastSaved = Time.time;

        // Grass-on uses terrain plus grass materials and grass-off uses terrain alone.
        MsGrassOn = new Material[2];
        MsGrassOn[0] = MTerrain;
        MsGrassOn[1] = MGrass;

        MsGrassOff = new Material[1];
        MsGrassOff[0] = MTerrain;
        if (terrainGenerationSettings != null)
        {
            terrainGenerationSettings.FStart();
        }
        if (itemPlaceRemove != null)
        {
            itemPlaceRemove.FStart();
        }
        // For example, sleepTimeInGame 480 and sleepRealTime 10 give 480 / 10 × 0.5 = 24.
        sleepModifierDef = sleepTimeInGame / sleepRealTime * 0.5f;
        selectedNight = UnityEngine.Random.Range(minHorrorNight, maxHorrorNight + 1);
        elapsedFrames = 0;
        askedStartStuff = false;
        SettingsRefreshed();
    }

    /// <summary>
    /// Formats a number with the given format string, e.g. "{0:0.0}" with 3.14159 gives "3.1".
    /// </summary>
    public static string SRound(float pF, string pI)
    {
        return string.Format(pI, pF);
    }

    public void PressedContinue()
    {
        BackFromMenu();
    }

    /// <summary>
    /// Returns to play: hides the VR cursor, unpauses rigidbodies, locks the cursor, restores the
    /// game cameras, frees the menu background sprite and, in multiplayer, hides the lobby and
    /// resends the radio state.
    /// </summary>
    public void BackFromMenu()
    {
        mainScript2.s.VRCursor.gameObject.SetActive(false);
        UnPauseRBs();
        crsrLocked = true;
        menu.menuBackgroundObj.SetActive(false);
        player.mainCam.gameObject.SetActive(true);
        player.skyCamera.gameObject.SetActive(true);
        Destroy(menu.menuBackGroundImage.sprite);
        menu.Menu.SetActive(false);
        if (sns.s != null)
        {
            sns.s.lobby.PressedHide();
            RadioChannelMultiplayerUpd();
        }
        s3d.UpdCanv(false);
    }

    /// <summary>
    /// Counts each night once when napszak.este turns true. When the count reaches selectedNight,
    /// the next horror night is set 1 to 5 nights later and a horror sound plays for 5 to 15
    /// seconds. For example, with currentNight 3 and selectedNight 3, a roll of 2 sets the next one
    /// to night 5.
    /// </summary>
    public void RandomHorrorSound()
    {
        if (napszak.este)
        {
            if (!horroradded)
            {
                horroradded = true;
                currentNight++;
                if (currentNight >= selectedNight)
                {
                    selectedNight = currentNight + UnityEngine.Random.Range(minHorrorNight, maxHorrorNight + 1);
                    horrorduration = UnityEngine.Random.Range(5f, 15f);
                    horrorplaying = true;
                    randomSoundTime = Time.time;
                    randomhorrorsound = UnityEngine.Random.Range(0f, 1f);
                }
            }
        }
        else
        {
            horroradded = false;
            horrorplaying = false;
        }
        // Stops the sound once its duration has passed since randomSoundTime, including while it
        // is still night.
        if (Time.time - randomSoundTime > horrorduration)
        {
            player.Shorror.Stop();
            horrorplaying = false;
        }
        if (horrorplaying && !player.Shorror.isPlaying)
        {
            player.Shorror.Play();
        }
    }

    #region STATS
    #region DEATHSAVE
    public static void DistanceReset()
    {
        PlayerPrefs.SetFloat("DistanceDriven", 0);
    }
    /// <summary>
    /// Adds to both the save's driven distance and the PlayerPrefs total; the PlayerPrefs total
    /// keeps growing across saves until DistanceReset.
    /// </summary>
    public static void DistanceWrite(float p)
    {
        savedatascript.d.properties.driven += p;
        PlayerPrefs.SetFloat("DistanceDriven", DistanceRead() + p);
    }
    public static float DistanceRead()
    {
        return PlayerPrefs.GetFloat("DistanceDriven");
    }
    #endregion

    #region SAVEPATH
    /// <summary>
    /// Stores the last used save path together with its version in PlayerPrefs.
    /// </summary>
    public static void SetLastSavePath(string _name, string _version)
    {
        PlayerPrefs.SetString("LastSavePath", _name);
        SetLastSaveVersion(_version);
    }
    public static string GetLastSavePath()
    {
        return PlayerPrefs.GetString("LastSavePath");
    }
    public static void SetLastSaveVersion(string _version)
    {
        PlayerPrefs.SetString("LastSaveVersion", _version);
    }
    public static string GetLastSaveVersion()
    {
        return PlayerPrefs.GetString("LastSaveVersion");
    }
    public static void SetLastSaveName(string _name)
    {
        PlayerPrefs.SetString("LastSaveName", _name);
    }
    public static string GetLastSaveName()
    {
        return PlayerPrefs.GetString("LastSaveName");
    }
    #endregion
    #endregion

    /// <summary>
    /// Waits for the end of the frame so the screenshot camera sees a finished frame, takes the
    /// screenshot unless the player is dead, then opens the menu if escape requested it.
    /// </summary>
    IEnumerator DoAfterRender()
    {
        yield return new WaitForEndOfFrame();
        if (!died)
        {
            ActuallyTakeScreenShot();
        }
        if (enterMenu)
        {
            enterMenu = false;
            OpenMenuWithEscape();
        }
    }

    /// <summary>
    /// Renders the player view into a 320×180 texture through the screenshot camera and makes it
    /// the menu background sprite. Motion blur is switched back on here to match TakeScreenShot.
    /// </summary>
    public void ActuallyTakeScreenShot()
    {
        player.saveScreenshotCam.transform.position = player.Cam.transform.position;
        player.saveScreenshotCam.transform.rotation = player.Cam.transform.rotation;

        // RGBAHalf keeps colour values above 1 from the render; the texture is also the image
        // passed to the autosave.
        menuBackGroundSaveSprite = new Texture2D(320, 180, TextureFormat.RGBAHalf, false);
        RenderTexture rt = new RenderTexture(320, 180, 0);
        player.saveScreenshotCam.targetTexture = rt;
        player.saveScreenshotCam.Render();
        player.ppc.MotionBlurOn();
        // ReadPixels copies from the active render texture, so rt has to be made active first.
        RenderTexture.active = rt;
        menuBackGroundSaveSprite.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
        menuBackGroundSaveSprite.Apply();

        Destroy(rt);

        menu.menuBackGroundImage.sprite = Sprite.Create(menuBackGroundSaveSprite, new Rect(0.0f, 0.0f, 320, 180), new Vector2(0.5f, 0.5f), 100.0f);
    }

    /// <summary>
    /// Shows the pause menu: the seed field is filled, rigidbodies are paused, the cursor is
    /// unlocked and all mirrors are turned off. Outside VR the game cameras are swapped for the
    /// screenshot background unless the player is dead.
    /// </summary>
    public void OpenMenuWithEscape()
    {
        menu.IF_Seed.text = TerrainGenerationSettings.staticReference.seed.ToString() ?? "";
        PauseRBs();
        menu.Menu.gameObject.SetActive(true);
        if (settingsOpen)
        {
            SettingObj.Open();
        }
        crsrLocked = false;
        foreach (mirror item in Mirrors)
        {
            item.Turn(false, false, false);
        }
        if (!died)
        {
            if (!XRSettings.enabled)
            {
                menu.menuBackgroundObj.SetActive(true);
                player.mainCam.gameObject.SetActive(false);
                player.skyCamera.gameObject.SetActive(false);
            }
        }
        else
        {
            menu.menuBackgroundObj.SetActive(false);
        }
        if (XRSettings.enabled)
        {
            s3d.UpdCanv(true);
            mainScript2.s.VRCursor.gameObject.SetActive(true);
            mainScript2.s.VRCursor.position = player.canvasPos.position;
        }
        else
        {
            s3d.CanvReset();
        }
    }

    /// <summary>
    /// Turns motion blur off before the frame renders, so the end-of-frame capture in DoAfterRender
    /// is taken without it.
    /// </summary>
    public void TakeScreenShot()
    {
        player.ppc.MotionBlurOff();
        StartCoroutine(DoAfterRender());
    }

    /// <summary>
    /// Escape in play takes a screenshot and opens the menu on the following end of frame. While a
    /// key rebind is pending it cancels the rebind; while a save slot is selected it does nothing;
    /// otherwise it restores mirrors, continues the game and closes settings.
    /// </summary>
    public void PressedEscape()
    {
        if (crsrLocked)
        {
            menu.TextVRRecenter.text = l.g(w.vrrecenter) + ": " + settingsscript.s.S.inputs[(int)inputscript.IN.vrRecenter].GetName();
            enterMenu = true;
            TakeScreenShot();
            menu.RandomImage();
        }
        else if (settingsOpen && SettingObj.waitingForInput)
        {
            SettingObj.waitingForInput = false;
            SettingObj.ButtonsDeselect();
        }
        else if (menu.SaveLoadObject.activeSelf && menu.saveScreen.selected)
        {
        }
        else
        {
            #region Mirrors
            foreach (mirror item in Mirrors)
            {
                item.Turn(settingsscript.s.S.BMirrors, false, false);
            }
            #endregion

            menu.PressedContinue();

            if (settingsOpen)
            {
                SettingObj.PBack(true);
                SettingObj.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Saves a 4096-wide 360° JPEG named with a timestamp into a Screenshots folder, creating it if
    /// needed and falling back to the base path when creation fails. The capture uses the hidden
    /// camera's pose when that camera is active.
    /// </summary>
    public void Make360Screenshot()
    {
        string _nameP = "Screenshots";
        string savepath = pathscript.path() + "/" + _nameP + "/";
        if (!Directory.Exists(savepath))
        {
            Debug.Log("CLOG Screenshot Folder Doesn't Exists, Trying To Create");
            try
            {
                Directory.CreateDirectory(savepath);
                Debug.Log("CLOG Screenshot Folder Created");
            }
            catch
            {
                savepath = pathscript.path() + "/";
                Debug.Log("CLOG Failed to Create Screenshot Folder");
            }
        }
        else
        {
            Debug.Log("CLOG Screenshot Folder Exists");
        }
        Debug.Log("CLOG Screenshot Path: " + savepath);

        DateTime thisDay = DateTime.Now;
        string num = thisDay.ToString("yyyy-MM-dd_HHmm_ss");
        string savePos = savepath + "/" + "TLD360scrnsht_" + num;

        player.ppc.MotionBlurOff();
        if (player.hiddenCamEnabled)
        {
            player.saveScreenshotCam.transform.position = player.hiddenCam.transform.position;
            player.saveScreenshotCam.transform.rotation = player.hiddenCam.transform.rotation;
        }
        else
        {
            player.saveScreenshotCam.transform.position = player.Cam.transform.position;
            player.saveScreenshotCam.transform.rotation = player.Cam.transform.rotation;
        }
        byte[] b = I360Render.Capture(4096, true, player.saveScreenshotCam, true);
        player.ppc.MotionBlurOn();
        File.WriteAllBytes(savePos + ".jpg", b);
    }

    /// <summary>
    /// True for the host and for single player without a pending join; such instances run radio
    /// selection themselves instead of following the server.
    /// </summary>
    public bool isServerOrNoMulti()
    {
        return (!multi && (!sns.s.lobby.joining)) || (multi && sns.s.lobby.isServer);
    }
    /// <summary>
    /// Per-frame driver; the order matters because later steps read state set earlier in the same
    /// frame, such as rizseshusi, died, sleeping and crsrLocked.
    /// </summary>
    void Update()
    {
        #region PhysicLcoks
        // Basket locks refresh every 0.5 s and the others after more than 1.5 s, counted from the
        // last refresh.
        if (Time.time - lastPhysicsLockTime0 >= 0.5f)
        {
            UpdPhysicsLock0();
        }
        if (Time.time - lastPhysicsLockTime1> 1.5f)
        {
            UpdPhysicsLock1();
        }
        #endregion

        #region MultiplayerStartStuff

        // In multiplayer, start data is requested once, after 20 frames have passed.
        if (multi && !askedStartStuff)
        {
            if (elapsedFrames < 20) 
            { 
                elapsedFrames++; 
            }
            else
            {
                sns.s.SAskStartStuff();
                askedStartStuff = true;
            }
        }

        #endregion
        #region 360Screenshot
        if (inputscript.i.GetKeyDown(inputscript.IN.screenshot360))
        {
            Make360Screenshot();
        }
        if (inputscript.i.GetKeyDown(inputscript.IN.camera360))
        {
            Enabled360 = !Enabled360;
            player.hiddenCam.SetActive(player.hiddenCamEnabled);
        }
        // The 360 view renders only while playing, with the cursor locked.
        if (Enabled360 && crsrLocked)
        {
            Display360cam.enabled = true;
            Canvas360.SetActive(true);
            Make360();
        }
        else
        {
            Display360cam.enabled = false;
            Canvas360.SetActive(false);
        }
        #endregion
        if (!started)
        {
            FStart();
        }
        // Derived anew each frame from the menu toggle; every developer feature below depends on
        // it.
        rizseshusi = false;
        if (menu.Kaposztaleves != null && menu.TBabfozelek.isOn)
        {
            rizseshusi = true;
        }

        if (rizseshusi)
        {
            // Only a short tap toggles fly, because capsDown still holds the held time on the
            // frame of release, and a hold of 0.25 s or longer is ignored.
            if (Input.GetKeyUp(KeyCode.CapsLock) && capsDown < 0.25f)
            {
                fly = !fly;
                if (player.RB != null)
                {
                    player.RB.useGravity = !fly;
                }
                else
                {
                    player.transform.root.GetComponent<Rigidbody>().useGravity = !fly;
                }
            }
            if (Input.GetKey(KeyCode.CapsLock))
            {
                capsDown += Time.deltaTime;
            }
            else
            {
                capsDown = 0;
            }
            if (Input.GetKeyDown(KeyCode.F4))
            {
                TestObj.SetActive(!TestObj.activeSelf);
            }
            if (Input.GetKeyDown(KeyCode.F8))
            {
                // Spawns a test ragdoll one unit in front of the player, turned to face the
                // player, moving at half the player's velocity.
                Rigidbody prb = player.GetComponentInParent<Rigidbody>();
                Vector3 pVelocity = Vector3.zero;
                if (prb != null)
                {
                    pVelocity = prb.velocity * 0.5f;
                }
                SpawnRagdol(testRagdolPrefab, player.transform.position + player.transform.forward, player.transform.rotation * Quaternion.Euler(0f, 180f, 0f), pVelocity);
            }
            if (Input.GetKeyDown(KeyCode.End))
            {
                player.depthscreenshot.TurnForce();
            }

            if (player.Car == null)
            {
                if (Input.GetKeyDown(KeyCode.Alpha0) || Input.GetKeyDown(KeyCode.BackQuote))
                {
                    menu.Kaposztaleves.LastSpawn();
                }
            }
        }

        // While playing, the frame cap follows the settings, with −1 meaning uncapped; in menus
        // the rate is capped at 30.
        if (crsrLocked)
        {
            if (settingsscript.s.S.BEnableFpsLimit)
            {
                Application.targetFrameRate = (int)settingsscript.s.S.FFPSLimit;
            }
            else
            {
                Application.targetFrameRate = -1;
            }
        }
        else
        {
            Application.targetFrameRate = 30;
        }
        if (settingsscript.s.S.BReflection)
        {
            ReflectionDisableDistance();
        }
        if (showcrosshair2)
        {
            if (showcoord)
            {
                menu.TCoord.gameObject.SetActive(true);
                // Samples position every 0.1 s in kilometres, relative to the world transform when
                // there is one. Distance × 10 gives km per second and × 3600 km/h: 0.00278 km in
                // 0.1 s gives about 100 km/h.
                if (Time.time - lastspeedtime >= 0.1f)
                {
                    if (world == null)
                    {
                        c2 = Vector3.zero;
                    }
                    else
                    {
                        c2 = world.InverseTransformPoint(player.transform.position);
                    }
                    c = c2 * 0.001f;
                    lastspeedtime = Time.time;
                    coordspeed = (c - lastPlayerPos).magnitude * 10 * 3600;
                    lastPlayerPos = c;
                }
                Color t = TerrainGenerator.TG.GetTerrainColor(player.transform.position, true);
                // Format slots 0 to 4 are km coordinates, the distance from the origin and the
                // speed; 5 to 8 the raw position and its length; 9 the recentering count; 10 to 12
                // the world-local metres; 13 the target distance, with −1 when there is no target;
                // 14 to 17 the terrain colour; 18 the biome.
                menu.TCoord.text = string.Format("X {0:0}" + "\t\t {5:0.000}" + "\t\t {10:0.000}" + "\n" + "Y {1:0}" + "\t\t {6:0.000}" + "\t\t {11:0.000}" + "\n" + "Z {2:0}" + "\t\t {7:0.000}" + "\t\t {12:0.000}" + "\n" + "{3:0} km" + "\t\t {8:0.000}" + "\n" + "{4:0} km/h" + "\t\t {9:0}" + "\n" + "targetDist: {13:0.0}" + "\nR:{14:0.00}\nG:{15:0.00}\nB:{16:0.00}\nA:{17:0.00}\n{18:0}", c.x, c.y, c.z, c.magnitude, coordspeed, player.transform.position.x, player.transform.position.y, player.transform.position.z, player.transform.position.magnitude, visszarakva, c2.x, c2.y, c2.z, player.currentTarget == null ? -1f : (player.transform.position - player.currentTarget.transform.position).magnitude,
                    t.r, t.g, t.b, t.a, TerrainGenerator.TG.GetBiome(player.transform.position, true));
            }
            else
            {
                menu.TCoord.gameObject.SetActive(false);
            }
            if (showstat)
            {
                menu.TStat.gameObject.SetActive(true);
                RaycastHit hit;

                // Stat overlay: casts along the camera within the player's reach and fills
                // StatStrings from components on the hit collider's parents, showing "-" where a
                // component is missing.
                if (Physics.Raycast(player.Cam.transform.position, player.Cam.transform.forward, out hit, player.FrayRange, statLayer))
                {
                    Rigidbody rb = hit.collider.GetComponentInParent<Rigidbody>();
                    massScript ms = hit.collider.GetComponentInParent<massScript>();
                    enginescript e = hit.collider.GetComponentInParent<enginescript>();
                    partconditionscript pc = hit.collider.GetComponentInParent<partconditionscript>();
                    randomTypeSelector rts = hit.collider.GetComponentInParent<randomTypeSelector>();
                    tosaveitemscript tsis = hit.collider.GetComponentInParent<tosaveitemscript>();
                    usablescript us = hit.collider.GetComponentInParent<usablescript>();
                    if (tsis == null)
                    {
                        StatStrings[0] = "-";
                        StatStrings[1] = "-";
                        StatStrings[17] = "-";
                        StatStrings[18] = "-";
                        StatStrings[19] = "-";
                        StatStrings[20] = "-";
                        StatStrings[21] = "-";
                    }
                    else
                    {
                        // Category 0 reads the id as an item enum name and category 1 as a
                        // building enum name; other categories leave slots 0 and 1 as they were.
                        if (tsis.category == 0)
                        {
                            StatStrings[0] = tsis.category.ToString() + " (item)";
                            StatStrings[1] = ((itemdatabase.i)tsis.id).ToString() + " (" + tsis.id.ToString() + ")";
                        }
                        else if (tsis.category == 1)
                        {
                            StatStrings[0] = tsis.category.ToString() + " (building)";
                            StatStrings[1] = ((itemdatabase.b)tsis.id).ToString() + " (" + tsis.id.ToString() + ")";
                        }
                        StatStrings[17] = tsis.claimed.ToString() ?? "";
                        StatStrings[18] = tsis.mppickedup.ToString() ?? "";
                        StatStrings[19] = tsis.mpstored.ToString() ?? "";
                        StatStrings[20] = tsis.mpequipped.ToString() ?? "";
                        StatStrings[21] = tsis.idInSave.ToString() ?? "";
                    }

                    StatStrings[2] = hit.transform.name ?? "";
                    StatStrings[3] = hit.collider.name ?? "";
                    StatStrings[4] = ms == null ? "-" : (ms.OwnMass().ToString() ?? "");
                    StatStrings[5] = ms == null ? "-" : (ms.Mass().ToString() ?? "");
                    StatStrings[6] = rb == null ? "-" : (rb.mass.ToString() ?? "");
                    StatStrings[7] = e == null ? "-" : (e.temp.ToString() ?? "");
                    StatStrings[9] = pc == null ? "-" : (pc.state.ToString() ?? "");
                    StatStrings[10] = pc == null ? "-" : (pc.state2.ToString() ?? "");
                    StatStrings[11] = pc == null ? "-" : (pc.state3.ToString() ?? "");
                    StatStrings[12] = rts == null ? "-" : (rts.rtipus.ToString() ?? "");
                    StatStrings[13] = us == null ? "-" : (us.xRot.ToString() ?? "");
                    StatStrings[14] = us == null ? "-" : (us.yRot.ToString() ?? "");
                    StatStrings[15] = us == null ? "-" : (us.slideValue.ToString() ?? "");
                    StatStrings[16] = us == null ? "-" : (us.GetValue().ToString() ?? "");
                    StatStrings[22] = us == null ? "-" : (us.currentTurnState.ToString() ?? "");
                }
                else
                {
                    // A miss resets every slot; slot 8 is filled again just below.
                    for (int i = 0; i < StatStrings.Length; i++)
                    {
                        StatStrings[i] = "-";
                    }
                }
                StatStrings[8] = napszak.temp.ToString() ?? "";
                menu.TStat.text = "\n " + "Category:\t" + StatStrings[0] +
                    "\n " + "ID:\t" + StatStrings[1] +
                    "\n " + "Name:\t" + StatStrings[2] +
                    "\n " + "Collider Name:\t" + StatStrings[3] +
                    "\n " + "Own Mass:\t" + StatStrings[4] +
                    "\n " + "Mass:\t" + StatStrings[5] +
                    "\n " + "RB.Mass:\t" + StatStrings[6] +
                    "\n " + "Temp:\t" + StatStrings[7] +
                    "\n " + "Ambient Temp:\t" + StatStrings[8] +
                    "\n " + "State1:\t" + StatStrings[9] +
                    "\n " + "State2:\t" + StatStrings[10] +
                    "\n " + "State3:\t" + StatStrings[11] +
                    "\n " + "Type:\t" + StatStrings[12] +
                    "\n " + "Door.X:\t" + StatStrings[13] +
                    "\n " + "Door.Y:\t" + StatStrings[14] +
                    "\n " + "Door.Slide:\t" + StatStrings[15] +
                    "\n " + "Door.Value:\t" + StatStrings[16] +
                    "\n " + "Door.currentTurnState:\t" + StatStrings[22] +
                    "\n " + "mpclaimed:\t" + StatStrings[17] +
                    "\n " + "mppickedup:\t" + StatStrings[18] +
                    "\n " + "mpstored:\t" + StatStrings[19] +
                    "\n " + "mpequipped:\t" + StatStrings[20] +
                    "\n " + "mpID:\t" + StatStrings[21] +
                    "\n";

            }
            else
            {
                menu.TStat.gameObject.SetActive(false);
            }
        }
        else
        {
            menu.TCoord.gameObject.SetActive(false);
        }

        RandomHorrorSound();

        if (!saveNextFrame)
        {
            menu.GAutoSaving.SetActive(false);
        }

        // Maps ambient temperature from the first night value to the first day-plus-noon value
        // onto 0..outsideTempM; halfway between them gives half of outsideTempM.
        currentTempM = Mathf.Lerp(0f, outsideTempM, Mathf.InverseLerp(napszak.tempNights[0], napszak.tempDays[0] + napszak.tempAddNoons[0], napszak.temp));
        // Converts the linear volume to mixer decibels as ln(v) × 20, so 0.5 gives about −13.9 and
        // the 0.001 floor about −138.
        Mixer.SetFloat("MasterVolume", Mathf.Log(Mathf.Clamp(settingsscript.s.S.FSound, 0.001f, 1f)) * 20);
        if (died)
        {
            sleepModifier = 1f;
            menu.GAutoSaving.SetActive(false);

            // 0 at death to 1 after 14 seconds; it drives the death volume weight, lowers look
            // sensitivity from 0.8 to 0 and fades the master volume.
            float dtm = Mathf.InverseLerp(0f, 14f, Time.time-deathTime);
            player.DeadV.weight = dtm;
            player.deathSens = Mathf.Lerp(0.8f, 0f, dtm);
            // When the fade completes while playing, multiplayer respawns the player and single
            // player returns to the menu scene.
            if (player.DeadV.weight == 1f && crsrLocked)
            {
                if (multi)
                {
                    player.Respawn();
                }
                else
                {
                    crsrLocked = false;
                    SetCursorVisible(true);
                    menu.GLoadText.SetActive(true);
                    SceneManager.LoadScene("SceneMenu");
                }
            }
#region GAMEOVER SLEEP
            Mixer.SetFloat("MasterVolume", Mathf.Log(Mathf.Clamp(Mathf.Lerp(settingsscript.s.S.FSound, 0f, dtm), 0.001f, 1f)) * 20);
            #endregion
        }
        else
        {
            Mixer.SetFloat("PlayerEar", Mathf.Log(Mathf.Clamp(player.hearing, 0.001f, 1f)) * 20);
            if (crsrLocked)
            {
                // ln(1) × 20 is 0 dB, leaving in-game audio unattenuated.
                Mixer.SetFloat("InGame", Mathf.Log(1f) * 20);
                // Autosave runs only while playing, with autosave on, outside a car if so
                // configured, and while grounded and not holding, pushing or sleeping. Any failed
                // condition restarts the stable-time window through dontAutosaveTime.
                if (settingsscript.s.S.BAutoSave)
                {
                    if (!player.Bsitting || !settingsscript.s.S.BDisableAutoSaveInCar)
                    {
                        if (player.lastGrounded && player.pickedUp == null && !inputscript.i.pickup && !inputscript.i.push && !sleeping && !player.pushgripping)
                        {
                            if (Time.time - dontAutosaveTime > canAutosaveTime)
                            {
                                // The save happens on a later frame than the request, so the
                                // screenshot taken at the end of the request frame is ready to
                                // store with it.
                                if (saveNextFrame)
                                {
                                    lastSaved = Time.time;
                                    saveNextFrame = false;
                                    Debug.Log("CLOG Trying to autosave");
                                    menu.saveScreen.Save(menuBackGroundSaveSprite, menu.saveScreen.autosaveName);
                                    Debug.Log("CLOG Autosave succesful");
                                    menu.GAutoSaving.SetActive(false);
                                }
                                // When the interval has elapsed, a screenshot is requested and the
                                // save is marked for the next eligible frame.
                                if (Time.time - lastSaved >= autoSaveInterval)
                                {
                                    TakeScreenShot();
                                    saveNextFrame = true;
                                    menu.GAutoSaving.SetActive(showcrosshair2);
                                }
                            }
                        }
                        else
                        {
                            dontAutosaveTime = Time.time;
                        }
                    }
                    else
                    {
                        dontAutosaveTime = Time.time;
                    }
                }
                else
                {
                    dontAutosaveTime = Time.time;
                }
            }
            else
            {
                menu.GAutoSaving.SetActive(false);
                Mixer.SetFloat("InGame", Mathf.Log(0.001f) * 20);
            }
            #region SLEEP
            // While sleeping, transfers and temperature use the sleep multiplier, and sleep ends
            // at sleepEndTime.
            if (sleeping)
            {
                sleepModifier = sleepModifierDef;
                if (Time.time >= sleepEndTime)
                {
                    player.SleepCamSource.Stop();
                    sleeping = false;
                    napszak.Felho(1f);
                }
                else
                {
                    // The sleep window is sleepRealTime × 2 long in scaled time. The sleep camera
                    // sound fades in between 5% and 40% of it and fades out between 60% and 95%;
                    // with sleepRealTime 10 that is 1 s to 8 s in and 12 s to 19 s out.
                    float sleepBeginTime = sleepEndTime - (sleepRealTime * 2);
                    float sleepFullTime = sleepEndTime;
                    float currentTime = Time.time;
                    float animLerp = Mathf.InverseLerp(sleepBeginTime, sleepFullTime, currentTime);
                    float camTransLerp = Mathf.Lerp(0f, 1f, Mathf.InverseLerp(0.05f, 0.4f, animLerp));
                    float camTransLerpEnd = Mathf.Lerp(1f, 0f, Mathf.InverseLerp(0.6f, 0.95f, animLerp));
                    napszak.Felho(animLerp);
                    player.SleepCamSource.volume = Mathf.Min(camTransLerp, camTransLerpEnd);
                    // Once the sleep sound passes half volume, every FM channel is skipped ahead.
                    // The loop bound is re-rolled on each iteration, so the loop runs at least
                    // once and at most five times.
                    if (player.SleepCamSource.volume > 0.5f && !sleepRadioAdvanced)
                    {
                        sleepRadioAdvanced = true;
                        for (int i = 0; i < UnityEngine.Random.Range(1, 6); i++)
                        {
                            foreach (radioCH volt in radioChs)
                            {
                                volt.AdvanceRadio();
                            }
                        }
                    }
                    if (!player.SleepCamSource.isPlaying)
                    {
                        player.SleepCamSource.Play();

                    }
                }
                menu.GCanSleep.SetActive(false);
                menu.GCantSleep.SetActive(false);
                menu.SSleepValue.gameObject.SetActive(false);
            }
            else
            {
                sleepModifier = 1f;
                canSleep = ((Time.time > (sleepEndTime + minTimeBeforeSleep)) && crsrLocked && !player.camView);
                if (canSleep)
                {
                    if (player.input.sleep)
                    {
                        menu.GCanSleep.SetActive(showcrosshair2);
                        menu.GCantSleep.SetActive(false);
                        menu.SSleepValue.gameObject.SetActive(showcrosshair2);
                        // Holding the sleep input fills sleepValue at sleepGain per second: a gain
                        // of 0.5 needs 2 s. At 1 the camera spot is chosen and sleep starts for
                        // sleepRealTime × 2 seconds.
                        if (sleepValue < 1)
                        {
                            sleepValue += sleepGain * Time.deltaTime;
                            menu.SSleepValue.value = sleepValue;
                        }
                        else
                        {
                            SelectCamPlace();
                            sleeping = true;
                            sleepRadioAdvanced = false;
                            sleepValue = 0;
                            sleepEndTime = Time.time + sleepRealTime * 2;
                        }
                    }
                    else
                    {
                        menu.GCanSleep.SetActive(false);
                        menu.GCantSleep.SetActive(false);
                        menu.SSleepValue.gameObject.SetActive(false);
                        sleepValue = 0;
                    }
                }
                else
                {
                    if (player.input.sleep)
                    {
                        // During the cooldown the slider shows 1 right when sleep ended and falls
                        // to 0 when sleep becomes available again.
                        menu.SSleepValue.value = Mathf.InverseLerp(sleepEndTime + minTimeBeforeSleep, sleepEndTime, Time.time);
                        menu.GCanSleep.SetActive(false);
                        menu.GCantSleep.SetActive(showcrosshair2);
                        menu.SSleepValue.gameObject.SetActive(showcrosshair2);
                    }
                    else
                    {
                        menu.GCanSleep.SetActive(false);
                        menu.GCantSleep.SetActive(false);
                        menu.SSleepValue.gameObject.SetActive(false);
                        sleepValue = 0;
                    }
                }
            }
            #endregion
        }
        // The loading text stays up until the save is loaded, the terrain manager is not waiting
        // and at least five terrains exist; then load is cleared.
        if (!died)
        {
            if (load)
            {
                if (!loaded || terrainManager.wait || terrainManager.settings.Terrain.terrainNum < 5)
                {
                    menu.GLoadText.SetActive(true);
                }
                else
                {
                    menu.GLoadText.SetActive(false);
                    load = false;
                }
            }
            else
            {
                menu.GLoadText.SetActive(false);
            }
        }
        RenderSettings.fog = settingsscript.s.S.BFog;

        // The host or single player selects radio clips; clients only advance elapsed time.
        if (isServerOrNoMulti())
        {
            RADIO(radioChs);
            RADIO(radioChsAM);
        }
        else
        {
            RADIO2(radioChs);
            RADIO2(radioChsAM);
        }
        menu.TextFps.gameObject.SetActive(showcrosshair2 && settingsscript.s.S.BShowFps);
        if (showcrosshair2 && !sleeping && !player.camView)
        {
            if (player.pickedUp != null && settingsscript.s.S.BHelp)
            {
                // Item help text is rebuilt only while its panel is hidden, so new key bindings
                // appear the next time it opens.
                if (!menu.GItemHelp.activeSelf)
                {
                    menu.TextV.text = " [" + settingsscript.s.S.inputs[(int)inputscript.IN.sleep].GetName() + "]: " + l.g(w.sleep);
                    menu.TextMoveRotateHelp.text = "[" + settingsscript.s.S.inputs[(int)inputscript.IN.rotate].GetName() + "]: " + l.g(w.rotate) + " " + "\n" + "[" + settingsscript.s.S.inputs[(int)inputscript.IN.move].GetName() + "]: " + l.g(w.move) + " " + "\n" + "[" + settingsscript.s.S.inputs[(int)inputscript.IN.move2].GetName() + "]: " + l.g(w.move) + " " + "\n" + "[" + settingsscript.s.S.inputs[(int)inputscript.IN.move].GetName() + "]+[" + settingsscript.s.S.inputs[(int)inputscript.IN.rotate].GetName() + "]: " + l.g(w.rotate) + " ";
                }
                menu.GItemHelp.SetActive(true);
            }
            else
            {
                menu.GItemHelp.SetActive(false);
            }
            if (settingsscript.s.S.BHelp || player.showhelpTextdisabled)
            {
                if (player.BhelpText)
                {
                    menu.GhelpText.SetActive(true);
                    menu.ThelpText.text = "";
                    for (int i = 0; i < player.ShelpText.Length; i++)
                    {
                        menu.ThelpText.text += player.ShelpText[i] + " " + "\n";
                    }
                    menu.ThelpText2.text = menu.ThelpText.text;
                }
                else
                {
                    menu.GhelpText.SetActive(false);
                    menu.ThelpText.text = "";
                    menu.ThelpText2.text = menu.ThelpText.text;
                }
            }
            else
            {
                menu.GhelpText.SetActive(false);
                menu.ThelpText.text = "";
                menu.ThelpText2.text = menu.ThelpText.text;
            }
            // Shows "in weapon/selected", e.g. "5/12", or just "5" when nothing is selected. With
            // only a selected count the text is empty but still active.
            if (player.ammoSelected == -1 && player.ammoInWeapon == -1)
            {
                menu.TAmmo1.gameObject.SetActive(false);
            }
            else
            {
                menu.TAmmo1.gameObject.SetActive(true);
                string s = "";
                if (player.ammoInWeapon != -1)
                {
                    s = player.ammoInWeapon.ToString() ?? "";
                    if (player.ammoSelected != -1)
                    {
                        s += "/" + string.Format("{0:0}", player.ammoSelected);
                    }
                }
                menu.TAmmo1.text = s;
                menu.TAmmo2.text = menu.TAmmo1.text;
            }
            // The inventory bar stays visible for InventoryTime seconds after RefreshInventory.
            if ((Time.time - refreshedTime) >= InventoryTime)
            {
                menu.GInventory.SetActive(false);
            }
            else
            {
                menu.GInventory.SetActive(true);
                for (int i = 0; i < player.inventory.Count; i++)
                {
                    menu.inventory[i].F.sprite = player.inventory[i] == null ? spriteNoItem : player.inventory[i].invImg;
                    menu.inventory[i].B.color = player.selectedInv == i ? InvSelected : InvUnSelected;
                }
            }
        }
        else
        {
            menu.GItemHelp.SetActive(false);
            menu.GInventory.SetActive(false);
            menu.TAmmo1.gameObject.SetActive(false);
            menu.GhelpText.SetActive(false);
            menu.ThelpText.text = "";
            menu.ThelpText2.text = menu.ThelpText.text;
        }

        menu.TTankCap.gameObject.SetActive(tankTextsOn && showcrosshair2 && !sleeping);
        if (tankTextsOn && showcrosshair2 && !sleeping)
        {
            menu.TTankCap.text = player.capString;
        }
        // Pissing or drinking keeps refreshing the stat timer, so the sliders stay visible while
        // it lasts.
        if (player.pissing || player.drink.filling)
        {
            player.statsShowTime = Time.time;
        }
        showStats = ((Time.time - player.statsShowTime) < foodStatShowTime);
        showStats2 = (showcrosshair2 && !sleeping);
        // The sliders are opaque for the first foodStatHideTime second after the timer.
        if ((Time.time - player.statsShowTime) < foodStatHideTime)
        {
            menu.survivalSliderHP.color = new Color(menu.survivalSliderHP.color.r, menu.survivalSliderHP.color.g, menu.survivalSliderHP.color.b, 1f);
            menu.survivalSliderFood.color = new Color(menu.survivalSliderFood.color.r, menu.survivalSliderFood.color.g, menu.survivalSliderFood.color.b, 1f);
            menu.survivalSliderWater.color = new Color(menu.survivalSliderWater.color.r, menu.survivalSliderWater.color.g, menu.survivalSliderWater.color.b, 1f);
            menu.survivalSliderPiss.color = new Color(menu.survivalSliderPiss.color.r, menu.survivalSliderPiss.color.g, menu.survivalSliderPiss.color.b, 1f);
            menu.survivalSliderShit.color = new Color(menu.survivalSliderShit.color.r, menu.survivalSliderShit.color.g, menu.survivalSliderShit.color.b, 1f);
            menu.survivalSliderHPBG.color = new Color(menu.survivalSliderHPBG.color.r, menu.survivalSliderHPBG.color.g, menu.survivalSliderHPBG.color.b, 1f);
            menu.survivalSliderFoodBG.color = new Color(menu.survivalSliderFoodBG.color.r, menu.survivalSliderFoodBG.color.g, menu.survivalSliderFoodBG.color.b, 1f);
            menu.survivalSliderWaterBG.color = new Color(menu.survivalSliderWaterBG.color.r, menu.survivalSliderWaterBG.color.g, menu.survivalSliderWaterBG.color.b, 1f);
            menu.survivalSliderPissBG.color = new Color(menu.survivalSliderPissBG.color.r, menu.survivalSliderPissBG.color.g, menu.survivalSliderPissBG.color.b, 1f);
            menu.survivalSliderShitBG.color = new Color(menu.survivalSliderShitBG.color.r, menu.survivalSliderShitBG.color.g, menu.survivalSliderShitBG.color.b, 1f);
            menu.survivalSliderHPIcon.color = new Color(menu.survivalSliderHPIcon.color.r, menu.survivalSliderHPIcon.color.g, menu.survivalSliderHPIcon.color.b, 1f);
            menu.survivalSliderFoodIcon.color = new Color(menu.survivalSliderFoodIcon.color.r, menu.survivalSliderFoodIcon.color.g, menu.survivalSliderFoodIcon.color.b, 1f);
            menu.survivalSliderWaterIcon.color = new Color(menu.survivalSliderWaterIcon.color.r, menu.survivalSliderWaterIcon.color.g, menu.survivalSliderWaterIcon.color.b, 1f);
            menu.survivalSliderPissIcon.color = new Color(menu.survivalSliderPissIcon.color.r, menu.survivalSliderPissIcon.color.g, menu.survivalSliderPissIcon.color.b, 1f);
            menu.survivalSliderShitIcon.color = new Color(menu.survivalSliderShitIcon.color.r, menu.survivalSliderShitIcon.color.g, menu.survivalSliderShitIcon.color.b, 1f);
        }
        else if ((Time.time - player.statsShowTime) < foodStatShowTime)
        {
            // InverseLerp(5, 4, t) stays 1 until t = 4 s, then falls to 0 at 5 s; t = 4.5 s gives
            // 0.5. Sliders set to always show keep their alpha.
            survivalSliderShowLerp = Mathf.InverseLerp(foodStatShowTime, foodStatShowTime - foodStatHideTime, (Time.time - player.statsShowTime));
            if (!settingsscript.s.S.BAlwaysShowHP)
            {
                menu.survivalSliderHP.color = new Color(menu.survivalSliderHP.color.r, menu.survivalSliderHP.color.g, menu.survivalSliderHP.color.b, survivalSliderShowLerp);
                menu.survivalSliderHPBG.color = new Color(menu.survivalSliderHPBG.color.r, menu.survivalSliderHPBG.color.g, menu.survivalSliderHPBG.color.b, survivalSliderShowLerp);
                menu.survivalSliderHPIcon.color = new Color(menu.survivalSliderHPIcon.color.r, menu.survivalSliderHPIcon.color.g, menu.survivalSliderHPIcon.color.b, survivalSliderShowLerp);
            }
            if (!settingsscript.s.S.BAlwaysShowFood)
            {
                menu.survivalSliderFood.color = new Color(menu.survivalSliderFood.color.r, menu.survivalSliderFood.color.g, menu.survivalSliderFood.color.b, survivalSliderShowLerp);
                menu.survivalSliderFoodBG.color = new Color(menu.survivalSliderFoodBG.color.r, menu.survivalSliderFoodBG.color.g, menu.survivalSliderFoodBG.color.b, survivalSliderShowLerp);
                menu.survivalSliderFoodIcon.color = new Color(menu.survivalSliderFoodIcon.color.r, menu.survivalSliderFoodIcon.color.g, menu.survivalSliderFoodIcon.color.b, survivalSliderShowLerp);
            }
            if (!settingsscript.s.S.BAlwaysShowWater)
            {
                menu.survivalSliderWater.color = new Color(menu.survivalSliderWater.color.r, menu.survivalSliderWater.color.g, menu.survivalSliderWater.color.b, survivalSliderShowLerp);
                menu.survivalSliderWaterBG.color = new Color(menu.survivalSliderWaterBG.color.r, menu.survivalSliderWaterBG.color.g, menu.survivalSliderWaterBG.color.b, survivalSliderShowLerp);
                menu.survivalSliderWaterIcon.color = new Color(menu.survivalSliderWaterIcon.color.r, menu.survivalSliderWaterIcon.color.g, menu.survivalSliderWaterIcon.color.b, survivalSliderShowLerp);
            }
            if (!settingsscript.s.S.BAlwaysShowPiss)
            {
                menu.survivalSliderPiss.color = new Color(menu.survivalSliderPiss.color.r, menu.survivalSliderPiss.color.g, menu.survivalSliderPiss.color.b, survivalSliderShowLerp);
                menu.survivalSliderPissBG.color = new Color(menu.survivalSliderPissBG.color.r, menu.survivalSliderPissBG.color.g, menu.survivalSliderPissBG.color.b, survivalSliderShowLerp);
                menu.survivalSliderPissIcon.color = new Color(menu.survivalSliderPissIcon.color.r, menu.survivalSliderPissIcon.color.g, menu.survivalSliderPissIcon.color.b, survivalSliderShowLerp);
            }
            if (!settingsscript.s.S.BAlwaysShowShit)
            {
                menu.survivalSliderShit.color = new Color(menu.survivalSliderShit.color.r, menu.survivalSliderShit.color.g, menu.survivalSliderShit.color.b, survivalSliderShowLerp);
                menu.survivalSliderShitBG.color = new Color(menu.survivalSliderShitBG.color.r, menu.survivalSliderShitBG.color.g, menu.survivalSliderShitBG.color.b, survivalSliderShowLerp);
                menu.survivalSliderShitIcon.color = new Color(menu.survivalSliderShitIcon.color.r, menu.survivalSliderShitIcon.color.g, menu.survivalSliderShitIcon.color.b, survivalSliderShowLerp);
            }
        }

        menu.SPiss.gameObject.SetActive((showStats || settingsscript.s.S.BAlwaysShowPiss) && showStats2);
        menu.SHp.gameObject.SetActive((showStats || settingsscript.s.S.BAlwaysShowHP) && showStats2);
        // Water and food sliders also require GSettings.survival to be 2.
        menu.SWater.gameObject.SetActive((showStats || settingsscript.s.S.BAlwaysShowWater) && (GSettings.survival == 2) && showStats2);
        menu.SFood.gameObject.SetActive((showStats || settingsscript.s.S.BAlwaysShowFood) && (GSettings.survival == 2) && showStats2);
        menu.SShit.gameObject.SetActive((showStats || settingsscript.s.S.BAlwaysShowShit) && showStats2);
        menu.SPiss.value = player.piss.Tank.F.GetAmount();
        menu.SHp.value = player.survival.hp;
        menu.SWater.value = player.survival.water;
        menu.SFood.value = player.survival.food;
        menu.SShit.value = player.survival.shit;

        menu.TDringking.SetActive(player.drink.filling && showcrosshair2 && !sleeping);
        menu.GR.SetActive(showcrosshair2 && !sleeping && (player.canReload || player.canR) && settingsscript.s.S.BHelp && !player.camView);
        // The hide-HUD key works only when not on a computer and not dead, and in multiplayer only
        // while the chat field is not focused.
        if (inputscript.i.hidehudDown && !player.input.usingComputer && !player.died)
        {
            if (sns.s == null)
            {
                showcrosshair2 = !showcrosshair2;
                if (showcrosshair2)
                {
                    menu.TextFps.gameObject.SetActive(settingsscript.s.S.BShowFps);
                }
            }
            else if (sns.s != null && !sns.s.lobby.IF_Chat.isFocused)
            {
                showcrosshair2 = !showcrosshair2;
                if (showcrosshair2)
                {
                    menu.TextFps.gameObject.SetActive(settingsscript.s.S.BShowFps);
                }
            }
        }
        if (rizseshusi)
        {
            if (fly)
            {
                if (player.RB != null)
                {
                    player.RB.velocity = Vector3.zero;
                }
                // Base speed × 10 while running and × 0.1 while leaning; teleportspeed 1 with run
                // held moves 500 units per second forward.
                teleportspeedmodifier = teleportspeed * (Input.GetButton("run") ? 10 : 1) * (Input.GetButton("lean") ? 0.1f : 1);
                if (Input.GetButton("forward"))
                {
                    // Horizontal moves are projected onto the ground plane so looking up or down
                    // does not change height.
                    player.transform.root.position += Vector3.ProjectOnPlane(player.transform.forward, Vector3.up) * teleportDistF * Time.deltaTime * teleportspeedmodifier;
                }
                if (Input.GetButton("jump"))
                {
                    player.transform.root.position += Vector3.up * teleportDistU * Time.deltaTime * teleportspeedmodifier;
                }
                if (Input.GetButton("duck"))
                {
                    player.transform.root.position += -Vector3.up * teleportDistD * Time.deltaTime * teleportspeedmodifier;
                }
                if (Input.GetButton("backward"))
                {
                    player.transform.root.position += Vector3.ProjectOnPlane(-player.transform.forward, Vector3.up) * teleportDistF * Time.deltaTime * teleportspeedmodifier;
                }
                if (Input.GetButton("right"))
                {
                    player.transform.root.position += Vector3.ProjectOnPlane(player.transform.right, Vector3.up) * teleportDistF * Time.deltaTime * teleportspeedmodifier;
                }
                if (Input.GetButton("left"))
                {
                    player.transform.root.position += Vector3.ProjectOnPlane(-player.transform.right, Vector3.up) * teleportDistF * Time.deltaTime * teleportspeedmodifier;
                }
            }
        }
        if (player.throwForce >= player.minThrowForce)
        {
            menu.SlidThrowForce.gameObject.SetActive(showcrosshair2);
            menu.SlidThrowForce.value = player.throwForce;
        }
        else
        {
            menu.SlidThrowForce.gameObject.SetActive(false);
            menu.SlidThrowForce.value = 0;
        }

        // chatWasOpen still holds last frame's chat state here, so the Escape press that closes
        // the chat does not also open the menu.
        if (Input.GetButtonDown("Cancel") && !chatWasOpen)
        {
            PressedEscape();
        }

        if (sns.s != null)
        {
            chatWasOpen = sns.s.lobby.mainOpen;
        }

        // Playing runs at timeScale 1, or 2 while sleeping. In menus time and physics freeze
        // unless the player is dead, so the death fade can finish.
        if (crsrLocked)
        {
            menu.TVersion.gameObject.SetActive(false);
            Time.timeScale = sleeping ? 2f : 1;
            menu.GClock.gameObject.SetActive(false);
            Physics.autoSimulation = true;


            SetCursorVisible(false);
        }
        else
        {
            #region VERSIONTEXT
            menu.TVersion.text = "v" + Application.version + " ";
            #endregion
            menu.TVersion.gameObject.SetActive(true);
            menu.GClock.gameObject.SetActive(true);
            #region CLOCK
            try { menu.TClock.text = DateTime.Now.ToString("HH:mm"); }
            catch
            {
                menu.TClock.text = "--:--";
            }
            #endregion
            if (died)
            {
                Time.timeScale = 1;
                Physics.autoSimulation = true;
            }
            else
            {
                Time.timeScale = 0f;
                Physics.autoSimulation = false;
            }
            SetCursorVisible(true);
        }
        // While loading, this overrides the settings above and keeps the simulation frozen until
        // loading completes.
        if (load)
        {
            if (!loaded || terrainManager.wait || terrainManager.settings.Terrain.terrainNum < 5)
            {
                Physics.autoSimulation = false;
                Time.timeScale = 0f;
            }
        }

        // Any stereo 3D mode other than 0 switches to the 3D crosshair.
        show3Dcrosshair = SettingObj.S.IStereo3D != 0;

        CrossHairStuff();
        OldCrossHairStuff();

        #region HELP TEXTS
        if (!settingsscript.s.S.BHelp || !showcrosshair2 || sleeping || player.camView)
        {
            menu.GV.SetActive(false);
            menu.GE.SetActive(false);
            menu.GPickup.SetActive(false);
            menu.GMount.SetActive(false);
            menu.GPush.SetActive(false);
            menu.GG.SetActive(false);
            menu.GMMB.SetActive(false);
            menu.LMB.gameObject.SetActive(false);
            menu.Tab.SetActive(false);
            menu.ShiftR.SetActive(false);
        }
        else
        {
            menu.GV.SetActive(player.showSleepText && canSleep);
            menu.GE.SetActive(player.canDrive || player.canGetOut || player.canRotate || player.BcanTurn || player.BcanUse || player.BcanE);
            menu.GPickup.SetActive(player.BcanPickup);
            menu.GMount.SetActive(player.BCanAttach || player.canusetube || player.BcanDetach || player.BcanMount);
            menu.GPush.SetActive(player.canPush);
            menu.GG.SetActive(player.BCanAttachGlue);
            if (player.BCanAttachGlue)
            {
                menu.TextG.text = " [" + settingsscript.s.S.inputs[25].GetName() + "]: " + l.g(w.attach);
            }
            if (menu.GPush.activeSelf)
            {
                menu.TextPush.text = " [" + settingsscript.s.S.inputs[18].GetName() + "]: " + player.StringPush;
            }
            menu.GMMB.SetActive(player.BcanTune);
            menu.LMB.gameObject.SetActive(player.BLMB);
            // The mouse is shown in hints only when the hand holds no weapon.
            bool mouseHint = player.Mouse && (player.inHandP == null || (player.inHandP != null && player.inHandP.weapon == null));
            menu.LMB.text = (mouseHint && (player.pickedUp == null || (player.pickedUp != null && player.pickedUp.edible == null)) ? " [" + settingsscript.s.S.inputs[8].GetName() + "]+" + Mouse() + ": " : " [" + settingsscript.s.S.inputs[8].GetName() + "]: ") + player.LMB;
            // Drive and get-out texts take priority over the generic E action.
            if (player.canDrive)
            {
                menu.TextE.text = " [" + settingsscript.s.S.inputs[14].GetName() + "]: " + l.g(w.drive);
            }
            else if (player.canGetOut)
            {
                menu.TextE.text = " [" + settingsscript.s.S.inputs[14].GetName() + "]: " + l.g(w.getoutstand);
            }
            else
            {
                menu.TextE.text = (mouseHint ? " [" + settingsscript.s.S.inputs[14].GetName() + "]+" + Mouse() + ": " : " [" + settingsscript.s.S.inputs[14].GetName() + "]: ") + player.E;
                menu.TextPickup.text = " [" + settingsscript.s.S.inputs[15].GetName() + "]: " + player.StringPickup;
                menu.TextMMB.text = " [" + settingsscript.s.S.inputs[35].GetName() + "]: " + player.MMB;
            }
            if (menu.GMount.activeSelf)
            {
                menu.TextMount.text = " [" + settingsscript.s.S.inputs[17].GetName() + "]: " + player.StringMountDismount;
            }
            if (player.canReload)
            {
                menu.TextR.text = " [" + settingsscript.s.S.inputs[16].GetName() + "]: " + l.g(w.reload);
            }
            else if (player.canR)
            {
                menu.TextR.text = (player.Mouse && !player.canShiftR ? " [" + settingsscript.s.S.inputs[16].GetName() + "]+" + Mouse() + ": " : " [" + settingsscript.s.S.inputs[16].GetName() + "]: ") + player.R;
            }
            if (player.canusetube)
            {
                menu.TextMount.text = " [" + settingsscript.s.S.inputs[17].GetName() + "]: " + l.g(w.stickin);
            }
            menu.Tab.SetActive(player.canTab);
            if (player.canTab)
            {
                menu.TextTab.text = " [" + settingsscript.s.S.inputs[19].GetName() + "]: " + player.TabText;
            }
            menu.ShiftR.SetActive(player.canShiftR);
            if (player.canShiftR)
            {
                menu.TextShiftR.text = " [" + settingsscript.s.S.inputs[11].GetName() + "+" + settingsscript.s.S.inputs[16].GetName() + "]: " + player.shiftR;
            }
        }
        #endregion
    }

    /// <summary>
    /// Builds the icon crosshair each frame. Icons are reset and then set in order, so a later rule
    /// overrides an earlier one; the F icon then hides E, adjust and weapon icons, and the default
    /// dot shows only when no action icon is active.
    /// </summary>
    void CrossHairStuff()
    {
        #region NEW CROSSHAIR STUFF

        bool showCrosshair = !sleeping && showcrosshair2 && settingsscript.s.S.BCrosshair && !player.otherView() && !player.Bbinoculars && !settingsscript.s.S.BOldCrosshair;
        if (showCrosshair)
        {
            if (!show3Dcrosshair)
            {
                menu.GCMain.SetActive(true);
                player.lookObj3D.gameObject.SetActive(false);
            }
            else
            {
                CrosshairColor();
                menu.GCMain.SetActive(false);
                player.lookObj3D.gameObject.SetActive(!player.dontShow3Dcrosshair || player.kWeapon);
            }

            menu.GCAdjust.gameObject.SetActive(false);
            menu.GCE.gameObject.SetActive(false);
            menu.GCMMB.gameObject.SetActive(false);
            menu.GCF.gameObject.SetActive(false);

            #region GCE
            // Sit and get-out icons come first and are replaced below by usable, flashlight or
            // other icons when those apply.
            if (player.BCanSit && !player.kWeapon)
            {
                menu.GCE.gameObject.SetActive(true);
                menu.GCE.sprite = menu.ISit;
            }
            if (player.canGetOut && !player.kWeapon)
            {
                menu.GCE.gameObject.SetActive(true);
                menu.GCE.sprite = menu.ISit2;
            }

            // A looked-at usable sets the adjust icon (slide icons win over rotate) and decides
            // the E and middle-button icons, turning them off when it does not support them.
            if (player.lookedUsable != null && !player.kWeapon)
            {
                menu.GCAdjust.gameObject.SetActive(true);
                if (player.lookedUsable.rotateAble || player.lookedUsable.slideAble)
                {
                    if (player.lookedUsable.rotateAble)
                    {
                        menu.GCAdjust.sprite = menu.IAdjust;
                    }
                    if (player.lookedUsable.slideAble)
                    {
                        if (player.lookedUsable.slideX || player.lookedUsable.slideXi)
                        {
                            menu.GCAdjust.sprite = menu.ISlide;
                        }
                        else if (player.lookedUsable.slideY || player.lookedUsable.slideYi)
                        {
                            menu.GCAdjust.sprite = menu.ISlideV;
                        }
                    }
                }
                else
                {
                    menu.GCAdjust.gameObject.SetActive(false);
                }
                if (player.lookedUsable.turnable)
                {
                    menu.GCE.gameObject.SetActive(true);
                    menu.GCE.sprite = menu.ISwitch;
                }
                else
                {
                    menu.GCE.gameObject.SetActive(false);
                }
                if (player.lookedUsable.tuneAble)
                {
                    menu.GCMMB.gameObject.SetActive(true);
                    menu.GCMMB.sprite = player.lookedUsable.img;
                }
                else
                {
                    menu.GCMMB.gameObject.SetActive(false);
                }
            }
            if (player.lookedCap != null && !player.kWeapon)
            {
                if (player.lookedCap.canTune)
                {
                    menu.GCMMB.gameObject.SetActive(true);
                    if (player.lookedCap.img == null)
                    {
                        menu.GCMMB.sprite = menu.ICap;
                    }
                    else
                    {
                        menu.GCMMB.sprite = player.lookedCap.img;
                    }
                }
            }
            if (player.canFill2 && !player.kWeapon)
            {
                menu.GCLMB.gameObject.SetActive(true);
                menu.GCLMB.sprite = menu.IFill;
            }
            else
            {
                menu.GCLMB.gameObject.SetActive(false);
            }
            if (player.lookedFlashlight != null && !player.kWeapon)
            {
                menu.GCE.gameObject.SetActive(true);
                menu.GCE.sprite = menu.ISwitch;
            }
            #endregion


            #region GCF
            // F shows for push, or for mounting while holding something, unless adjust or dismount
            // is shown; hose and attach force it on.
            menu.GCF.gameObject.SetActive((player.canPush || (player.BcanMount && player.Bpickedup)) && !player.kWeapon && !menu.GCAdjust.gameObject.activeSelf && !menu.GCDismount.gameObject.activeSelf);
            if (player.canPush && player.pickedUp == null && !player.kWeapon)
            {
                menu.GCF.sprite = menu.IPush;
            }
            if (player.BcanMount && !player.kWeapon)
            {
                menu.GCF.sprite = menu.IMount;
            }

            if (player.canusetube && !player.kWeapon)
            {
                menu.GCF.gameObject.SetActive(true);
                menu.GCF.sprite = menu.IHose;
            }
            if (player.BCanAttach && !player.kWeapon)
            {
                menu.GCF.gameObject.SetActive(true);
                menu.GCF.sprite = menu.IAttach;
            }

            menu.GCDismount.gameObject.SetActive(false);
            if ((player.BcanDetach || player.BcanMount) && player.pickedUp == null)
            {
                menu.GCDismount.gameObject.SetActive(!menu.GCAdjust.gameObject.activeSelf);
            }

            if (player.kWeapon)
            {
                menu.GCWeapon.gameObject.SetActive(true);
                menu.GCWeapon.sprite = player.weaponIcon;
                menu.GCWeapon.color = player.weaponColor;
            }
            else
            {
                menu.GCWeapon.gameObject.SetActive(false);
            }

            // Pickup icon alpha follows carried weight: icon 0 goes from 0 at weightM 0.9 to 1 at
            // 0.5, icon 1 from 0 at 0.5 to 1 at 0; at 0.25, icon 0 is 1 and icon 1 is 0.5.
            if (player.weightM < 0.9f)
            {
                menu.GCPickups[0].color = new Color(menu.GCPickups[0].color.r, menu.GCPickups[0].color.g, menu.GCPickups[0].color.b, Mathf.InverseLerp(0.9f, 0.5f, player.weightM));
                menu.GCPickups[1].color = new Color(menu.GCPickups[1].color.r, menu.GCPickups[1].color.g, menu.GCPickups[1].color.b, Mathf.InverseLerp(0.5f, 0f, player.weightM));
            }
            else
            {
                for (int i = 0; i < menu.GCPickups.Length; i++)
                {
                    menu.GCPickups[i].color = new Color(menu.GCPickups[i].color.r, menu.GCPickups[i].color.g, menu.GCPickups[i].color.b, 0);
                }
            }
            menu.GCTooHeavy.gameObject.SetActive((player.weightM2 < 0.5f));
            menu.GCDef.gameObject.SetActive(
                !menu.GCTooHeavy.gameObject.activeSelf &&
                !menu.GCE.gameObject.activeSelf &&
                !menu.GCF.gameObject.activeSelf &&
                !menu.GCLMB.gameObject.activeSelf &&
                !menu.GCMMB.gameObject.activeSelf &&
                !player.kWeapon);
            #endregion

            if (menu.GCE.gameObject.activeSelf || menu.GCAdjust.gameObject.activeSelf || menu.GCTooHeavy.gameObject.activeSelf)
            {
                menu.GCWeapon.gameObject.SetActive(false);
            }
            if (menu.GCF.gameObject.activeSelf)
            {
                menu.GCE.gameObject.SetActive(false);
                menu.GCAdjust.gameObject.SetActive(false);
                menu.GCWeapon.gameObject.SetActive(false);
            }
            // The holding icon shows when something is picked up and only the default dot or
            // weapon icon is showing.
            menu.GCPickup.gameObject.SetActive(player.pickedUp != null && !menu.GCAdjust.gameObject.activeSelf && (menu.GCDef.gameObject.activeSelf || menu.GCWeapon.gameObject.activeSelf) && !menu.GCTooHeavy.gameObject.activeSelf);
            menu.GCCanPickup.gameObject.SetActive(!player.canRotate && player.BcanPickup && !player.BcanMount);
        }
        else
        {
            menu.GCMain.SetActive(false);
            player.lookObj3D.gameObject.SetActive(false);
        }
        #endregion
    }

    /// <summary>
    /// Legacy dot crosshair, used when the old-crosshair setting is on; in 3D mode it uses the 3D
    /// look object instead of the 2D images.
    /// </summary>
    void OldCrossHairStuff()
    {
        #region OLD CROSSHAIR STUFF
        if (settingsscript.s.S.BOldCrosshair)
        {
            showOldCrosshair = !sleeping && showcrosshair2 && settingsscript.s.S.BCrosshair && !player.otherView() && !player.Bbinoculars;
            if (show3Dcrosshair)
            {
                CrosshairColor();
                player.lookObj3D.gameObject.SetActive(showOldCrosshair && (!player.dontShow3Dcrosshair || player.kWeapon));
                menu.GC.gameObject.SetActive(false);
                menu.GC2.gameObject.SetActive(false);
            }
            else
            {
                menu.GC.gameObject.SetActive(showOldCrosshair);
                CrosshairColor();
                menu.GC2.gameObject.SetActive(showOldCrosshair && player.Bpickedup);
            }
        }
        else
        {
            menu.GC.gameObject.SetActive(false);
            menu.GC2.gameObject.SetActive(false);
        }
        #endregion
    }

    /// <summary>
    /// Colours GC2 by weight as red (1 − weightM) × 2 and green weightM × 2, so weightM 0.25 gives
    /// 1.5 and 0.5. The main colour uses the first matching class of action (E, then F, then middle
    /// button, else default), and the 3D crosshair material copies it.
    /// </summary>
    void CrosshairColor()
    {
        menu.GC2.color = new Color((0.5f - (player.weightM - 0.5f)) * 2f, (player.weightM) * 2f, 0, 0.5f);
        if (player.BcanTurn || player.canRotate || player.canDrive || player.canGetOut || player.BcanUse)
        {
            menu.GC.color = canECrosshairColor;
        }
        else if (player.canPush || player.BcanPickup || player.BCanAttach || player.canusetube || player.BcanMount)
        {
            menu.GC.color = canFCrosshairColor;
        }
        else if (player.BcanTune)
        {
            menu.GC.color = canMMBCrosshairColor;
        }
        else
        {
            menu.GC.color = defCrosshairColor;
        }
        crosshair3DMaterial.color = menu.GC.color;
    }

    /// <summary>
    /// Names the look control: the localised word for mouse when binding 7's first key is the Mouse
    /// X axis, otherwise the binding's own name.
    /// </summary>
    public string Mouse()
    {
        if (settingsscript.s.S.inputs[7].keys[0].inputAxis == "Mouse X")
        {
            return l.g(w.mouse);
        }
        return settingsscript.s.S.inputs[7].GetName();
    }

    /// <summary>
    /// Range label made from bindings 59 and 62, joined by a dash.
    /// </summary>
    public string Szamok()
    {
        return settingsscript.s.S.inputs[59].GetName() + "-" + settingsscript.s.S.inputs[62].GetName();
    }

    /// <summary>
    /// Puts the player back into the last car when not already seated.
    /// </summary>
    public void PressedTeleport()
    {
        if (!player.Bsitting && player.lastCar != null)
        {
            player.Bduck = false;
            player.Car = player.lastCar;
        }
    }

    /// <summary>
    /// Reloads the current scene as a fresh game by clearing every load flag first.
    /// </summary>
    public void PressedRestart()
    {
        load = false;
        loadedRoads = false;
        loaded = false;
        if (DFMS != null)
        {
            DFMS.load = false;
        }

        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Disconnects from multiplayer if connected, ignoring any error, then quits.
    /// </summary>
    public void PressedExit()
    {
        try
        {
            if (sns.s != null)
            {
                sns.s.lobby.PressedDisconnect();
            }
        }
        catch
        { }
        Application.Quit();
    }

    public void ChKmh(bool pB)
    {
        Showkmh = pB;
        foreach (carscript cs in Cars)
        {
            cs.KmhObj.SetActive(pB);
        }
    }

    public void ChDebug(bool pB)
    {
        foreach (carscript cs in Cars)
        {
            cs.DebugObj.SetActive(pB);
        }
    }

    public void ChGodMode(bool b)
    {
        godmode = b;
    }

    public void ChTSpeed(float tspeed)
    {
        teleportspeed = tspeed;
    }
    public void ChCoord(bool b)
    {
        showcoord = b;
    }
    public void ChStat(bool b)
    {
        showstat = b;
    }

    /// <summary>
    /// Switching off forces the lamps off; switching on only allows TurnLamps to light them later.
    /// </summary>
    public void ChLights(bool pB)
    {
        kozlampakOn = pB;
        if (!kozlampakOn)
        {
            TurnLamps(pB);
        }
    }

    /// <summary>
    /// Shows or hides developer markers and refreshes the outline of every saved item, whose
    /// outline settings also depend on this flag.
    /// </summary>
    public void DevBacons(bool pB)
    {
        showDevBacons = pB;
        for (int i = 0; i < devBacons.Count; i++)
        {
            devBacons[i].Show(showDevBacons);
        }
        foreach (var item in itemPlaceRemove.save.toSaveStuff)
        {
            item.Value.UpdOutline();
        }
    }

    /// <summary>
    /// Spawns 0.75 units above the player's look point, rotated so the prefab's forward faces the
    /// player's left. An rtype other than −1 forces a random-type variant.
    /// </summary>
    public void Spawn(GameObject g, int rtype)
    {
        GameObject g2 = Instantiate(g, player.lookPoint + Vector3.up * 0.75f, Quaternion.FromToRotation(Vector3.forward, -player.transform.right));
        if (rtype != -1)
        {
            randomTypeSelector rs = g2.GetComponent<randomTypeSelector>();
            if (rs != null)
            {
                rs.forceStart = false;
                rs.rtipus = rtype;
                rs.Refresh();
            }
        }
        PostSpawn(g2);
    }
    public void Spawn(GameObject g)
    {
        Spawn(g, -1);
    }
    public void Spawn(GameObject g, bool fullrandom, int condition)
    {
        Spawn(g, fullrandom, condition, -1);
    }
    /// <summary>
    /// Spawns with condition randomisation: either fully random in 0..4, or around the given
    /// condition with its random minimum clamped to 1 and maximum to 2. The condition script is
    /// looked up on the object or, failing that, on its child-unparent target.
    /// </summary>
    public void Spawn(GameObject g, bool fullrandom, int condition, int rtype)
    {
        GameObject g2 = Instantiate(g, player.lookPoint + Vector3.up * 0.75f, Quaternion.FromToRotation(Vector3.forward, -player.transform.right));
        partconditionscript pc = g2.GetComponent<partconditionscript>();
        if (pc == null)
        {
            if (g2.GetComponent<childunparent>() != null)
            {
                pc = g2.GetComponent<childunparent>().g.GetComponent<partconditionscript>();
            }
        }
        if (pc != null)
        {
            if (rtype != -1)
            {
                randomTypeSelector rs = pc.GetComponent<randomTypeSelector>();
                if (rs != null)
                {
                    rs.forceStart = false;
                    rs.rtipus = rtype;
                    rs.Refresh();
                }
            }
            if (fullrandom)
            {
                pc.StartFullRandom(0, 4);
            }
            else
            {
                pc.randomMin = 0;
                pc.randomMax = 4;
                pc.enableOverrideMin = true;
                pc.overRideMin = 1;
                pc.enableOverrideMax = true;
                pc.overRideMax = 2;
                pc.StartRandom3(condition);
            }

        }
        PostSpawn(g2);
    }
    /// <summary>
    /// Spawns and paints the part with colour c and value s, on the child-unparent target and on
    /// the object itself when present.
    /// </summary>
    public void Spawn(GameObject g, Color c, int s, int rtype)
    {
        GameObject g2 = Instantiate(g, player.lookPoint + Vector3.up * 0.75f, Quaternion.FromToRotation(Vector3.forward, -player.transform.right));
        if (g2.GetComponent<childunparent>() != null && g2.GetComponent<childunparent>().g != null && g2.GetComponent<childunparent>().g.GetComponent<partconditionscript>() != null)
        {
            g2.GetComponent<childunparent>().g.GetComponent<partconditionscript>().StartPaint(s, c);
        }
        if (g2.GetComponent<partconditionscript>() != null)
        {
            g2.GetComponent<partconditionscript>().StartPaint(s, c);
        }
        if (rtype != -1)
        {
            randomTypeSelector rs = g2.GetComponent<randomTypeSelector>();
            if (rs != null)
            {
                rs.forceStart = false;
                rs.rtipus = rtype;
                rs.Refresh();
            }
        }
        PostSpawn(g2);
    }
    public void Spawn(GameObject g, Color c, int s)
    {
        Spawn(g, c, s, -1);
    }
    /// <summary>
    /// Starts the save item on the object or on its child-unparent target, then runs every nested
    /// random-stuff spawner.
    /// </summary>
    public void PostSpawn(GameObject g)
    {
        if (g.GetComponent<tosaveitemscript>() != null)
        {
            g.GetComponent<tosaveitemscript>().FStart();
        }
        else if (g.GetComponent<childunparent>() != null && g.GetComponent<childunparent>().g != null)
        {
            g.GetComponent<childunparent>().g.GetComponent<tosaveitemscript>().FStart();
        }
        #region NEW SPAWNSTUFF_CHECK
        foreach (var item in g.GetComponentsInChildren<newRandomStuffSpawnScript>())
        {
            item.Spawn();
        }
        #endregion
    }

    /// <summary>
    /// Adds 0.1 to the last car's tank in its current mix, scaled by sleepModifier, and refreshes
    /// the tank.
    /// </summary>
    public void TankInc()
    {
        if (player.lastCar != null)
        {
            player.lastCar.Tank.F.ChangeWithoutMix(0.1f);
            player.lastCar.Tank.Upd(false);
        }
    }

    public void TankDec()
    {
        if (player.lastCar != null)
        {
            player.lastCar.Tank.F.ChangeWithoutMix(-0.1f);
            player.lastCar.Tank.Upd(false);
        }
    }

    public void TempInc()
    {
        if (player.lastCar != null && player.lastCar.Engine != null)
        {
            player.lastCar.Engine.temp += 10;
        }
    }

    public void TempDec()
    {
        if (player.lastCar != null && player.lastCar.Engine != null)
        {
            player.lastCar.Engine.temp -= 10;
        }
    }

    /// <summary>
    /// Developer stat adjusters, each scaled by its own factor; HpCh heals by half of _m.
    /// </summary>
    public void FoodCh(float _m)
    {
        player.survival.food += _m * 0.1f;
    }
    public void WaterCh(float _m)
    {
        player.survival.water += _m * 0.3f;
    }
    public void HpCh(float _m)
    {
        player.survival.HealInstant(_m * 0.5f, false);
    }
    public void PissCh(float _m)
    {
        player.piss.Tank.F.ChangeWithoutMix(_m * 0.2f);
    }
    public void ShitCh(float _m)
    {
        player.survival.shit += _m * 0.1f;
    }

    #region MQΘП2024
    /// <summary>
    /// Switches the street lamps only when the state changes; turning them on is refused while they
    /// are disabled. With kozlampakOn false, TurnLamps(true) returns at once.
    /// </summary>
    public void TurnLamps(bool a)
    {
        if (a == kozlampakSwitchedOn || (!kozlampakOn & a))
        {
            return;
        }
        kozlampakSwitchedOn = a;
        foreach (GameObject btn in lights)
        {
            btn.SetActive(a);
        }
    }

    public void ChTankText(bool pB)
    {
        tankTextsOn = pB;
        foreach (GameObject l in tankTexts)
        {
            l.SetActive(tankTextsOn && showcrosshair2);
        }
    }

    public void ChNapszak(bool pB)
    {
        napszak.enabled = pB;
    }
    #endregion

    /// <summary>
    /// Deletes every cheated object by always taking the first entry, for the count taken at the
    /// start.
    /// </summary>
    public void RemoveAll()
    {
        int a = cheatedStuffs.Count;
        for (int i = 0; i < a; i++)
        {
            cheatedStuffs[0].Delete();
            cheatedStuffs.RemoveAt(0);
        }
    }

    /// <summary>
    /// Every reflectionCheckTime seconds, enables the first maxReflectionCount reflections in list
    /// order within the squared distance and disables the rest.
    /// </summary>
    public void ReflectionDisableDistance()
    {
        if (Time.time - reflectionLastChecked >= reflectionCheckTime)
        {
            reflectionLastChecked = Time.time;
            reflectionDB = 0;
            foreach (var item in reflections)
            {
                if ((item.transform.position - player.transform.position).sqrMagnitude < reflectionDistance && reflectionDB < maxReflectionCount)
                {
                    item.Upd(true);
                    reflectionDB++;
                }
                else
                {
                    item.Upd(false);
                }
            }
        }
    }

    #region NEW

    /// <summary>
    /// Applies the current settings to anti-aliasing, which stays off in VR, crosshair scale,
    /// reflections, camera clip planes, rendering paths, post-processing, mirrors, help texts, sky
    /// objects, clear flags and stereo 3D.
    /// </summary>
    public void SettingsRefreshed()
    {
        Debug.Log("CLOG mainscript SettingsRefreshed()");
        if (settingsscript.s.S.BAntialiasing)
        {
            if (XRSettings.enabled)
            {
                foreach (var item in pplayers)
                {
                    item.TurnOff();
                }
            }
            else
            {
                foreach (var item in pplayers)
                {
                    item.TurnOn(AntialiasingJitterSpread, AntialiasingStationaryBlending, AntialiasingMotionBlending, AntialiasingSharpness);
                }
            }
        }
        else
        {
            foreach (var item in pplayers)
            {
                item.TurnOff();
            }
        }

        ///////// CROSSHAIR SCALE SETTING
        menu.TCrossHair.localScale = new Vector3(settingsscript.s.S.FCrosshairScale, settingsscript.s.S.FCrosshairScale, 1f);

        foreach (var item in reflections)
        {
            item.Upd(settingsscript.s.S.BReflection);
        }
        player.mainCam.farClipPlane = DDS.Cam1FarPlane;
        player.Cam.farClipPlane = DDS.Cam1FarPlane;
        player.farCamera.nearClipPlane = DDS.Cam2NearPlane;
        player.farCamera.farClipPlane = DDS.Cam2FarPlane;
        player.farCamera.enabled = settingsscript.s.S.BFarTerrain;
        napszak.SetCloudShadow(settingsscript.s.S.BCloudShadow);
        // Only near, non-distant mirror cameras take the mirror draw distance and rendering path;
        // every camera gets FUpd.
        foreach (var item in Cams)
        {
            if (!item.distantCamera)
            {
                if (item.mirror)
                {
                    item.cam.farClipPlane = settingsscript.s.S.FMirrorDrawDistance;
                    if (settingsscript.s.S.IRenderingPath == 0)
                    {
                        item.cam.renderingPath = RenderingPath.Forward;
                    }
                    else if (settingsscript.s.S.IRenderingPath == 1)
                    {
                        item.cam.renderingPath = RenderingPath.DeferredShading;
                    }
                }
            }
            item.FUpd();
        }
        if (settingsscript.s.S.IRenderingPath == 0)
        {
            player.mainCam.renderingPath = RenderingPath.Forward;
            player.Cam.renderingPath = RenderingPath.Forward;
            player.farCamera.renderingPath = RenderingPath.Forward;
        }
        else if (settingsscript.s.S.IRenderingPath == 1)
        {
            player.mainCam.renderingPath = RenderingPath.DeferredShading;
            player.Cam.renderingPath = RenderingPath.DeferredShading;
            player.farCamera.renderingPath = RenderingPath.DeferredShading;
        }
        PPVDOF.enabled = settingsscript.s.S.BPostProcessing;
        PPVMAIN.enabled = settingsscript.s.S.BPostProcessing;
        PPVSunGlasses.enabled = settingsscript.s.S.BEnableSunGlassesEffects;

        foreach (var item in Mirrors)
        {
            item.Turn(settingsscript.s.S.BMirrors, true, false);
        }
        RefreshHelpTexts();
        if (multi && sns.s.lobby.isServer)
        {
            sns.s.lobby.UpdPhysicsLockServer();
        }
        napszak.starTransform.gameObject.SetActive(settingsscript.s.S.BSkyObjs);
        napszak.cloudTransform.gameObject.SetActive(settingsscript.s.S.BSkyObjs);

        #region CamSetup
        // With sky objects on, both cameras clear only depth and draw over the sky objects;
        // without them the far camera draws the skybox, and the main camera does too unless far
        // terrain is on.
        if (settingsscript.s.S.BSkyObjs)
        {
            player.Cam.clearFlags = CameraClearFlags.Depth;
            player.farCamera.clearFlags = CameraClearFlags.Depth;
        }
        else
        {
            player.farCamera.clearFlags = CameraClearFlags.Skybox;
            if (settingsscript.s.S.BFarTerrain)
            {
                player.Cam.clearFlags = CameraClearFlags.Depth;
            }
            else
            {
                player.Cam.clearFlags = CameraClearFlags.Skybox;
            }
            
        }
        // The stereo handler is fetched lazily from the player.
        if (s3d == null)
        {
            s3d = player.GetComponent<S3DCamsHandlerScript>();
        }
        s3d.tip = (S3DCamsHandlerScript.m3DType)settingsscript.s.S.IStereo3D;
        s3d.Upd();
        #endregion
    }

    /// <summary>
    /// Rebuilds every vehicle help array from the current language and key bindings, so both
    /// changes show after the next refresh.
    /// </summary>
    private void RefreshHelpTextLanguage()
    {
        var inputs = settingsscript.s.S.inputs;
        carHelp = new string[] {
            l.g(w.ignition) + ": [" + inputs[65].GetName() + "] ",
            l.g(w.swhandbrake) + ": [" + inputs[54].GetName() + "] ",
            l.g(w.reverse) + ": [" + inputs[53].GetName() + "]+[" + inputs[57].GetName() + "] ",
            l.g(w.neutral) + ": [" + inputs[53].GetName() + "]+[" + inputs[58].GetName() + "] ",
            l.g(w.shiftgear) + ": [" + inputs[53].GetName() + "]+[" + Szamok() + "] ",
            l.g(w.lean) + ": [" + inputs[20].GetName() + "]+[" + Mouse() + "] ",
            l.g(w.leanupdown) + ": [" + inputs[20].GetName() + "]+[" + inputs[35].GetName() + "] ",
            l.g(w.lights) + ": [" + inputs[67].GetName() + "] "
        };
        carHelpAutoClutch = new string[] {
            l.g(w.ignition) + ": [" + inputs[65].GetName() + "] ",
            l.g(w.swhandbrake) + ": [" + inputs[54].GetName() + "] ",
            l.g(w.upshift) + ": [" + inputs[55].GetName() + "] ",
            l.g(w.downshift) + ": [" + inputs[56].GetName() + "] ",
            l.g(w.lean) + ": [" + inputs[20].GetName() + "]+[" + Mouse() + "] ",
            l.g(w.leanupdown) + ": [" + inputs[20].GetName() + "]+[" + inputs[35].GetName() + "] ",
            l.g(w.lights) + ": [" + inputs[67].GetName() + "] "
        };
        carHelpAutoShift = new string[] {
            l.g(w.swhandbrake) + ": [" + inputs[54].GetName() + "] ",
            l.g(w.accelerate) + ": [" + inputs[49].GetName() + "] ",
            l.g(w.swbrake) + "/" + l.g(w.reverse) + ": [" + inputs[50].GetName() + "] ",
            l.g(w.swsteer) + ": [" + inputs[51].GetName() + "]/[" + inputs[52].GetName() + "] ",
            l.g(w.ignition) + ": [" + inputs[65].GetName() + "] ",
            l.g(w.lean) + ": [" + inputs[20].GetName() + "]+[" + Mouse() + "] ",
            l.g(w.leanupdown) + ": [" + inputs[20].GetName() + "]+[" + inputs[35].GetName() + "] ",
            l.g(w.lights) + ": [" + inputs[67].GetName() + "] "
        };
        motorHelp = new string[] {
            l.g(w.ignition) + ": [" + inputs[65].GetName() + "] ",
            l.g(w.stand) + ": [" + inputs[54].GetName() + "] ",
            l.g(w.accelerate) + ": [" + inputs[49].GetName() + "] ",
            l.g(w.swbrake) + ": [" + inputs[50].GetName() + "] ",
            l.g(w.swsteer) + ": [" + inputs[51].GetName() + "]/[" + inputs[52].GetName() + "] ",
            l.g(w.neutral) + ": [" + inputs[53].GetName() + "]+[" + inputs[58].GetName() + "] ",
            l.g(w.shiftgear) + ": [" + inputs[53].GetName() + "]+[" + Szamok() + "] "
        };
        motorHelpAutoClutch = new string[] {
            l.g(w.ignition) + ": [" + inputs[65].GetName() + "] ",
            l.g(w.stand) + ": [" + inputs[54].GetName() + "] ",
            l.g(w.accelerate) + ": [" + inputs[49].GetName() + "] ",
            l.g(w.swbrake) + ": [" + inputs[50].GetName() + "] ",
            l.g(w.swsteer) + ": [" + inputs[51].GetName() + "]/[" + inputs[52].GetName() + "] ",
            l.g(w.upshift) + ": [" + inputs[55].GetName() + "] ",
            l.g(w.downshift) + ": [" + inputs[56].GetName() + "] "
        };
        motorHelpAutoShift = new string[] {
            l.g(w.ignition) + ": [" + inputs[65].GetName() + "] ",
            l.g(w.stand) + ": [" + inputs[54].GetName() + "] ",
            l.g(w.accelerate) + ": [" + inputs[49].GetName() + "] ",
            l.g(w.swbrake) + ": [" + inputs[50].GetName() + "] ",
            l.g(w.swsteer) + ": [" + inputs[51].GetName() + "]/[" + inputs[52].GetName() + "] "
        };
        bikeHelp = new string[] {
            l.g(w.stand) + ": [" + inputs[54].GetName() + "] ",
            l.g(w.accelerate) + ": [" + inputs[49].GetName() + "] ",
            l.g(w.swbrake) + ": [" + inputs[50].GetName() + "] ",
            l.g(w.swsteer) + ": [" + inputs[51].GetName() + "]/[" + inputs[52].GetName() + "] ",
            l.g(w.shiftgear) + ": [" + inputs[53].GetName() + "]+[" + Szamok() + "] "
        };
        bikeHelpAutoClutch = new string[] {
            l.g(w.stand) + ": [" + inputs[54].GetName() + "] ",
            l.g(w.accelerate) + ": [" + inputs[49].GetName() + "] ",
            l.g(w.swbrake) + ": [" + inputs[50].GetName() + "] ",
            l.g(w.swsteer) + ": [" + inputs[51].GetName() + "]/[" + inputs[52].GetName() + "] ",
            l.g(w.upshift) + ": [" + inputs[55].GetName() + "] ",
            l.g(w.downshift) + ": [" + inputs[56].GetName() + "] "
        };
        bikeHelpAutoShift = new string[] {
            l.g(w.stand) + ": [" + inputs[54].GetName() + "] ",
            l.g(w.accelerate) + ": [" + inputs[49].GetName() + "] ",
            l.g(w.swbrake) + ": [" + inputs[50].GetName() + "] ",
            l.g(w.swsteer) + ": [" + inputs[51].GetName() + "]/[" + inputs[52].GetName() + "] "
        };
    }

    /// <summary>
    /// Chooses help sets: automatic clutch with automatic shift uses the auto-shift sets, automatic
    /// clutch alone the auto-clutch sets, and otherwise the manual sets; vehicles with ForceAuto
    /// always get their auto-shift set.
    /// </summary>
    public void RefreshHelpTexts()
    {
        if (settingsscript.s == null)
        {
            return;
        }

        #region Texts       
        RefreshHelpTextLanguage();
        if (settingsscript.s.S.BAutoClutch)
        {
            if (settingsscript.s.S.BAutoShift)
            {
                selectedCarHelp = carHelpAutoShift;
                selectedMotorHelp = motorHelpAutoShift;
                selectedBikeHelp = bikeHelpAutoShift;
            }
            else
            {
                selectedCarHelp = carHelpAutoClutch;
                selectedMotorHelp = motorHelpAutoClutch;
                selectedBikeHelp = bikeHelpAutoClutch;
            }
        }
        else
        {
            selectedCarHelp = carHelp;
            selectedMotorHelp = motorHelp;
            selectedBikeHelp = bikeHelp;
        }

        foreach (helptextscript h in helpTexts)
        {
            if (h.isMotorcycle)
            {
                if (h.ForceAuto)
                {
                    h.Text = motorHelpAutoShift;
                }
                else
                {
                    h.Text = selectedMotorHelp;
                }
            }
            else if (h.isBike)
            {
                if (h.ForceAuto)
                {
                    h.Text = bikeHelpAutoShift;
                }
                else
                {
                    h.Text = selectedBikeHelp;
                }
            }
            else
            {
                if (h.ForceAuto)
                {
                    h.Text = carHelpAutoShift;
                }
                else
                {
                    h.Text = selectedCarHelp;
                }
            }
        }
        #endregion
    }
    /// <summary>
    /// Pauses every centre-of-mass body, catching and logging errors per item so one failure does
    /// not stop the rest.
    /// </summary>
    public void PauseRBs()
    {
        foreach (setcenterofmass item in SetCenterOfMassList)
        {
            try
            {
                item.Pause();
            }
            catch
            {
                Debug.Log("Clog PauseRBs Error: " + item.gameObject.name);
            }
        }
    }

    public void UnPauseRBs()
    {
        foreach (setcenterofmass item in SetCenterOfMassList)
        {
            try
            {
                item.UnPause();
            }
            catch
            {
                Debug.Log("Clog UnPauseRBs Error: " + item.gameObject.name);
            }
        }
    }

    /// <summary>
    /// Picks a random point on a ring around the player, drops a ray from 10000 units above it onto
    /// the sleep layers and places the sleep camera a random height above the hit, looking at the
    /// player; with no hit the camera goes 50 units overhead looking straight down.
    /// </summary>
    public void SelectCamPlace()
    {
        Vector2 vi2 = UnityEngine.Random.insideUnitCircle.normalized * UnityEngine.Random.Range(sleepCamRingMin, sleepCamRingMax);
        Vector3 capsultop = player.transform.position;
        Vector3 currpoint = new Vector3(vi2.x, 10000, vi2.y);
        RaycastHit outhit;
        if (Physics.Raycast(capsultop + currpoint, -Vector3.up, out outhit, Mathf.Infinity, sleepLayerMask))
        {
            player.MoveCamParent(outhit.point + Vector3.up * UnityEngine.Random.Range(sleepCamHeightMin, sleepCamHeightMax));
            player.RotateCamParent(capsultop - player.mainCam.transform.position);
        }
        else
        {
            player.MoveCamParent(capsultop + Vector3.up * 50f);
            player.RotateCamParent(Quaternion.Euler(90f, UnityEngine.Random.Range(0, 360), 0));
        }
    }

    #region VISSZARAKAS

    /// <summary>
    /// Wraps objects that cross the world edge to the opposite side, pulled in by the warp offset,
    /// and recentres everything when the player is far from the origin.
    /// </summary>
    public void VisszaRakas()
    {
        #region townVissa
        if (terrainGenerationSettings != null)
        {
            foreach (visszarako item in visszarakni)
            {
                if (!item.noWarp)
                {
                    dirvissza = Vector3.zero;
                    // With warp distance 10000 and offset 100, x = 10001 moves to x = −9900; each
                    // object is tested against one axis per pass, x first.
                    if (item.transform.position.x > terrainGenerationSettings.edgeOfWorldWarpDist)
                    {
                        dirvissza = new Vector3(-(terrainGenerationSettings.edgeOfWorldWarpDist - terrainGenerationSettings.edgeOfWorldWarpOffset), item.transform.position.y, item.transform.position.z);
                    }
                    else if (item.transform.position.x < -terrainGenerationSettings.edgeOfWorldWarpDist)
                    {
                        dirvissza = new Vector3(terrainGenerationSettings.edgeOfWorldWarpDist - terrainGenerationSettings.edgeOfWorldWarpOffset, item.transform.position.y, item.transform.position.z);
                    }
                    else if (item.transform.position.z > terrainGenerationSettings.edgeOfWorldWarpDist)
                    {
                        dirvissza = new Vector3(item.transform.position.x, item.transform.position.y, -(terrainGenerationSettings.edgeOfWorldWarpDist - terrainGenerationSettings.edgeOfWorldWarpOffset));
                    }
                    else if (item.transform.position.z < -terrainGenerationSettings.edgeOfWorldWarpDist)
                    {
                        dirvissza = new Vector3(item.transform.position.x, item.transform.position.y, terrainGenerationSettings.edgeOfWorldWarpDist - terrainGenerationSettings.edgeOfWorldWarpOffset);
                    }

                    if (dirvissza != Vector3.zero)
                    {
                        item.Visszarakas(dirvissza - item.transform.position);
                    }
                }
            }
        }
        #endregion

        // Beyond 2500 units from the origin everything shifts by −position plus 2000 more in the
        // same direction: a player at (3000, 0, 0) moves by (−5000, 0, 0) to (−2000, 0, 0).
        if (player.transform.position.sqrMagnitude > 2500f * 2500f)
        {
            visszarakva++;
            dirvissza = -player.transform.position;
            dirvissza += dirvissza.normalized * 2000;
            foreach (visszarako item in visszarakni)
            {
                item.Visszarakas(dirvissza);
            }
        }
    }
    /// <summary>
    /// Sends every watched object its under-map recovery call.
    /// </summary>
    public void LandDownUnder()
    {
        foreach (visszarako item in lookUnderMap)
        {
            item.UnderMap();
        }
    }
    #endregion

    /// <summary>
    /// In VR the cursor is always hidden and locked; otherwise it is shown when requested or while
    /// the lobby window has focus.
    /// </summary>
    public void SetCursorVisible(bool _state)
    {
        if (XRSettings.enabled)
        {
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
        }
        else
        {
            if (_state || (sns.s != null && sns.s.lobby.windowFocused))
            {
                Cursor.visible = true;
                Cursor.lockState = CursorLockMode.None;
            }
            else
            {
                Cursor.visible = false;
                Cursor.lockState = CursorLockMode.Locked;
            }
        }
    }
    /// <summary>
    /// True when no controller exists or the HUD is shown.
    /// </summary>
    public static bool ShowStuff()
    {
        return (M == null || (M != null && M.showcrosshair2));
    }

    public void MirrorsUpdate(Vector3 _mirrorHeadPos)
    {
        MirrorsUpdate(_mirrorHeadPos, false);
    }
    /// <summary>
    /// Updates mirrors by distance: only the five nearest can render, and each one needs a positive
    /// distance factor, a reflection leaving the front of the mirror and a visible renderer. Field
    /// of view and far plane scale with distance.
    /// </summary>
    public void MirrorsUpdate(Vector3 _mirrorHeadPos, bool _depth)
    {
        if (!settingsscript.s.S.BMirrors || !crsrLocked)
        {
            return;
        }
        for (int i = 0; i < Mirrors.Count; i++)
        {
            Mirrors[i].distance = Vector3.Distance(player.transform.position, Mirrors[i].T.position);
        }
        // Sorting replaces the list, so Mirrors is kept in distance order after each call.
        Mirrors = Mirrors.OrderBy(item => item.distance).ToList();
        for (int i = 0; i < Mirrors.Count; i++)
        {
            if (i >= 5)
            {
                Mirrors[i].Turn(false, false, false);
            }
            else
            {
                // Field of view goes from minFov at maxDist to maxFov at minDist.
                Mirrors[i].C.fieldOfView = Mathf.Lerp(minFov, maxFov, Mathf.InverseLerp(maxDist, minDist, Vector3.Distance(Mirrors[i].CT.position, _mirrorHeadPos)));
                Vector3 direction = Vector3.Reflect(Mirrors[i].T.position - _mirrorHeadPos, Mirrors[i].T.up);
                Mirrors[i].CT.LookAt(Mirrors[i].T.position + direction, Mirrors[i].T.forward);
                // 0 at maxDist or beyond, 1 at minDist or closer; halfway gives half the mirror
                // draw distance.
                float distM = Mathf.InverseLerp(maxDist, minDist, Mirrors[i].distance);
                if (distM > 0 && Vector3.Angle(Mirrors[i].T.up, direction) < 90f && Mirrors[i].R.isVisible)
                {
                    Mirrors[i].Turn(true, true, _depth);
                    Mirrors[i].C.farClipPlane = settingsscript.s.S.FMirrorDrawDistance * distM;
                }
                else
                {
                    Mirrors[i].Turn(false, false, false);
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Shows or hides grass objects and the grass camera and sets grass materials on or off.
    /// </summary>
    public void UpdateGrass(bool a)
    {
        foreach (GameObject g in Grasss)
        {
            g.SetActive(a);
        }

        foreach (var item in GrassMaterialRemoveList)
        {
            item.Upd(a);
        }
        GrassCam.SetActive(a);
    }

    #region WalkSoundBig
    /// <summary>
    /// Random clip from the set for this surface type; walkSounds must follow walkSoundType order.
    /// </summary>
    public static AudioClip GetWalkClip(walkSoundType _tip)
    {
        return M.walkSounds[(int)_tip].clips[UnityEngine.Random.Range(0, M.walkSounds[(int)_tip].clips.Count)];
    }
    public static float GetWalkVolume(walkSoundType _tip)
    {
        return M.walkSounds[(int)_tip].volume;
    }
    #endregion

    /// <summary>
    /// Moves the shared particle system for this food type, aims it when a direction is given and
    /// emits num particles.
    /// </summary>
    public void FoodParticle(foodParticleType tipus, Vector3 pos, Vector3 dir, int num)
    {
        FoodParticles[(int)tipus].transform.position = pos;
        if (dir != Vector3.zero)
        {
            FoodParticles[(int)tipus].transform.rotation = Quaternion.LookRotation(dir.normalized, Vector3.up);
        }
        FoodParticles[(int)tipus].Emit(num);
    }

    public enum decals
    {
        metal,
        blood,
        plant,
        wood,
        sand,
        glass
    }
    /// <summary>
    /// Maps surface tags to 1 through 4, layer 23 to 5, and anything else to 0.
    /// </summary>
    public static int GetDecal(Collider c)
    {
        switch (c.gameObject.tag)
        {
            case "Metal":
                return 1;
            case "Flesh":
                return 2;
            case "Wood":
                return 3;
            case "Plant":
                return 4;
        }
        if (c.gameObject.layer == 23)
        {
            return 5;
        }
        return 0;
    }
    public void Shoot(Vector3 start, Vector3 direction, Vector3 end)
    {
        ShootStart(start, direction);
        ShootEnd(end, direction);
    }
    public void ShootStart(Vector3 start, Vector3 direction)
    {
        ParticleShootStart.transform.position = start;
        ParticleShootStart.transform.rotation = Quaternion.LookRotation(direction.normalized, Vector3.up);
        ParticleShootStart.Emit(1);
    }
    public void ShootEnd(Vector3 end, Vector3 direction)
    {
        // The end effect is placed 3 units back from the hit toward the shooter.
        ParticleShootEnd.transform.position = end + (-direction.normalized * 3);
        ParticleShootEnd.transform.rotation = Quaternion.LookRotation(direction.normalized, Vector3.up);
        ParticleShootEnd.Emit(1);
    }

    public enum foodParticleType
    {
        crumbs,
        meat,
        shit,
        ash,
        csoki
    }

    /// <summary>
    /// Shared-system emitter like FoodParticle, indexed by particle.
    /// </summary>
    public void Particle(particle tipus, Vector3 pos, Vector3 dir, int num)
    {
        Particles[(int)tipus].transform.position = pos;
        if (dir != Vector3.zero)
        {
            Particles[(int)tipus].transform.rotation = Quaternion.LookRotation(dir.normalized, Vector3.up);
        }
        Particles[(int)tipus].Emit(num);
    }

    public enum particle
    {
        spark,
        blood,
        plant,
        wood,
        sand,
        tiresmoke,
        tiresand
    }

    public enum kerekagyTypes
    {
        car,
        bus,
        bike
    }

    #region Audio

    /// <summary>
    /// Every overload fills in defaults, priority AudioPriorities[4], mixer group M.defGroup, pitch
    /// 1 and full spatial blend, then calls the seven-argument version.
    /// </summary>
    public static GameObject PlayClipAtPoint(AudioClip clip, Vector3 position, float volume, bool randomPitch)
    {
        return PlayClipAtPoint(clip, position, volume, randomPitch, AudioPriorities[4]);
    }
    public static GameObject PlayClipAtPoint(AudioClip clip, Vector3 position, float volume, bool randomPitch, byte priority)
    {
        return PlayClipAtPoint(clip, position, volume, randomPitch, M.defGroup, priority);
    }
    public static GameObject PlayClipAtPoint(AudioClip clip, Vector3 position, float volume, bool randomPitch, AudioMixerGroup pGroup)
    {
        return PlayClipAtPoint(clip, position, volume, randomPitch, pGroup, AudioPriorities[4]);
    }
    public static GameObject PlayClipAtPoint(AudioClip clip, Vector3 position, float volume, bool randomPitch, AudioMixerGroup pGroup, byte priority)
    {
        if (randomPitch)
        {
            // Random pitch is picked between 0.85 and 1.15.
            float pitch = UnityEngine.Random.Range(0.85f, 1.15f);
            return PlayClipAtPoint(clip, position, volume, pitch, pGroup, 1f, priority);
        }
        else
        {
            return PlayClipAtPoint(clip, position, volume, 1, pGroup, 1f, priority);
        }
    }
    public static GameObject PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
    {
        return PlayClipAtPoint(clip, position, volume, AudioPriorities[4]);
    }
    public static GameObject PlayClipAtPoint(AudioClip clip, Vector3 position, float volume, float spat, bool spati)
    {
        return PlayClipAtPoint(clip, position, volume, spat, spati, AudioPriorities[4]);
    }
    public static GameObject PlayClipAtPoint(AudioClip clip, Vector3 position, float volume, AudioMixerGroup pGroup)
    {
        return PlayClipAtPoint(clip, position, volume, pGroup, AudioPriorities[4]);
    }
    public static GameObject PlayClipAtPoint(AudioClip clip, Vector3 position, float volume, float pitch)
    {
        return PlayClipAtPoint(clip, position, volume, pitch, AudioPriorities[4]);
    }
    public static GameObject PlayClipAtPoint(AudioClip clip, Vector3 position, float volume, float pitch, AudioMixerGroup pGroup, float spat)
    {
        return PlayClipAtPoint(clip, position, volume, pitch, pGroup, spat, AudioPriorities[4]);
    }
    public static GameObject PlayClipAtPoint(AudioClip clip, Vector3 position, float volume, byte priority)
    {
        return PlayClipAtPoint(clip, position, volume, 1, M.defGroup, 1f, priority);
    }
    public static GameObject PlayClipAtPoint(AudioClip clip, Vector3 position, float volume, float spat, bool spati, byte priority)
    {
        return PlayClipAtPoint(clip, position, volume, 1, M.defGroup, spat, priority);
    }
    public static GameObject PlayClipAtPoint(AudioClip clip, Vector3 position, float volume, AudioMixerGroup pGroup, byte priority)
    {
        return PlayClipAtPoint(clip, position, volume, 1, pGroup, 1f, priority);
    }
    public static GameObject PlayClipAtPoint(AudioClip clip, Vector3 position, float volume, float pitch, byte priority)
    {
        return PlayClipAtPoint(clip, position, volume, pitch, M.defGroup, 1f, priority);
    }
    public static GameObject PlayClipAtPoint(AudioClip clip, Vector3 position, float volume, float pitch, AudioMixerGroup pGroup, byte priority)
    {
        return PlayClipAtPoint(clip, position, volume, pitch, pGroup, 1f, priority);
    }
    /// <summary>
    /// Creates a source from the Audio prefab at the position, registers it, applies group,
    /// priority, volume, pitch and spatial blend, reports the volume to its stimulus component and
    /// plays the clip. The prefab must carry an AudioSource and a stimulscript.
    /// </summary>
    public static GameObject PlayClipAtPoint(AudioClip clip, Vector3 position, float volume, float pitch, AudioMixerGroup pGroup, float spat, byte priority)
    {
        var newSource = Instantiate(M.Audio, position, Quaternion.identity);
        AudioSource aSource = newSource.GetComponent<AudioSource>();
        aSource.priority = (int)priority;
        OneShotAudios.Add(aSource);
        aSource.outputAudioMixerGroup = pGroup;
        aSource.clip = clip;
        // Volume above 1 cannot go louder, so the excess widens the hearing range instead, e.g.
        // volume 3 triples min and max distance.
        if (volume > 1)
        {
            aSource.volume = 1;
            aSource.minDistance *= volume;
            aSource.maxDistance *= volume;
        }
        else
        {
            aSource.volume = volume;
        }
        aSource.pitch = pitch;
        aSource.spatialBlend = spat;
        aSource.Play();
        aSource.GetComponent<stimulscript>().SetAudioValue(volume);
        // The source object is destroyed when the clip ends at its pitch.
        Destroy(aSource.gameObject, aSource.clip.length / Mathf.Abs(pitch));
        return aSource.gameObject;
    }

    /// <summary>
    /// Linear volume to decibels as ln(v) × 20, with v clamped to 0.001..1: 1 gives 0 and 0.5 about
    /// −13.9.
    /// </summary>
    public static float SetVolume(float v)
    {
        return Mathf.Log(Mathf.Clamp(v, 0.001f, 1f)) * 20;
    }
    #endregion
}
