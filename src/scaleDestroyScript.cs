/*
 * Shrinks an object away and then destroys it. After a delay of about 1 s, the scale falls by 1
 * per second. Destruction comes about 3 s after the delay. Each length is multiplied by a random
 * factor between 0.5 and 1.5.
 */
using UnityEngine;

public class scaleDestroyScript : MonoBehaviour
{
    private float startTime, delayLength = 1, scaleLength = 3, random = 0.5f;
    tosaveitemscript tosave;
    float scale;
    void Start()
    {
        scale = 1;
        startTime = Time.time;
        delayLength *= UnityEngine.Random.Range(1 - random, 1 + random);
        scaleLength *= UnityEngine.Random.Range(1 - random, 1 + random);
    }

    void Update()
    {
        if (Time.time > startTime + delayLength + scaleLength)
        {
            tosave = GetComponent<tosaveitemscript>();
            if (tosave != null)
                tosave.removeFromMemory = true;
            Destroy(gameObject);
        }
        if (Time.time > startTime + delayLength)
        {
            // The scale written never goes below 0.001, even after MoveTowards reaches 0.
            if (scale < 0.001f)
                scale = 0.001f;
            transform.localScale = Vector3.one * scale;

            scale = Mathf.MoveTowards(scale, 0, Time.deltaTime);
        }
    }
}
