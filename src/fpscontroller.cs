/*
 * Drives part of the first-person player: the camera parent, indoor and outdoor audio levels,
 * looking around and holding items while dead, speed-change deaths, a four-slot inventory, and
 * reloading from that inventory. InventoryStuff reads the slot keys each frame. A short tap ends
 * in InvSwitchTo, which stores the current slot with InvStore and takes the chosen slot out with
 * InvUnStore. A long hold builds up inventorySwapValue through InvSwapBegin until InvSwapTo swaps
 * the two slots. ReloadFromInventory searches the same inventory list for matching ammo and may
 * empty a magazine's slot through DropFromInv before reloading. SetOutSideAudio blends toward a
 * target volume using dt and writes it to two exposed mixer parameters.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using UnityEngine.XR;
using TMPro;
using System.Linq;
using UnityEngine.Audio;
using static itemdatabase;
using Unity.Mathematics;

public partial class fpscontroller : MonoBehaviour
{
    #region Variables
    //Important stuff
    [Header("Stuff you gotta drag to there after script import")]
    public Transform canvasPos;

    /// <summary>
    /// Pivot for the first-person camera. SetCamParent, MoveCamParent and RotateCamParent move it,
    /// and DeathLook turns it and copies its rotation onto the ragdoll head.
    /// </summary>
    public Transform CamParent;
    public bool dontShow3Dcrosshair;
    public Transform lookObj3D;
    public float lookObj3DminSize;
    public float lookObj3DmaxSize;
    public float lookObj3Doffset;
    public stepSoundScript stepScript;
    public cheatedStuff chted;
    public setsubshaderplayercamscript playercamsub;
    public GameObject prefabRagdol;
    public GameObject spawnedRagdol;
    public ragdolPosScript ragdolPos;

    public bool zooming;
    public bool nowMounted;
    public ParticleSystem smokeParticle;
    private ParticleSystem.EmissionModule smokeParticleEmission;
    private float smokeCharged;
    public float maxSmokeParticleRate;
    public float smokeParticleChargeSpeed;
    private bool emptiedBladder;
    public int selectedHum;
    public AudioClip[] humStartClips;
    public AudioClip[] humClips;
    public float[] humStimulValues;
    public stimulscript humStimul;
    public float humLerp;
    public float humPitchSens;
    public float humVolumeSens;
    public float maxHumVolume;
    public float minHumNote;
    public float maxHumNote;
    public float humNote;
    public float humVolume;
    public AudioSource humSource;
    public float inputHumVolume;
    public float humPitch;

    public int playerIndex;
    public survivalscript survival;
    public Transform[] TWearablePos;
    public pickupable[] weared;
    public bool godModeTillGrounded;
    public massScript mass;
    public float pointRange;
    public float pointRange2;
    float pointRange3;
    public drotkefescript pointKefe;

    public bool useOverrideSitPose;
    public int overrideSitposeIndex;

    public weaponhandlingscript meleeWeaponHandle;

    public playeranimationscript anim;
    public Camera VRUICamera;
    public inputscript input;
    public bool hiddenCamEnabled;
    public displayscript lookedAtDisplay;
    public computerscript lookedAtComputer;

    public playermodeloutfitscript outfit;
    public bool BCanLook;
    public float mapViewBorder;
    public float mapViewSpeed;
    public float mapViewX;
    public float mapViewY;
    public float mapViewLookLerp;
    public Quaternion mapViewTargetRot;
    public Vector3 mapViewTargetPos;
    public float mapViewTime;
    public float mapViewTimeAdd;
    public bool mapView;
    public float mapViewHeightLerp;
    public float PedalingNm;
    public float PedalingRpm;
    public float seatPushForce;
    private Rigidbody seatPushedRB;
    private float leancharge;
    public bool standLean;
    public Vector3 RHRotSnapHand;
    private Transform pickedUpPoint;
    public Transform[] LeftLegWalkWayPoints;
    public Transform[] RightLegWalkWayPoints;
    public Transform CharacterRoot;
    public Transform CharacterStandPos;
    public Transform CharacterDuckPos;

    //Stuff to drag to there
    public GameObject hiddenCam;
    public float onehandLimit;
    public Transform usingHand;
    public Transform nearestHand;
    public Transform nearestLeg;
    public Transform defLHPos;
    public Transform defRHPos;
    public Transform defLHPosStand;
    public Transform defRHPosStand;
    public Transform defLHPosDuck;
    public Transform defRHPosDuck;
    public Transform defLLPos;
    public Transform defRLPos;
    public Transform defdefLLPos;
    public Transform defdefRLPos;
    public Transform[] LLSitPose;
    public Transform[] RLSitPose;
    public Transform[] LHSitPose;
    public Transform[] RHSitPose;
    public Transform pointAt;
    public GameObject[] CharacterMesh;
    public float pushgripForce;
    public float pushGripDistance;
    public bool scrubbing;
    public bool lastScrubbing;

    public Transform ghostHead;
    public float gRotX;
    public float gRotY;
    public Transform gyro;
    #endregion

    #region More Variables
    public bool canDrink;
    public float drinkModifier;
    public tosaveitemscript toSeat;

    #region Car variables
    //Car Variables
    public itemdatabase.CarType currentCar;

    #endregion

    #region Ear Variables
    //Ear Variables
    public float minForceToDieFromExplosion;
    public float hearLossModifier;
    public float hearRegen;
    public float earRingingGain;
    public float earRingingRegen;
    public float hearing;
    public float earRinging;
    public float earRingingTarget;
    public float earRingDir;
    public AudioSource EarRingSource;
    #endregion

    #region Hand Variables
    //Hand Variables
    public bool targetFollow;
    public float targetHeldValue;
    public float targetReleasedTime;
    public LayerMask targetLayer;
    public GameObject targetPrefab;
    public Transform targetParent;
    public GameObject currentTarget;
    #endregion

    #region Start Items Variables

    //Start Items
    public bool startWithItems1;
    public pickupable StartItem11;
    public pickupable StartItem12;
    public pickupable StartItem13;
    public pickupable StartItem14;
    public bool startWithItems2;
    public pickupable StartItem21;
    public pickupable StartItem22;
    public pickupable StartItem23;
    public pickupable StartItem24;
    public bool startWithItems3;
    public pickupable StartItem31;
    public pickupable StartItem32;
    public pickupable StartItem33;
    public pickupable StartItem34;
    #endregion

    #region Field of View Variables
    //CAMERAS

    public float currentFieldOfView;
    #endregion

    #region Transform Variables
    //Transforms
    #endregion

    public Transform TAudioListener;

    public Transform CarCamParent;

    public Transform CarCamMov;
    public Transform CarCamRot;
    public Transform CarCam;

    #region GameObject Variables

    #endregion

    #region Collider Variables
    public Collider drinkCol;
    #endregion

    #region Sprite Variables
    //Sprites
    public Sprite weaponIcon;
    public Color weaponColor;
    #endregion
    public bool kWeapon;

    #region Usable Variables
    //Classes
    public usablescript lookedUsable;
    public tankcapscript lookedCap;
    public flashlightscript lookedFlashlight;
    public screenshotscript screenshot;
    public screenshotscript depthscreenshot;
    public tankcapscript selectedCap;
    #endregion

    #region Floats
    /// <summary>
    /// Scale applied to outsideVolume before it is written to the "CarSounds" mixer parameter. For
    /// example, 0.5 sends half the outside level.
    /// </summary>
    public float FCarSoundM;
    public bool filled;
    public bool drank;
    public AudioMixer mixer;
    /// <summary>
    /// Smoothed outside audio level that SetOutSideAudio lerps toward its target each call. The
    /// same value feeds both mixer parameters.
    /// </summary>
    public float outsideVolume;
    /// <summary>
    /// Interior given for a single call. When the interior sensor fires, SetOutSideAudio uses it in
    /// place of the sensed interior and then sets it back to null, so it has to be assigned again
    /// before each call to keep having an effect.
    /// </summary>
    public interiorscript carInterior;
    public interiorscript currentInterior;
    /// <summary>
    /// Muffling factor for being inside. SetOutSideAudio multiplies the outdoor level by it, and it
    /// is also the default openness when the interior has no useValue.
    /// </summary>
    public float defInteriorM;
    /// <summary>
    /// Smallest openness among the interior's door sensors, from 0 to 1. It is 1 when no interior
    /// is active.
    /// </summary>
    public float interiorDoorsValue;
    /// <summary>
    /// Rigidbody found on the root of the current interior's hierarchy. It is null when no interior
    /// is sensed or when that root has none.
    /// </summary>
    public Rigidbody interiorRB;
    interiorscript tempinteriorscript;
    public AudioSource SleepCamSource;
    public bool BhelpText;
    public bool showhelpTextdisabled;
    public string[] ShelpText;
    public AudioMixerGroup deathbellGroup;
    /// <summary>
    /// Multiplier on raw look input while DeathLook is in control of the camera.
    /// </summary>
    public float deathSens;
    public float FmFovZoom;
    /// <summary>
    /// currentVelocity and lastVelocity hold the speed magnitude from this call and the previous
    /// call of FallDamage. deathVelocityChange is the largest change allowed per call before Death
    /// runs.
    /// </summary>
    public float currentVelocity;
    public float lastVelocity;
    public float deathVelocityChange;
    public PostProcessVolume DeadV;


    public Camera mainCam;
    public Camera Cam;
    //Cameras
    public Camera skyCamera;
    public Camera farCamera;
    public Camera saveScreenshotCam;

    /// <summary>
    /// Total ammo in inventory slots that can feed the ammo in use, summed by ReloadFromInventory.
    /// </summary>
    public float ammoSelected;
    /// <summary>
    /// Ammo in the used weapon or container, rounded to the nearest whole number.
    /// </summary>
    public int ammoInWeapon;
    public float CanGetOutDist;
    public float statsShowTime;
    /// <summary>
    /// Time of the last pour step. Pourable containers use it to move one unit at most once per
    /// pourTime.
    /// </summary>
    private float lastReloadTime;
    #endregion

    #region Stuff attached under the player controller and corruption
    //Corruption + Attached Stuff
    public Transform TInv;
    public pickupable pickedUp;
    /// <summary>
    /// Slots indexed from 0. The input handling uses indices 0 to 3, so the list needs at least
    /// four entries. Items record their own slot as index + 1.
    /// </summary>
    public List<pickupable> inventory;
    /// <summary>
    /// Temporary holder used by InvSwapTo while it exchanges two slots.
    /// </summary>
    public pickupable Sinv;
    public int selectedInv;
    public int lastSelectedInv;
    /// <summary>
    /// Progress of a held slot key, from 0 to 1. InvSwapBegin adds inventorySwapGain * dt each
    /// call, and a full swap resets it to 0.
    /// </summary>
    public float inventorySwapValue;
    public float inventorySwapGain;
    /// <summary>
    /// Set once a hold has swapped slots. It blocks the tap-switch on release and further swaps
    /// until no slot key is held.
    /// </summary>
    public bool swappedInventory;
    #endregion

    #region Bools
    /// <summary>
    /// Becomes true in ReloadFromInventory when matching ammo is found that the target accepts.
    /// </summary>
    public bool canReload;
    public bool noLMBUse;
    public bool canFill;
    public bool showSleepText;
    public tankcapscript pointedCap;
    public postprocessingscript ShaderHeatHaze;
    public GameObject GTurd;
    public int sensNum;
    public GameObject sensPrefab;
    #endregion

    #region Floats2
    //Floats
    public float getupDist;

    public bool lastDucked;
    public bool getup;

    public float maxBodyRadius;
    public float minBodyRadius;
    public SphereCollider Feet2;
    public CapsuleCollider CBody;

    public float ctrlDuckValue;
    public float duckValue;
    public float duckSens;
    public string capString;
    public string TabText;
    public bool canTab;
    public float FProneM;
    public bool mind;
    public int ladderV;
    public float FladderSpeed;
    public float FVCarVClamp;
    public Vector3 PRBV;
    public bool pissing;

    public bool pushgripping;
    public pushgripable pushgrip;
    bool pushgripnow;
    ConfigurableJoint pushGripJoint;



    public AudioSource Shorror;
    public float FCarSitWeightM;
    public float FduckLerp;
    public float FHeadLerp;
    public float FmaxFall;
    public float FdefMaxSpeed;
    public float FmaxGripFallSpeed;
    public float FGripM;
    public float FspeedM;
    public float FjumpForce;
    public float FduckJumpM;
    public float FwallJumpM;
    public float FwallJumpM2;
    public float FinverseDuck;
    public float FGripLoose;
    public float FairM;
    public float FrunM;
    public float FduckM;
    public float interiorLerpM;

    public float FrayRange;
    public float getOutAngle;

    public LayerMask useLayer;
    public LayerMask attachLayer;
    public LayerMask pickupLayer;
    public LayerMask pushLayer;
    public LayerMask getOutLayer;

    public float FrayMf;
    public float FrayMd;
    public float FrayMr;
    public float FmaxSpeed;
    public float Fspeed;
    public float FyRot;
    public float FxRot;
    public float FLookYRot;
    public float FLookXRot;

    public float FLookPos;
    public float lookTime;
    float pressedLeanTime;
    float pressedScrubbingTime;
    public float FminLook;
    public float FmaxLook;
    public float FminXRot;
    public float FmaxXRot;
    public float LOOKX;
    public float LOOKY;
    public float scroll;
    public float objMoveSens;
    public float objRotSens;
    public bool Looking;
    float LookingTime;
    public bool BkeyLook;
    public float defcarcamrotX;
    float carcamrotX;
    float carcamrotY;
    float carcamposX;
    float carcamposY;
    float carcamposZ;
    float cardropcamrotX;
    public float CarCamLimitX;
    public float CarCamLimitY;
    public float CarCamLimitZ;
    public float CarCamPosSens;
    public bool dropCam;
    public bool dropCamFollow;
    public float dropCamTime;
    public float carCamLerpCarSpeedMin;
    public float carCamLerpCarSpeedMax;
    public float carCamLerpCarAngleSpeedMin;
    public float carCamLerpCarAngleSpeedMax;
    public float carCamLerpCarSpeed;
    public float CamViewWindVolumeModifier;
    public float CarCamLerpValue;
    bool camViewBeforeDropCam;
    bool switchedCam;


    public Transform VRCamParent;
    public Transform VRCamSkyParent;
    public bool humming;
    bool humStart;
    bool humSwitched;
    float humStartTime;
    bool isSmoking;
    float pressedReload;
    float pressedUse;
    float pressedRecenter;
    Vector3 currentRecenterPos;
    #endregion

    #region floats 2
    float tempWaterValue;
    float tempShitValue;
    float tempHpValue;

    public bool attachableColliderDisableToggle;
    public bool attachableOriginToggle;

    public float GetOutStepV;
    public int GetOutStepTimesV;
    public float GetOutStepH;
    public int GetOutStepTimesH;
    float look3DDist;
    #endregion

    #region Floats 3

    bool mx;
    bool my;
    #endregion
    public tavcsoscript currentTavcso;
    Vector3 posRelativeToRot;
    #region Floats 4
    float doorRelaseDist;
    float usePressedTime;
    usablescript seatUse;
    usablescript pressedUseuse;
    Quaternion targetRotRot;
    bool canSit;
    RaycastHit[] attachHits;
    partslotscript hitslot;
    float rightHandStartTime;
    float tempRBfloat;
    #endregion
    float currentAdd;
    public GameObject[] pumpkinhead;
    Vector3 vrCamOffsetBeforeOutside;
    Quaternion vrCamRotOffsetBeforeOutside;
    seatscript lastSeat;
    seatscript currentlastSeat;
    float distLH;
    float distRH;
    float distLL;
    float distRL;
    float lastFxRot;
    bool forward;
    bool backward;
    Vector3 moveFBAxis;
    Vector3 moveRLAxis;
    float speedAmount;
    public Vector3 VLHP;
    public Quaternion VLHR;
    public Vector3 VRHP;
    public Quaternion VRHR;
    public Vector3 VLLP;
    public Quaternion VLLR;
    public Vector3 VRLP;
    public Quaternion VRLR;
    public Transform VCurrentLHT;
    public Transform VCurrentRHT;
    public Transform VLastLHT;
    public Transform VLastRHT;
    public Transform VCurrentLLT;
    public Transform VCurrentRLT;
    public Transform VLastLLT;
    public Transform VLastRLT;
    float VMoveLHValue;
    float VMoveRHValue;
    float VMoveLLValue;
    float VMoveRLValue;
    bool VLHLocked;
    bool VRHLocked;
    bool VLLLocked;
    bool VRLLocked;
    usablescript selectedU;
    public float walkSpeedModifier;
    float v;
    float vR;
    Vector3 RHPos;
    float VmovedNearestHand;
    float VmovedNearestLeg;
    float walkAnimationState;
    public float walkLerp;
    public float walkRotLerp;
    public float RightLegWalkOffset;
    public float LeftLegWalkOffset;
    float rightLegWalkLerp;
    float leftLegWalkLerp;
    float lastwalkAnimationState;
    bool reversewalklerp;
    int legwalkcycleindexleft;
    int legwalkcycleindexright;
    float lastSent;
    Transform movedNearestHandTransform;
    Transform movedNearestLegTransform;
    #region Floats 5
    public float t;
    public float dt;
    public Rigidbody RB;

    public Vector3 vxy;
    public Vector3 vz;
    public Vector3 dir;
    public Vector3 lastdir;
    public Vector3 forcedir;
    public bool BcanJump;
    public bool Bduck;
    public bool BcanDuckJump;
    public bool BduckJumped;
    public bool Bdriving;
    public bool BcanWallJump;
    public bool BLMB;
    public bool BcanUse;
    public bool BcanE;
    public bool Bsitting;
    public bool BcanMount;
    public bool BcanDetach;
    public bool canR;
    public bool EquippedNow;
    public bool BCanSit;
    public bool canFill2;
    public bool BAttach;
    public bool BCanAttach;
    public bool BCanAttachGlue;
    public sens grounded;
    public sens canwalljump;
    public sens canwalljump2;
    public GameObject GStandBody;
    public GameObject GDuckBody;
    public Transform TStandHeadPos;
    public Transform TDuckHeadPos;
    public Transform TProneHeadPos;
    public Transform THeadBob;
    public Transform THeadDir;
    public carscript Car;
    public Collider[] C;
    public mainscript M;
    public bool rotating;
    public bool canRotate;
    public bool canDrive;
    public bool canPush;
    public bool canGetOut;
    public bool BcanTurn;
    public bool BcanTune;
    public bool Blooking;
    public bool Etuning;
    public float lastETuned;
    public bool canusetube;
    public bool BPointing;
    public float pointingValue;
    public LayerMask pointingLayer;
    public bool BcanRightHandGrip;
    public bool BcanRecenter;
    public usablescript rotatings;

    public Transform THeadLean;
    public float FsensLean;
    public bool Bleaning;
    public float FleanDist;
    public sens2 interiorsens;
    public bool interior;
    public AudioSource SwindSource;
    public AudioSource SDeathBellSource;
    public float FwindVolumeMaxSpeed;
    public float FwindVolumeLerp;
    public float defAmbientVolume;
    public carscript lastCar;
    public bool camView;
    public float speedWhenJumped;
    public bool Mouse;
    public string MMB;
    #endregion

    #region Strings

    public string E;
    public string StringPickup;
    public string StringMountDismount;
    public string StringPush;
    public string G;
    public string R;
    public string shiftR;
    public bool canShiftR;
    public bool spaceDuck;
    public bool spaceducked;
    public bool griping;
    public bool Bwalljump2ed;
    #endregion

    #region Bools2

    public bool Bbinoculars;
    #endregion

    #region Transforms
    public Transform TdefStandPos;
    public float maxNeckDist;
    public Vector3 lastTh;
    public float Hy;


    public Transform Th;
    public Transform Tb;
    public ParticleSystem grasstrail;
    ParticleSystem.EmissionModule em;
    #endregion

    #region Post Processing
    //PostProcesses
    [HideInInspector]
    public postprocesscontrol ppc;
    #endregion

    #region Walkbob stuff
    public float walkBobSpeed;
    public float walkBobSpeedRB;
    public float maxWalkBob;
    public float walkBobState;
    public float ws;
    public bool wdown;
    public float walkbobSoundF;
    #endregion
    public bool lastGrounded;

    #region Stuff for picking stuff up
    public Transform TpickedUpPos;
    public Transform TpickedUpParent;
    public Transform TpickedUpParent2;
    public Transform TpickedUp;

    public bool Bpickedup;
    public bool BnowPickedUp;
    public bool BcanPickup;
    public float pickedUpLerp;
    public bool releasedF;
    public float pickupDist;
    public float maxPickupForce;
    public float maxPickupDist;
    public float pickupForceM;
    public Vector3 pickupDir;
    public bool BProtating;
    public float maxThrowForce;
    public float minThrowForce;
    public float throwForce;
    public float throwForceM;
    public float throwForceGain;
    public bool throwForceReachedMax;
    public float dropDist;
    public float maxWeight;
    public float minWeight;
    public float weightM;
    public float weightM2;

    #endregion

    #region Stuff for turds, burps and farts			
    public GameObject heatHaze;
    public string LMB;
    public AudioSource SFart;
    public AudioSource SBurp;
    public float maxBurpVolume;
    public float minBurpVolume;
    public float maxBurpPitch;
    public float minBurpPitch;
    public float maxFartVolume;
    public float minFartVolume;
    public float maxFartPitch;
    public float minFartPitch;
    public float fartBurpRatio;
    public float fartShitRatio;
    #endregion
    public Vector3 lookPoint;
    public Vector3 HlookPoint;
    public seatscript seat;
    public float FgetOutDist;
    public bool sat;
    public bool used;
    public bool ladder;
    public ladderscript TLadder;
    public tankscript bladder;
    public tankcapscript piss;
    public tankcapscript drink;
    public Transform RH;
    public pickupable inHandP;
    public bool reloading;
    public Vector3 startPos;

    public helptextscript chelptext;
    public float PSDist;
    Vector3 camrecenterdir;
    RigidbodyConstraints defaultRBc;
    #endregion


    #region Physic materials
    PhysicMaterial[] defPhysMats;
    #endregion

    #region Ragdoll Variables
    //Ragdoll variables
    ragdolPosScript spawnedRagdolrp;
    playermodeloutfitscript spawnedRagdolro;
    Rigidbody[] ragdolRBs;
    Renderer[] ragdolRenderers;
    Transform ragdolHeadPos;
    #endregion

    #region Bools
    public bool releasedJump;

    public bool loadedmove;
    #endregion

    Collider[] ragdolColliders;
    public bool died;
    public Rigidbody parentRigidbody;
    public makeinvisible wearedRenderer;

    #region Stuff to do when the scene has loaded

    #endregion

    #region Some stuff
    /// <summary>
    /// Reparents the camera pivot. Without XR it goes straight to _parent. With XR enabled, any
    /// non-null parent is replaced by THeadLean, so the pivot always follows the head lean
    /// transform. A null parent detaches it in both cases.
    /// </summary>
    private void SetCamParent(Transform _parent)
    {
        if (XRSettings.enabled)
        {
            if (_parent != null)
            {
                CamParent.parent = THeadLean;
            }
            else
            {
                CamParent.parent = _parent;
            }
        }
        else
        {
            CamParent.parent = _parent;
        }
    }

    /// <summary>
    /// World-space setters for the camera pivot. The Vector3 overload builds its rotation with
    /// Quaternion.LookRotation, which uses world up as the up hint.
    /// </summary>
    public void MoveCamParent(Vector3 _pos)
    {
        CamParent.position = _pos;
    }
    public void RotateCamParent(Vector3 _forward)
    {
        RotateCamParent(Quaternion.LookRotation(_forward));
    }
    public void RotateCamParent(Quaternion _rot)
    {
        CamParent.rotation = _rot;
    }
    #endregion
    #region Audio Stuff

    /// <summary>
    /// Computes the target outside volume and blends toward it. Outdoors the target is 1. Indoors
    /// it is defInteriorM plus the leftover openness times the least-open door. For example,
    /// defInteriorM 0.3, no useValue and a least-open door of 0.5 give 0.3 + 0.7 * 0.5 = 0.65. All
    /// doors shut give 0.3.
    /// </summary>
    public void SetOutSideAudio()
    {
        float tempOutSideVolume = 1;
        currentInterior = null;

        if (interiorsens.sensed)
        {
            // When the sensor fires, a pending carInterior takes priority over the interior found
            // on the sensed object, and it is used up at once.
            tempinteriorscript = interiorsens.T.GetComponent<interiorscript>();
            if (tempinteriorscript != null)
            {
                currentInterior = tempinteriorscript;
            }
            if (carInterior != null)
            {
                currentInterior = carInterior;
                carInterior = null;
            }
        }
        else
        {
            interiorRB = null;
        }
        if (currentInterior != null)
        {
            // One entry per door sensor. An entry whose object has no interiorscript stays 0, and
            // because the minimum is taken, a single such entry counts as fully closed.
            float[] temps = new float[interiorsens.T2.Length];
            interiorRB = currentInterior.transform.root.GetComponent<Rigidbody>();
            tempOutSideVolume *= defInteriorM;
            for (int i = 0; i < interiorsens.T2.Length; i++)
            {
                tempinteriorscript = interiorsens.T2[i].GetComponent<interiorscript>();

                if (tempinteriorscript)
                {
                    // Inverted sensors report closedness, so they are flipped to openness before
                    // the minimum is taken.
                    if (tempinteriorscript.invert)
                    {
                        temps[i] = 1 - tempinteriorscript.GetValue();
                    }
                    else
                    {
                        temps[i] = tempinteriorscript.GetValue();
                    }
                }
            }
            // Mathf.Min over the door entries gives the least-open one. With no sensors the array
            // is empty and Mathf.Min returns 0, which leaves only the muffled base.
            interiorDoorsValue = Mathf.Min(temps);
            // With useValue set, the interior's own value replaces defInteriorM in the openness
            // term only; the base multiplication above still uses defInteriorM.
            tempOutSideVolume += (1 - (currentInterior.useValue ? currentInterior.value : defInteriorM)) * interiorDoorsValue;

        }
        else
        {
            interiorRB = null;
            currentInterior = null;
            interiorDoorsValue = 1;
        }
        // Frame-rate independent easing: a larger interiorLerpM * dt moves outsideVolume closer to
        // the target per call. The value is not clamped, so a step above 1 overshoots.
        outsideVolume = Mathf.Lerp(outsideVolume, tempOutSideVolume, interiorLerpM * dt);
        mixer.SetFloat("Outside", mainscript.SetVolume(outsideVolume));
        mixer.SetFloat("CarSounds", mainscript.SetVolume(outsideVolume * FCarSoundM));

    }
    #endregion
    /// <summary>
    /// Handles control while dead. Look input is scaled by deathSens with vertical input inverted,
    /// and the usual held-item, reload and raycast steps still run so items can be used or dropped.
    /// The camera pivot is then turned in its local space, and the ragdoll head, when present,
    /// copies the final rotation.
    /// </summary>
    public void DeathLook()
    {

        float lookX = LOOKX * deathSens;
        float lookY = -LOOKY * deathSens;
        Boolsfalse();
        PickedUpForceAdd();
        // The right-hand item takes priority; the picked-up item is only used when the right hand
        // is empty.
        if (inHandP != null)
        {
            usePickedUpStuff(inHandP, true);
        }
        else
        {
            if (pickedUp != null)
            {
                usePickedUpStuff(pickedUp, false);
            }
        }

        ReloadStuff();
        RayStuff();

        if (BCanLook)
        {
            CamParent.Rotate(lookY, lookX, 0);
        }
        if(ragdolHeadPos != null)
        {
            ragdolHeadPos.rotation = CamParent.rotation;
        }
        
    }
    /// <summary>
    /// Kills the player when the speed changes too much between two calls. For example, 20 m/s
    /// followed by 2 m/s is a change of 18; with deathVelocityChange at 15, Death runs. Only the
    /// magnitude is compared, so a sharp turn at constant speed passes and a sudden burst of speed
    /// counts the same as a stop. The limit is per call, not per second.
    /// </summary>
    public void FallDamage()
    {
        if (RB != null)
        {
            currentVelocity = RB.velocity.magnitude;
            if (Mathf.Abs(currentVelocity - lastVelocity) > deathVelocityChange)
            {
                Death();
            }
            // Updated even after Death has run, so the next call measures from the current speed.
            lastVelocity = currentVelocity;

        }
    }
    #region Inventory Stuff
    /// <summary>
    /// Reads the four slot keys. Release events are checked before held states on purpose: on the
    /// frame a key is released no key is held, so swappedInventory is cleared only after the
    /// release check has already been skipped for a hold that swapped.
    /// </summary>
    public void InventoryStuff()
    {
        // Slot keys are ignored only while seated with the clutch held, and only if input bindings
        // 31 and 59 have the same name.
        if (!Bsitting || !input.bclutch || settingsscript.s.S.inputs[31].GetName() != settingsscript.s.S.inputs[59].GetName())
        {
            // A tap switches slots on release, but only when the hold did not already swap this
            // press.
            if (!swappedInventory)
            {
                if (input.i1Up)
                {
                    InvSwitchTo(0);
                }
                else
                {
                    if (input.i2Up)
                    {
                        InvSwitchTo(1);
                    }
                    else
                    {
                        if (input.i3Up)
                        {
                            InvSwitchTo(2);
                        }
                        else
                        {
                            if (input.i4Up)
                            {
                                InvSwitchTo(3);
                            }
                        }
                    }
                }
            }
            // Holding a key builds up swap progress. When no slot key is held the swap flag
            // resets, which allows the next tap or swap.
            if (input.i1)
            {
                InvSwapBegin(0);
            }
            else
            {
                if (input.i2)
                {
                    InvSwapBegin(1);
                }
                else
                {
                    if (input.i3)
                    {
                        InvSwapBegin(2);
                    }
                    else
                    {
                        if (input.i4)
                        {
                            InvSwapBegin(3);
                        }
                        else
                        {
                            swappedInventory = false;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Finds what is being loaded, then looks for matching ammo to load into it. A weapon in hand
    /// or held wins over loose ammo, and the weapon's own ammo becomes the type searched for. A
    /// second held ammo of the same type (for example, a weapon in the right hand and a box picked
    /// up) is preferred as the source over inventory slots.
    /// </summary>
    public void ReloadFromInventory()
    {
        ammoscript _ammoOnPlayer = null;
        ammoscript _ammoInUse = null;
        weaponscript _weaponInUse = null;

        //###MOSTLY MAIN HAND STUFF###

        if (inHandP != null)
        {
            if (inHandP.weapon != null)
            {
                _weaponInUse = inHandP.weapon;
            }

            if (inHandP.ammo != null)
            {
                _ammoInUse = inHandP.ammo;
            }
        }
        else
        {
            if (pickedUp != null)
            {
                if (pickedUp.weapon != null)
                {
                    _weaponInUse = pickedUp.weapon;
                }

                if (pickedUp.ammo != null)
                {
                    _ammoInUse = pickedUp.ammo;
                }
            }
        }

        if (_weaponInUse != null)
        {
            // The weapon's ammo replaces any loose ammo found earlier, so the inventory search
            // matches the weapon's ammo type.
            ammoInWeapon = Mathf.RoundToInt(_weaponInUse.ammo.GetAmmo());
            _ammoInUse = _weaponInUse.ammo;
        }
        else
        {
            if (_ammoInUse != null)
            {
                ammoInWeapon = Mathf.RoundToInt(_ammoInUse.GetAmmo());
            }
        }
        if (pickedUp != null && pickedUp.ammo != null && _ammoInUse != null)
        {
            // The picked-up source has to be of the same type, not empty, and not the object being
            // filled.
            if (pickedUp.ammo.tipus == _ammoInUse.tipus && pickedUp.ammo.GetAmmo() > 0 && _ammoInUse != pickedUp.ammo)
            {
                _ammoOnPlayer = pickedUp.ammo;
            }
        }
        if (_ammoInUse != null)
        {
            // With noPerShow set, nothing here runs: ammoSelected keeps its old value and no
            // reload happens.
            if (!_ammoInUse.noPerShow)
            {
                ammoSelected = 0;
                int _i = -1;
                for (int i = 0; i < inventory.Count; i++)
                {
                    if (inventory[i] != null)
                    {
                        if (inventory[i].ammo != null)
                        {
                            // Only loose, non-empty, visible ammo of the same type counts,
                            // excluding weapons and the target itself. For example, slots holding
                            // 30 and 12 give ammoSelected 42, and the 30 becomes the source with
                            // _i as its index, unless a held source was already found.
                            if (inventory[i].ammo.tipus == _ammoInUse.tipus && inventory[i].ammo.GetAmmo() > 0 && inventory[i].weapon == null && _ammoInUse != inventory[i].ammo && !inventory[i].ammo.hideLookAtCountInInventory)
                            {
                                if (_ammoOnPlayer == null)
                                {
                                    _ammoOnPlayer = inventory[i].ammo;
                                    _i = i;
                                }
                                ammoSelected += inventory[i].ammo.GetAmmo();
                            }
                        }
                    }
                }

                if (_weaponInUse != null)
                {
                    // Runs only while canReload is still false, so this method sets it at most
                    // once until other code clears it.
                    if (!canReload)
                    {
                        if (_ammoOnPlayer != null)
                        {
                            if (_weaponInUse.CanReload(_ammoOnPlayer))
                            {
                                canReload = true;
                                // The reload has to be a short tap: the release must come less
                                // than mainscript.holdButtonTime after pressedReload.
                                if (input.reloadUp && Time.time - pressedReload < mainscript.holdButtonTime)
                                {
                                    // A magazine taken from a slot is first removed from the
                                    // inventory. A held source leaves _i at -1, so nothing is
                                    // dropped from a slot.
                                    if (_ammoOnPlayer.isMag && _i != -1)
                                    {
                                        DropFromInv(_i);
                                    }

                                    Reload(_ammoOnPlayer, _weaponInUse);
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (_ammoOnPlayer != null)
                    {
                        if (_ammoInUse.CanReload(_ammoOnPlayer))
                        {
                            canReload = true;

                            // Pourable containers move one unit per pourTime while the key is
                            // held. For example, a pourTime of 0.1 allows at most 10 units per
                            // second, fewer at low frame rates. Other containers move one unit per
                            // release.
                            if (_ammoInUse.canPour)
                            {
                                if (input.reload && Time.time - lastReloadTime >= _ammoInUse.pourTime)
                                {
                                    lastReloadTime = Time.time;
                                    _ammoInUse.Reload(_ammoOnPlayer, 1);
                                }
                            }
                            else
                            {
                                if (input.reloadUp)
                                {
                                    _ammoInUse.Reload(_ammoOnPlayer, 1);
                                }
                            }
                        }
                    }
                }
            }


        }
    }
    public void InvSwitchTo(int i)
    {
        InvSwitchTo(i, false);

    }
    /// <summary>
    /// Moves the selection to slot i. Out-of-range i is not checked here, so callers must pass an
    /// index into inventory. With _loading true, a held item that cannot be stored is always
    /// dropped first.
    /// </summary>
    public void InvSwitchTo(int i, bool _loading)
    {
        M.RefreshInventory();

        // Because | binds tighter than &&, this reads as: something is held, it cannot be stored,
        // and either the target slot is occupied or loading is in progress.
        if (pickedUp != null && !pickedUp.canInventory && inventory[i] != null | _loading)
        {
            Debug.Log("DROP");
            Drop();
        }
        // Nothing happens when both hands are full and the target slot is occupied, or when the
        // held object is this controller itself or one of its parents.
        if (inHandP != null && pickedUp != null && inventory[i] != null)
        {
            return;
        }
        if (pickedUp != null && transform.GetComponentInParent<pickupable>() == pickedUp)
        {
            return;
        }

        // Resets hold progress so a tap never adds to a later swap.
        inventorySwapValue = 0;

        InvStore(selectedInv);
        InvUnStore(i);




        selectedInv = i;

        // Whatever is still held after the switch claims the new slot if that slot is empty and
        // the item can go in the inventory.
        if (pickedUp != null && inventory[selectedInv] == null && pickedUp.canInventory)
        {
            inventory[selectedInv] = pickedUp;
        }
    }
    /// <summary>
    /// Called every frame while a slot key is held. It adds progress until inventorySwapValue
    /// reaches 1, and the next call performs the swap. For example, a gain of 2 with dt 0.02 adds
    /// 0.04 per call, about 25 calls. The same blocking conditions as InvSwitchTo apply, plus the
    /// one-swap-per-hold flag.
    /// </summary>
    public void InvSwapBegin(int i)
    {
        M.RefreshInventory();
        if (inHandP != null && pickedUp != null && inventory[i] != null)
        {
            return;
        }
        if (pickedUp != null && transform.GetComponentInParent<pickupable>() == pickedUp)
        {
            return;
        }
        if (swappedInventory)
        {
            return;
        }
        if (inventorySwapValue < 1)
        {
            inventorySwapValue += inventorySwapGain * dt;
        }
        else
        {
            InvSwapTo(i);
        }
    }

    /// <summary>
    /// Exchanges the selected slot's contents with slot i while the selection stays put. The
    /// current item is stored first, the entries are traded, the item that moved to i gets its
    /// 1-based slot number, and the item now in the selected slot is passed to InvUnStore.
    /// </summary>
    public void InvSwapTo(int i)
    {
        M.RefreshInventory();
        swappedInventory = true;
        inventorySwapValue = 0;
        InvStore(selectedInv);
        Sinv = (inventory[selectedInv]);
        inventory[selectedInv] = (inventory[i]);
        inventory[i] = (Sinv);



        if (inventory[i] != null)
        {
            inventory[i].inIninventory = (i + 1);
        }
        InvUnStore(selectedInv);
    }


    /// <summary>
    /// Puts the item in slot i away. If it is the right-hand item, the hand is released and its
    /// physics and layer are restored. Otherwise all picked-up state is cleared, whichever object
    /// that was. The item is then parented under TInv, its disableThisWhenStored object is
    /// deactivated, and it receives the 1-based slot number.
    /// </summary>
    public void InvStore(int i)
    {
        M.RefreshInventory();

        if (inventory[i] == null)
        {
            return;
        }

        if (inventory[i] == inHandP)
        {
            inHandP.inRightHand = false;
            inHandP.RB.isKinematic = false;
            inHandP.resetLayer();
            inHandP = null;
        }
        else
        {
            pickedUp = null;
            Bpickedup = false;
            TpickedUp = null;
        }
        inventory[i].transform.parent = (TInv);
        inventory[i].disableThisWhenStored.gameObject.SetActive(false);
        inventory[i].Stored(i + 1);
    }
    #endregion

    #region Dropping Stuff
    /// <summary>
    /// Throws the item in slot i out of the inventory. Invalid indices and empty slots are ignored.
    /// The item is detached, its hidden part is reactivated, Drop(false) is called on it, and the
    /// slot is cleared. selectedInv is not changed.
    /// </summary>
    private void DropFromInv(int i)
    {
        if (i < 0 || i >= inventory.Count)
        {
            return;
        }

        if (inventory[i] == null)
        {
            return;
        }
        inventory[i].transform.parent = (null);
        inventory[i].disableThisWhenStored.gameObject.SetActive(true);
        inventory[i].UnStored();
        inventory[i].Drop(false);
        inventory[i] = null;
    }
    #endregion
}
