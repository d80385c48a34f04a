/*
 * Rotates this object about axis, starting from its original local rotation. state follows input
 * at speed per second within -1..1, and that value maps to an angle between min and max. An
 * optional AudioSource plays while the object moves and fades out afterwards.
 */
using UnityEngine;

public class door_rot : MonoBehaviour {
    public float input;
    public float state;
    public float min;
    public float max;
    public float speed;
    public Vector3 axis;
    Quaternion startRot;
    bool started;
    public bool isMoving;
    public float volume;
    public float volumeLerp;
    public AudioSource Source;
    void Start()
    {
        FStart();
    }
    /// <summary>
    /// The started guard lets Refresh run before Start and still capture startRot only once.
    /// </summary>
    void FStart()
    {
        if (started)
        {
            return;
        }
        started = true;
        startRot = transform.localRotation;
    }
    public void Refresh()
    {
        FStart();
        transform.localRotation = startRot;
        // The rotation restarts from startRot each time, so angles never accumulate. With min 0
        // and max 90, a state of 0 gives 45 degrees.
        transform.Rotate(axis, Mathf.Lerp(min, max, Mathf.InverseLerp(-1, 1, state)), Space.Self);
    }

    void Update()
    {
        isMoving = false;
        if (state!=input)
        {
            Upd();
        }
        if (Source!=null)
        {
            if (isMoving && !Source.isPlaying)
            {
                Source.Play();
            }
            if (Source.isPlaying)
            {
                Source.volume = Mathf.Lerp(Source.volume, isMoving? volume:0, volumeLerp * Time.deltaTime);
                // Once the volume fades below 0.01 the source stops, and the next movement starts
                // it again.
                if (Source.volume <= 0.01f)
                {
                    Source.Stop();
                }
            }
        }
    }
    void Upd()
    {
        isMoving = true;
        input = Mathf.Clamp(input, -1f, 1f);
        if (state > input)
        {
            state -= speed * Time.deltaTime;
            if (state < input)
            {
                state = input;
            }
        }
        else if (state < input)
        {
            state += speed * Time.deltaTime;
            if (state > input)
            {
                state = input;
            }
        }
        transform.localRotation = startRot;
        transform.Rotate(axis, Mathf.Lerp(min, max, Mathf.InverseLerp(-1, 1, state)), Space.Self);
    }
}
