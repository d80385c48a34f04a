/*
 * Drives a physics-based enemy. Each frame, Update reads its sensors and a line-of-sight raycast
 * to place a detached target transform. It then derives speed, jumping, ducking and facing from
 * the vector between head and target, and writes the result straight into the Rigidbody velocity.
 * Voice lines come from pools that lose each played clip and refill when empty, and LateUpdate
 * animates the voice transform and copies bone poses. When progress stalls, AvoidWalls fans rays
 * to push sideways, find usables or start Attack, which deals damage per second of contact. An
 * agent that stays near one spot gets a new target from the point cloud built by GetNewPatrolPos,
 * and after Die the Update pass only animates the voice.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Unity.Mathematics;
using System;

public class newAiScript : MonoBehaviour
{
    public Transform head; // head for look dir

    public breakablescript breakable;

    public AudioClip[] Sound_Idle; // voice line lists, these are converted to mutable lists and removed from there as they're played
    public AudioClip[] Sound_Chase;
    public AudioClip[] Sound_Notice;
    public AudioClip[] Sound_Death;
    public AudioClip[] Sound_Attack;

    /// <summary>
    /// Working pools consumed by the Sound methods; each pick removes its clip, so a clip does not
    /// repeat until its pool empties and the matching Reset method refills it from the array.
    /// </summary>
    public List<AudioClip> SIdleList = new List<AudioClip>();
    public List<AudioClip> SChaseList = new List<AudioClip>();
    public List<AudioClip> SNoticeList = new List<AudioClip>();
    public List<AudioClip> SAttackList = new List<AudioClip>();

    /// <summary>
    /// Refills the idle pool from the array; the other Reset methods do the same for their pools.
    /// The Sound methods call them when a pool is empty, so the pools can start empty.
    /// </summary>
    public void ResetIdleSounds()
    {
        SIdleList.Clear();
        SIdleList.AddRange(Sound_Idle);
    }

    public void ResetChaseSounds()
    {
        SChaseList.Clear();
        SChaseList.AddRange(Sound_Chase);
    }

    public void ResetNoticeSounds()
    {
        SNoticeList.Clear();
        SNoticeList.AddRange(Sound_Notice);
    }

    public void ResetAttackSounds()
    {
        SAttackList.Clear();
        SAttackList.AddRange(Sound_Attack);
    }

    /// <summary>
    /// Unlike the other voices, death draws straight from the array, so repeats are possible;
    /// Sound_Death needs at least one clip for the index to be valid.
    /// </summary>
    public void SoundDeath()
    {
        SourceVoice.Stop();
        SourceVoice.clip = Sound_Death[UnityEngine.Random.Range(0, Sound_Death.Length)];
        SourceVoice.pitch = voicePitch * UnityEngine.Random.Range(0.9f, 1.1f);
        SourceVoice.Play();
    }

    /// <summary>
    /// Leaves nextVoice untouched, so if nextVoice has already passed, a chase line can start as
    /// soon as this notice clip finishes.
    /// </summary>
    public void SoundNotice()
    {
        SourceVoice.Stop();
        if (SNoticeList.Count < 1)
        {
            ResetNoticeSounds();
        }
        // rs is shared by all Sound methods as the chosen index; the clip is removed after
        // assignment so it is skipped until the pool refills.
        rs = UnityEngine.Random.Range(0, SNoticeList.Count);
        SourceVoice.clip = SNoticeList[rs];
        SNoticeList.RemoveAt(rs);
        SourceVoice.pitch = voicePitch * UnityEngine.Random.Range(1f, 1.1f);
        SourceVoice.Play();
    }

    /// <summary>
    /// _seeing picks the delay before the next chase line: the chaseChase range while the player is
    /// in view, the chase range otherwise. Pitch skews low, 0.9 to 1.0 times voicePitch.
    /// </summary>
    public void SoundChase(bool _seeing)
    {
        SourceVoice.Stop();
        if (SChaseList.Count < 1)
        {
            ResetChaseSounds();
        }
        if(_seeing)
        {
            nextVoice = Time.time + UnityEngine.Random.Range(chaseChaseVoiceMinTime, chaseChaseVoiceMaxTime);
        }
        else
        {
            nextVoice = Time.time + UnityEngine.Random.Range(chaseVoiceMinTime, chaseVoiceMaxTime);
        }
        rs = UnityEngine.Random.Range(0, SChaseList.Count);
        SourceVoice.clip = SChaseList[rs];
        SChaseList.RemoveAt(rs);
        SourceVoice.pitch = voicePitch * UnityEngine.Random.Range(0.9f, 1f);
        SourceVoice.Play();
    }

    /// <summary>
    /// The next idle line is due idleVoiceMinTime to idleVoiceMaxTime seconds after this call, and
    /// Update also waits for the current clip to end.
    /// </summary>
    public void SoundIdle()
    {
        SourceVoice.Stop();
        if (SIdleList.Count < 1)
        {
            ResetIdleSounds();
        }
        nextVoice = Time.time + UnityEngine.Random.Range(idleVoiceMinTime, idleVoiceMaxTime);
        rs = UnityEngine.Random.Range(0, SIdleList.Count);
        SourceVoice.clip = SIdleList[rs];
        SIdleList.RemoveAt(rs);
        SourceVoice.pitch = voicePitch * UnityEngine.Random.Range(0.95f, 1.05f);
        SourceVoice.Play();
    }

    /// <summary>
    /// Update calls this whenever the agent is attacking and the voice is silent, so attack lines
    /// chain back to back; nextVoice is pushed out with the chase range so a chase line does not
    /// follow at once.
    /// </summary>
    public void SoundAttack()
    {
        SourceVoice.Stop();
        if (SAttackList.Count < 1)
        {
            ResetAttackSounds();
        }
        nextVoice = Time.time + UnityEngine.Random.Range(chaseVoiceMinTime, chaseVoiceMaxTime);
        rs = UnityEngine.Random.Range(0, SAttackList.Count);
        SourceVoice.clip = SAttackList[rs];
        SAttackList.RemoveAt(rs);
        SourceVoice.pitch = voicePitch * UnityEngine.Random.Range(0.9f, 1.1f);
        SourceVoice.Play();
    }

    /// <summary>
    /// TVoice is placed between the TVoiceClose and TVoiceOpen poses in LateUpdate according to
    /// currentVoiceMove.
    /// </summary>
    public Transform TVoice;
    public Transform TVoiceClose;
    public Transform TVoiceOpen;
    public AudioSource SourceVoice;



    public float startSleepChange; // chance to be sleeping at the start

    /// <summary>
    /// Cleared by Update once first becomes true.
    /// </summary>
    public bool sleeping = false; // if sleeping dont make voice sounds or react etc

    public float idleVoiceMinTime; // voice times
    public float idleVoiceMaxTime;

    public float chaseVoiceMinTime; // voice times
    public float chaseVoiceMaxTime;

    public float chaseChaseVoiceMinTime; // voice times
    public float chaseChaseVoiceMaxTime;

    /// <summary>
    /// Time.time after which the next idle or chase line may start.
    /// </summary>
    private float nextVoice;

    public float voiceMinPitch; // random voice pitch
    public float voiceMaxPitch;

    /// <summary>
    /// Rolled once in Start from voiceMinPitch to voiceMaxPitch; every Sound method scales it by a
    /// small random factor.
    /// </summary>
    private float voicePitch;

    public float chaseTimeMin; // chase time when see or hear player
    public float chaseTimeMax;
    /// <summary>
    /// Each frame the player is seen sets chaseStart, so a chase times out currentChaseTime seconds
    /// after the last sighting.
    /// </summary>
    private float chaseStart; // chase time start
    private float currentChaseTime; // current chase time
    public bool isChasing = false; // chasing player?
    public bool isSeeing = false; // seeing player?
    /// <summary>
    /// Unparented in Start and destroyed in OnDestroy; steering aims the head at this transform.
    /// </summary>
    public Transform target; // target position
    public Rigidbody rb;

    private float verticalVelocity; // velocity.y, this is used instead of rb since other forces add to it
    private Vector3 targetv; // difference between target and head
    private Vector3 targetDir; // head to target dir
    private Vector3 moveDir; // dir to move
    private Vector3 newVelocity; // so you can modify y after
    private Vector3 horizontalVelocity; // velocity ignoring y

    public float velocityChange; // change velocity speed
    public float maxVelocity; // max velocity
    public float rotSpeed; // rotation speed

    public float minSpeed;
    public float maxSpeed;

    /// <summary>
    /// Fraction multiplied with maxVelocity to get the desired horizontal speed.
    /// </summary>
    public float currentSpeed;

    public float walkDist; // walk if target over dist
    public float runDist;

    public float targetDist; // dont until target xz is closer than dist
    /// <summary>
    /// A target more than this above the head counts toward being stuck.
    /// </summary>
    public float targetDistV;

    public float jumpVelocity;
    public float jumpVelocityDuck;


    public sens sensU;
    public sens sensH;
    public sens sensD;
    public sens sensG;
    public sens sensCanGetUp;

    public List<sens> disableCollisionWithSens;
    public newAiAnim anim;

    /// <summary>
    /// stuck, jump and isAttacking are cleared early in each Update pass; duck is not, and stays
    /// set until the standing-room check clears it.
    /// </summary>
    public bool stuck;
    public bool jump;
    public bool duck;

    public bool ladder;

    public bool isAttacking;

    private float lastJumpedTime;

    public CapsuleCollider col;
    public CapsuleCollider colDuck;
    public CapsuleCollider colStand;

    /// <summary>
    /// 0 standing, 1 fully ducked; blends the collider between colStand and colDuck.
    /// </summary>
    float duckValue;
    /// <summary>
    /// Fills toward 1 while progress stalls; stuck is only set once it reaches 1.
    /// </summary>
    float duckDebounce;
    public float duckDebounceSpeedUp;
    public float duckDebounceSpeedDown;

    usablescript currentUsable;
    fpscontroller currentPlayer;
    public float doorSpeed;

    public float damage;

    public float range;
    public float fov;

    RaycastHit[] hit;
    public LayerMask lm;
    Vector3 pvector;
    /// <summary>
    /// Set once the player has been seen; after that sleeping is cleared every frame and the
    /// one-time ground reset of the target is skipped.
    /// </summary>
    public bool first;

    /// <summary>
    /// Frame counter: ladder is true while it is above zero, and Update decrements it once per
    /// frame.
    /// </summary>
    public int ladderV;
    int rs;

    fpscontroller hitController;


    public Transform[] bones;
    public Transform[] bonesTarget;

    public float headRotLimit;

    float nextVoiceMoveTime;
    float voiceMoveTarget;
    float currentVoiceMove;

    float hdist;

    bool resetedOnGround;

    /// <summary>
    /// Lower bound for vertical velocity while sensG senses ground.
    /// </summary>
    public float groundedVerticalVelocity;

    Vector3 avoidDir;

    /// <summary>
    /// Stays true for 0.5 s after sensH last sensed, so a brief loss of contact does not end the
    /// duck-jump.
    /// </summary>
    public bool headSensed;
    float headSensedTime;

    /// <summary>
    /// AvoidWalls ray grid: avoidRayY rows spread over avoidRayVertical units, avoidRayX columns
    /// fanned across avoidRayAngle degrees.
    /// </summary>
    public int avoidRayX;
    public int avoidRayY;
    public float avoidRayRange;
    public float avoidRayVertical;
    public float avoidRayAngle;
    public float avoidForce;
    public float avoidLerp;

    int avoidRayHit;
    Vector3 avoidRayPos;
    Vector3 avoidRayDir;
    RaycastHit[] avoidHit;

    usablescript rayUsable;
    fpscontroller rayPlayer;

    RaycastHit[] attackRay;
    bool canAttack;

    public float rayAttackDistRange;

    float rbspeed;

    public ragdollactivatescript ragdol;
    public bool died;

    public float startPatrolTimeMin;
    public float startPatrolTimeMax;
    public float startPatrolDist;

    /// <summary>
    /// Patrol anchor: the agent must stay within startPatrolDist of it for patrolCurrentTime
    /// seconds before a new patrol target is chosen.
    /// </summary>
    public Vector3 lastStartPatrolPos;
    public float patrolChargeUp;
    public float patrolCurrentTime;

    public float patrolRayStartDist;

    public int patrolIteration;
    public int patrolRayCount;
    public float patrolRayRangeMin;
    public float patrolRayRangeMax;

    /// <summary>
    /// Candidate patrol points, rebuilt on each GetNewPatrolPos call.
    /// </summary>
    public List<Vector3> ppoints = new List<Vector3>();
    RaycastHit phit;
    Vector3 ppos;
    Vector3 pdir;
    /// <summary>
    /// pstart and pgotill bound the index window of ppoints that the current pass expands.
    /// </summary>
    int pgotill;
    int pstart;
    float prange;

    /// <summary>
    /// Moved under newParent in Die.
    /// </summary>
    public Transform[] setParent;
    public Transform newParent;

    // Start is called before the first frame update
    void Start()
    {
        // A sleeping flag set in the inspector is kept; otherwise startSleepChange is the
        // probability of starting asleep.
        if (sleeping) // if random checks or just always starts to sleep
        {
            sleeping = true;
        }
        else if (UnityEngine.Random.Range(0f, 1f) < startSleepChange)
        {
            sleeping = true;
        }

        // Unparenting keeps the target still in the world while the agent moves, which is why
        // OnDestroy has to destroy it separately.
        target.parent = null; // detach target
        TargetReset();
        voicePitch = UnityEngine.Random.Range(voiceMinPitch, voiceMaxPitch); // set voice pitch

        // Pairs each listed sensor's selfCol with every ragdoll and animation collider of this
        // agent so the physics engine ignores contacts between them.
        if (disableCollisionWithSens != null && disableCollisionWithSens.Count > 0) // stay invis with other enemies
        {
            for (int i = 0; i < disableCollisionWithSens.Count; i++)
            {
                for (int j = 0; j < ragdol.ragdollColliders.Length; j++)
                {
                    Physics.IgnoreCollision(ragdol.ragdollColliders[j], disableCollisionWithSens[i].selfCol);
                }
                for (int j = 0; j < ragdol.animColliders.Length; j++)
                {
                    Physics.IgnoreCollision(ragdol.animColliders[j], disableCollisionWithSens[i].selfCol);
                }
            }
        }

        NewPatrolTime();
    }

    public void TargetReset()
    {
        // Puts the target just in front of the body, so until something moves it the agent has
        // little or no distance to cover.
        target.position = transform.position + transform.up * 0.75f + transform.forward * 0.05f;
    }

    private void OnDestroy()
    {
        if(target != null)
        {
            Destroy(target.gameObject);
        }
    }

    private void LateUpdate()
    {
        // currentVoiceMove 0 gives the closed pose and 1 the open one, blending position, rotation
        // and scale.
        TVoice.position = Vector3.Lerp(TVoiceClose.position, TVoiceOpen.position, currentVoiceMove);
        TVoice.rotation = Quaternion.Lerp(TVoiceClose.rotation, TVoiceOpen.rotation, currentVoiceMove);
        TVoice.localScale = Vector3.Lerp(TVoiceClose.localScale, TVoiceOpen.localScale, currentVoiceMove);
        // Copies each bonesTarget pose onto the matching bones entry after animation; bonesTarget
        // must be at least as long as bones.
        for (int i = 0; i < bones.Length; i++)
        {
            bones[i].position = bonesTarget[i].position;
            bones[i].rotation = bonesTarget[i].rotation;
            bones[i].localScale = bonesTarget[i].localScale;
        }
        // RotateTowards from the body toward the animated head stops at headRotLimit degrees: a
        // limit of 60 with the head turned 90 leaves it at 60.
        head.rotation = Quaternion.RotateTowards(transform.rotation, head.rotation, headRotLimit);
    }

    // Update is called once per frame
    void Update()
    {
        if(sleeping && first)
        {
            sleeping = false;
        }
        // While a clip plays, a new random mouth target is chosen every 0.1 to 0.6 s;
        // currentVoiceMove moves toward it at 1.5 per second, e.g. from 0 to 0.9 in 0.6 s.
        if (SourceVoice.isPlaying && Time.time > nextVoiceMoveTime)
        {
            nextVoiceMoveTime = Time.time + UnityEngine.Random.Range(0.1f, 0.6f);
            voiceMoveTarget = UnityEngine.Random.Range(0f, 1f);
        }
        currentVoiceMove = Mathf.MoveTowards(currentVoiceMove, voiceMoveTarget, Time.deltaTime * 1.5f);

        // Dead agents stop here, after the voice animation, so the death line still moves TVoice.
        if (died)
        {
            return;
        }

        // ladder is read before the decrement, so a ladderV of 1 gives one more ladder frame.
        ladder = ladderV > 0;


        avoidDir = Vector3.zero;

        if(ladder)
        {
            ladderV -= 1;
        }

        // With gravity off, vertical motion on ladders comes only from the clamp in the ladder
        // branch below.
        rb.useGravity = !ladder;

        // if voice not playing target voice 0
        if(!SourceVoice.isPlaying)
        {
            voiceMoveTarget = 0f;
        }

        // sound
        if (!sleeping)
        {
            // isAttacking still holds the previous frame's value here, since it is cleared further
            // down; attack lines take priority over chase lines.
            if (isChasing)
            {
                // if not playing 
                if(!SourceVoice.isPlaying)
                {
                    if (isAttacking)
                    {
                        SoundAttack();
                    }
                    else if(Time.time > nextVoice) // if voice queued
                    {
                        SoundChase(isSeeing); // berserk voice if seeing player, los voice if not
                    }
                }
                


                if (chaseStart + currentChaseTime < Time.time)
                {
                    isChasing = false;
                }
            }
            else if(!SourceVoice.isPlaying && Time.time > nextVoice) // if voice queued
            {
                SoundIdle();
            }
        }

        // Recomputed by the sight check below; SoundChase above used the previous frame's value.
        isSeeing = false;

        // Before the player is ever seen, the target is moved once to the landed position on the
        // first frame with ground contact.
        if (!first && !resetedOnGround && sensG.sensed)
        {
            resetedOnGround = true;
            TargetReset();
        }

        // With mainscript.M.rizseshusi set and a currentTarget present, that object's position
        // becomes the target and sight is skipped; a peacefulEnemies value of 2 also skips sight.
        if (mainscript.M.rizseshusi && mainscript.M.player.currentTarget != null)
        {
            target.position = mainscript.M.player.currentTarget.transform.position;
        }
        else if(mainscript.M.GSettings.peacefulEnemies != 2)
        {
            //sight
            pvector = mainscript.M.player.transform.position - transform.position;
            // The full angle between head forward and the player is compared with fov, so fov acts
            // as a half-angle: 60 gives a 120 degree cone.
            if (Vector3.Angle(head.forward, pvector) < fov)
            {
                // Hits are sorted nearest first because RaycastAll returns them in no set order;
                // layer 23 hits are passed through, and the first hit on any other layer ends the
                // check.
                hit = Physics.RaycastAll(head.position, pvector, range, lm);
                hit = hit.OrderBy(asd => asd.distance).ToArray();
                foreach (RaycastHit lol in hit)
                {
                    hitController = lol.collider.GetComponentInParent<fpscontroller>();
                    if (hitController != null)
                    {
                        target.position = hitController.Th.position;
                        first = true;
                        // Only the first sighting of a chase rolls its length and plays a notice
                        // line; later sightings just refresh chaseStart.
                        if (!isChasing)
                        {
                            currentChaseTime = UnityEngine.Random.Range(chaseTimeMin, chaseTimeMax);
                            SoundNotice();
                        }
                        isSeeing = true;
                        chaseStart = Time.time;
                        isChasing = true;
                    }
                    if (lol.collider.gameObject.layer != 23) // 23 = characters layer
                    {
                        break;
                    }
                }
            }
        }


        currentUsable = null;
        currentPlayer = null;

        // Full speed, vertical included.
        rbspeed = rb.velocity.magnitude;

        stuck = false;
        jump = false;
        isAttacking = false;

        // Starts from the live Rigidbody value, then jumps and the grounded floor adjust it before
        // it is written back.
        verticalVelocity = rb.velocity.y; // live velocity.y

        targetv = target.position - head.position;
        targetDir = targetv.normalized;

        // On ladders the full direction is kept so its y can drive climbing; otherwise only the
        // horizontal heading is used.
        if(ladder)
        {
            moveDir = Vector3.ClampMagnitude(targetDir, 1f);
        }
        else
        {
            moveDir = Vector3.ProjectOnPlane(targetDir, Vector3.up).normalized; // head look projected down
        }

        horizontalVelocity = Vector3.ProjectOnPlane(rb.velocity, Vector3.up); // live horizontal velocity

        // set speed
        currentSpeed = Mathf.Lerp(minSpeed, maxSpeed, Mathf.InverseLerp(walkDist, runDist, targetv.magnitude));
        // Speed above scales from minSpeed at walkDist or closer to maxSpeed at runDist or
        // farther: walkDist 2, runDist 10 and distance 6 give t 0.5, so minSpeed 0.2 and maxSpeed
        // 1 give 0.6. It drops to 0 inside half of targetDist or while sleeping.
        if (targetv.magnitude < targetDist * 0.5f || sleeping)
        {
            currentSpeed = 0f;
        }

        if(!isChasing) // idle
        {
            // Without a chase the agent creeps at no more than 70% of minSpeed, e.g. 0.14 for a
            // minSpeed of 0.2.
            currentSpeed = Mathf.Clamp(currentSpeed, 0f, minSpeed * 0.7f);
        }

        // The animation targets only update while moving, so they hold their last values when
        // speed is 0.
        if (currentSpeed > 0f)
        {
            // targetForward is speed as a fraction of maxVelocity, negative when moving backward;
            // targetTurn maps the signed angle to moveDir from -45..45 degrees onto -1..1,
            // clamped.
            anim.targetForward = Mathf.InverseLerp(0f, maxVelocity, rbspeed) * Vector3.Dot(transform.forward, rb.velocity.normalized);
            anim.targetTurn = Mathf.Lerp(-1f, 1f, Mathf.InverseLerp(-45f, 45f, Vector3.SignedAngle(transform.forward, moveDir.normalized, transform.up)));
        }

        anim.onGround = sensG.sensed;

        hdist = Vector3.ProjectOnPlane(targetv, Vector3.up).magnitude;

        // jump/duck stuff
        if ((hdist > targetDist || targetv.y > targetDistV) && rbspeed < currentSpeed)
        {
            // Progress counts as stalled when the target is still far or high and the body is
            // slower than currentSpeed; duckDebounce must fill to 1 first (a speed-up of 2 takes
            // 0.5 s) and drains at duckDebounceSpeedDown once progress resumes.
            if (duckDebounce >= 1f)
            {
                duckDebounce = 1;
                stuck = true;
            }
            else
            {
                duckDebounce += Time.deltaTime * duckDebounceSpeedUp;
            }
        }
        else
        {
            if (duckDebounce > 0f)
            {
                duckDebounce -= Time.deltaTime * duckDebounceSpeedDown;
            }
            else
            {
                duckDebounce = 0f;
            }
        }
         

        // A player found at the upper sensor, or else the lower one, triggers Attack unless
        // peacefulEnemies is 2.
        if (sensU.sensed && sensU.T != null)
        {
            currentPlayer = sensU.T.GetComponentInParent<fpscontroller>();
        }
        if(currentPlayer == null && sensD.sensed && sensD.T != null)
        {
            currentPlayer = sensD.T.GetComponentInParent<fpscontroller>();
        }
        if(mainscript.M.GSettings.peacefulEnemies != 2 && currentPlayer != null)
        {
            Attack();
        }

        if (stuck)
        {
            AvoidWalls();

            // doors and stuff
            if (sensU.sensed && sensU.T != null)
            {
                // An upper-sensor usable only counts if it rotates or slides; a lower-sensor
                // usable is taken as found.
                currentUsable = sensU.T.GetComponentInParent<usablescript>();
                if (currentUsable != null && !currentUsable.rotateAble && !currentUsable.slideAble)
                {
                    currentUsable = null;
                }
            }
            if (currentUsable == null && sensD.sensed && sensD.T != null)
            {
                currentUsable = sensD.T.GetComponentInParent<usablescript>();
            }
            // A sensed usable wins over one found this frame by the AvoidWalls rays.
            if(currentUsable != null)
            {
                Use(currentUsable);
            }
            else if(rayUsable != null)
            {
                Use(rayUsable);
            }

            // Something only at the lower sensor means a step to jump; something only at the upper
            // one means a gap to duck under, and ducking also jumps.
            if(currentUsable == null && currentPlayer == null)
            {
                if (sensD.sensed && !sensU.sensed)
                {
                    jump = true;
                }
                if (!sensD.sensed && sensU.sensed)
                {
                    duck = true;
                }
                if(duck)
                {
                    jump = true;
                }
            }
        }
        // Ducking ends only when sensCanGetUp is clear and either the lower sensor is blocked or
        // the upper one is clear.
        if(duck && !sensCanGetUp.sensed)
        {
            if(sensD.sensed || !sensU.sensed)
            {
                duck = false;
            }
        }



        if(sensH.sensed)
        {
            headSensedTime = Time.time;
        }
        headSensed = Time.time - headSensedTime < 0.5f;
        // When stuck or airborne with something recently at head height, the agent ducks and jumps
        // together, unless it is attacking.
        if(stuck || !sensG.sensed)
        {
            if(!isAttacking && headSensed)
            {
                duck = true;
                jump = true;
            }
        }

        // Jumps need ground contact and at least 0.5 s since the last one; a ducked jump adds
        // jumpVelocityDuck instead.
        if (sensG.sensed && jump && Time.time - lastJumpedTime > 0.5f) // jump
        {
            if(duck)
            {
                verticalVelocity += jumpVelocityDuck;
            }
            else
            {
                verticalVelocity += jumpVelocity;
            }
            lastJumpedTime = Time.time;
        }

        if(duck)
        {
            // At 5 per second, a full duck or stand transition takes 0.2 s.
            duckValue = Mathf.MoveTowards(duckValue, 1f, Time.deltaTime * 5f);
        }
        else
        {
            duckValue = Mathf.MoveTowards(duckValue, 0f, Time.deltaTime * 5f);
        }

        col.height = Mathf.Lerp(colStand.height, colDuck.height, duckValue);
        col.center = Vector3.Lerp(colStand.center, colDuck.center, duckValue);

        anim.duck = duck;

        if(!ladder)
        {
            // Avoidance is added horizontally, so moveDir may grow longer than 1 and push speed
            // past maxVelocity times currentSpeed.
            if(avoidDir != Vector3.zero)
            {
                moveDir += Vector3.ProjectOnPlane(avoidDir, Vector3.up);
            }

            // Horizontal velocity eases toward the desired one at rate velocityChange per second
            // instead of snapping.
            newVelocity = Vector3.Lerp(horizontalVelocity, moveDir * maxVelocity * currentSpeed, Time.deltaTime * velocityChange); // add velocity to rb
            if (sensG.sensed && verticalVelocity < groundedVerticalVelocity)
            {
                // do this stop airborne jiggling
                verticalVelocity = groundedVerticalVelocity;
            }
        }
        if(ladder)
        {
            newVelocity = Vector3.Lerp(horizontalVelocity, Vector3.ProjectOnPlane(moveDir, Vector3.up) * maxVelocity * currentSpeed, Time.deltaTime * velocityChange);
            // On ladders vertical velocity gains moveDir.y times the speed each frame, clamped to
            // plus or minus the length of moveDir times that speed; speed 4 with moveDir (0, 0.8,
            // 0.6) adds 3.2 per frame and caps at 4.
            verticalVelocity = Mathf.Clamp(verticalVelocity + moveDir.y * maxVelocity * currentSpeed, -moveDir.magnitude * maxVelocity * currentSpeed, moveDir.magnitude * maxVelocity * currentSpeed);
        }

        // rotate to face headdir
        if (moveDir != Vector3.zero && currentSpeed > 0f)
        {
            // Turning is 40% as fast when not chasing.
            transform.rotation = Quaternion.Lerp(transform.rotation,
                Quaternion.LookRotation(Vector3.ProjectOnPlane(moveDir, Vector3.up).normalized, Vector3.up),
                rotSpeed * Time.deltaTime * (isChasing ? 1f : 0.4f));
        }

        // Velocity is assigned outright every frame; outside forces carry over only through
        // verticalVelocity, which started from the live value.
        newVelocity.y = verticalVelocity; // add y vel back
        rb.velocity = newVelocity;

        if (!isAttacking && !sleeping)
        {
            // Staying within startPatrolDist of the anchor builds patrolChargeUp; moving farther
            // away resets the timer and moves the anchor to the current spot.
            if ((lastStartPatrolPos - transform.position).magnitude < startPatrolDist)
            {
                patrolChargeUp += Time.deltaTime;
                if (patrolChargeUp > patrolCurrentTime)
                {
                    NewPatrolTime();
                    // The patrol point replaces the target even during a chase.
                    target.position = GetNewPatrolPos();
                }
            }
            else
            {
                patrolChargeUp = 0f;
                lastStartPatrolPos = transform.position;
            }
        }
    }

    /// <summary>
    /// Moves a usable by doorSpeed per second along whichever of rotating and sliding it supports.
    /// anim.Hold is pointed at the midpoint between the usable and a spot one unit in front of the
    /// agent.
    /// </summary>
    void Use(usablescript _use)
    {
        if (_use.rotateAble)
        {
            _use.Rot(doorSpeed * Time.deltaTime, doorSpeed * Time.deltaTime);
        }
        if (_use.slideAble)
        {
            _use.Slide(doorSpeed * Time.deltaTime, doorSpeed * Time.deltaTime, 0f, true);
        }
        anim.Hold((_use.transform.position + (transform.position + transform.forward)) * 0.5f, true);
    }

    /// <summary>
    /// Rows run from half of avoidRayVertical above the pivot to half below. Columns fan evenly
    /// across avoidRayAngle around forward: 5 columns at 60 degrees give -30, -15, 0, 15 and 30.
    /// Results come back through avoidDir, rayUsable and possibly Attack.
    /// </summary>
    public void AvoidWalls()
    {
        rayUsable = null;

        avoidRayHit = 0;
        for (int i = 0; i < avoidRayY; i++)
        {
            for (int j = 0; j < avoidRayX; j++)
            {
                avoidRayPos = Vector3.Lerp(transform.position + Vector3.up * avoidRayVertical * 0.5f, transform.position - Vector3.up * avoidRayVertical * 0.5f, Mathf.InverseLerp(0, avoidRayY - 1, i));
                avoidRayDir = Quaternion.Euler(0f, Mathf.Lerp(-avoidRayAngle * 0.5f,  avoidRayAngle * 0.5f, Mathf.InverseLerp(0, avoidRayX - 1, j)), 0f) * transform.forward;
                avoidHit = Physics.RaycastAll(avoidRayPos, avoidRayDir, avoidRayRange, lm);
                avoidHit = avoidHit.OrderBy(asd => asd.distance).ToArray();
                foreach (RaycastHit lol in avoidHit)
                {
                    rayPlayer = lol.collider.GetComponentInParent<fpscontroller>();
                    // Hits on a player or on this agent's own colliders are passed over so the ray
                    // can reach what lies behind them; a player within rayAttackDistRange starts
                    // an attack if none is set yet.
                    if(rayPlayer != null || ragdol.ragdollColliders.Contains(lol.collider) || ragdol.animColliders.Contains(lol.collider))
                    {
                        if(mainscript.M.GSettings.peacefulEnemies != 2 && rayPlayer != null && currentPlayer == null && lol.distance < rayAttackDistRange)
                        {
                            currentPlayer = rayPlayer;
                            Attack();
                        }
                    }
                    else
                    {
                        // Keeps the first usable found unless it neither rotates nor slides, in
                        // which case this hit's usable is tried.
                        if (rayUsable == null || (rayUsable != null && !rayUsable.rotateAble && !rayUsable.slideAble))
                        {
                            rayUsable = lol.collider.GetComponentInParent<usablescript>();
                        }
                        avoidRayHit += 1;
                        // Only the nearest other hit per ray counts, adding its reversed direction
                        // scaled from 1 at contact to 0 at avoidRayRange; a hit at half range adds
                        // half the reversed ray.
                        avoidDir += -avoidRayDir * Mathf.InverseLerp(avoidRayRange, 0f, lol.distance);
                        break;
                    }
                }
            }
        }

        if (avoidRayHit > 0)
        {
            // Averaged over the blocked rays, then blended by avoidLerp toward the part
            // perpendicular to forward: 1 keeps only the sideways and vertical push, 0 keeps the
            // raw average.
            avoidDir /= avoidRayHit;
            avoidDir = Vector3.Lerp(avoidDir, Vector3.ProjectOnPlane(avoidDir, transform.forward), avoidLerp);
        }
        avoidDir *= avoidForce;
    }

    /// <summary>
    /// currentPlayer must be set before calling. A ray from the body covers twice
    /// rayAttackDistRange, and the first hit outside this agent's hierarchy decides; only a hit on
    /// that same player allows damage.
    /// </summary>
    public void Attack()
    {
        canAttack = false;
        attackRay = Physics.RaycastAll(transform.position, currentPlayer.transform.position - transform.position, rayAttackDistRange * 2f, lm);
        attackRay = attackRay.OrderBy(asd => asd.distance).ToArray();
        foreach (RaycastHit lol in attackRay)
        {
            if (!lol.collider.transform.IsChildOf(transform))
            {
                if (lol.collider.GetComponentInParent<fpscontroller>() == currentPlayer)
                {
                    canAttack = true;
                }
                break;
            }
        }
        // The target follows the player's Th even when the ray is blocked, so the agent keeps
        // pushing toward it.
        target.position = currentPlayer.Th.position;
        if(canAttack)
        {
            // isAttacking suppresses patrol and duck-jumps and switches the voice to attack lines.
            isAttacking = true;
            // Scaling by deltaTime makes damage a per-second rate: 20 at 50 fps deals 0.4 per
            // frame.
            currentPlayer.survival.DamageInstant(damage * Time.deltaTime, true);
            anim.Hold((currentPlayer.Th.position + (transform.position + transform.forward))*0.5f, true);
            anim.Hold((currentPlayer.Th.position + (transform.position + transform.forward))*0.5f, false);
        }
    }

    /// <summary>
    /// Runs once, since later calls stop at the died guard. The Rigidbody is destroyed here, and
    /// Update returns before touching rb once died is set; _playSound false dies silently.
    /// </summary>
    public void Die(bool _playSound)
    {
        if (died)
        {
            return;
        }
        ragdol.SetRagdol(true);
        Destroy(rb);
        for (int i = 0; i < setParent.Length; i++)
        {
            setParent[i].parent = newParent;
        }
        if (_playSound)
        {
            SoundDeath();
        }
        died = true;
    }

    /// <summary>
    /// Grows a tree of points from the head. Each pass casts patrolRayCount rays, evenly spread
    /// around a full turn, from every point in the current index window. It adds the hit point
    /// nudged 0.05 off the surface, or the ray's far end when nothing is hit, then returns one
    /// point from the middle half after sorting.
    /// </summary>
    public Vector3 GetNewPatrolPos()
    {
        ppos = head.position;

        ppoints.Clear();

        ppoints.Add(ppos);

        pstart = 0;
        pgotill = 1;

        for (int i = 0; i < patrolIteration; i++)
        {
            for (int j = pstart; j < pgotill; j++)
            {
                for (int k = 0; k < patrolRayCount; k++)
                {
                    // Each ray turns k/patrolRayCount of a full circle from forward: 8 rays give
                    // 45 degree steps from 0 to 315.
                    pdir = Quaternion.Euler(0f, Mathf.InverseLerp(0f, patrolRayCount, k) * 360f, 0f) * transform.forward;
                    prange = UnityEngine.Random.Range(patrolRayRangeMin, patrolRayRangeMax);
                    // Only rays from the head start offset by patrolRayStartDist, but a miss adds
                    // that offset for every origin.
                    if(Physics.Raycast(ppoints[j] + (j == 0 ? pdir * patrolRayStartDist : Vector3.zero), pdir, out phit, prange, lm))
                    {
                        ppoints.Add(phit.point + phit.normal * 0.05f);
                    }
                    else
                    {
                        ppoints.Add(ppoints[j] + pdir * patrolRayStartDist + pdir * prange);
                    }
                }
            }
            // The window moves past the points just expanded and spans the next patrolRayCount
            // entries.
            pstart = pgotill;
            pgotill += patrolRayCount;
        }

        // Sorting uses each point's world position magnitude, its distance from the world origin.
        ppoints = ppoints.OrderBy(vv => vv.magnitude).ToList();

        // The count times a random 0.25 to 0.75 is truncated: 17 points give an index from 4 to
        // 12.
        ppos = ppoints[(int)(ppoints.Count * UnityEngine.Random.Range(0.25f, 0.75f))];

        return ppos;
    }

    /// <summary>
    /// Clears the charge timer and rolls the wait before the next patrol move.
    /// </summary>
    public void NewPatrolTime()
    {
        patrolChargeUp = 0f;
        patrolCurrentTime = UnityEngine.Random.Range(startPatrolTimeMin, startPatrolTimeMax);
    }
}
