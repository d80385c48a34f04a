/*
 * Moves a Rigidbody on a wandering flight around its spawn point. Start creates two helper
 * objects, one fixed at the spawn position and one marking the current target. At random intervals
 * Next picks a new target and speed, and each frame Upd eases velocity and facing toward the
 * target. Random sounds run on their own timer and are parented to the flyer.
 */
using UnityEngine;

public class randomFlyer : MonoBehaviour
{
    Rigidbody rb;

    Transform start;

    Transform target;


    public float minTime;

    public float maxTime;

    public float maxRangeFromStart;

    public float minRange;

    public float maxRange;

    public float minSpeed;

    public float maxSpeed;

    public float velocityLerp;

    public float rotLerp;


    public float soundMinVolume;

    public float soundMaxVolume;

    public float soundMinTime;

    public float soundMaxTime;

    public float soundMinPitch;

    public float soundMaxPitch;

    public AudioClip[] soundClips;


    float nextTime;
    float currentSpeed;
    Vector3 dir;

    private void Start()
    {
        rb = GetComponent<Rigidbody>();
        start = new GameObject().transform;
        start.gameObject.name = "randomFlyerStartObj";
        start.position = transform.position;
        start.gameObject.AddComponent<visszarako>();
        target = new GameObject().transform;
        target.gameObject.name = "randomFlyerTargetObj";
        target.position = transform.position;
        target.gameObject.AddComponent<visszarako>();

        Next();
        NextSound();
    }

    private void Update()
    {
        if (Time.time > nextTime) Next();


        if (Time.time > nextSoundTime) Sound();

        Upd();
    }

    private void Next()
    {
        NewTime();
        NewTarget();
    }

    float nextSoundTime;


    private void NewTime()
    {
        nextTime = Time.time + Random.Range(minTime, maxTime);
    }

    private void NewTarget()
    {
        // The new target lies minRange..maxRange from the current position, then is pulled back to
        // at most maxRangeFromStart from start. For example, start at the origin, the flyer at
        // (8,0,0), an offset of (5,0,0) and a limit of 10 give (13,0,0), which clamps to (10,0,0).
        target.position = start.position + Vector3.ClampMagnitude((transform.position + (Random.onUnitSphere * Random.Range(minRange, maxRange))) - start.position, maxRangeFromStart);
        currentSpeed = Random.Range(minSpeed, maxSpeed);
    }

    private void Upd()
    {
        dir = target.position - transform.position;
        // Clamping to currentSpeed means the desired velocity only drops once the flyer is within
        // currentSpeed of the target.
        dir = Vector3.ClampMagnitude(dir, currentSpeed);
        rb.velocity = Vector3.Lerp(rb.velocity, dir, Time.deltaTime * velocityLerp);
        // Skips rotation when the flyer is exactly on the target, so LookRotation never receives a
        // zero vector.
        if (dir != Vector3.zero)
        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(dir), Time.deltaTime * rotLerp);
    }

       private void OnDestroy()
    {
        // The helper objects are destroyed together with the flyer.
        if (start != null)
            Destroy(start.gameObject);
        if (target != null)
            Destroy(target.gameObject);
    }

    private void NextSound()
    {
        nextSoundTime = Time.time + Random.Range(soundMinTime, soundMaxTime);
    }
    private void Sound()
    {
        // The timer is rescheduled before the empty-clip check, so it keeps running even with no
        // clips.
        NextSound();
        if (soundClips == null || soundClips.Length == 0) return;
        mainscript.PlayClipAtPoint(soundClips[Random.Range(0, soundClips.Length)], transform.position, Random.Range(soundMinVolume,soundMaxVolume), Random.Range(soundMinPitch,soundMaxPitch), mainscript.AudioPriorities[3]).transform.parent = transform;
    }
}
