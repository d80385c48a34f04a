/*
 * A drifting storm. It adds itself to a shared list on Start and removes itself on destroy,
 * refreshing interior triggers both times. Each frame it moves along a fixed heading at terrain
 * height and gains or loses life depending on its biome and its distance from the player. It
 * scales its sound and particle emission by size times life. A coroutine collects nearby
 * rigidbodies once per second, and Wind pushes them with a slowly drifting random force.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class sandstormscript : MonoBehaviour
{
    public int prefabid;

    public int biome;
    public float lifeLossOnOtherBiome, lifeGain;
    public float destroyDist;
    public float size, life;

    public float xdir, ydir,speed;
    public float llerp;

    public Gradient dayColor1,dayColor2;
    public Color nightColor;
    public Color skyColor, skyGroundColor,fogColor,CloudColor;
    public float fogDensity;
    public float atmosphereThickness;
    public float intensityMultipler,ambientMultipler;
    public float volume, ambientDecrease;
    public AudioSource source;
    float defVolume;

    public Transform smallParticle;
    public float yoffset;
    public float radius;
    Vector3 lastPos;
    float currentDistance; 
    public float distanceLerp;

    public ParticleSystem bigParticleSystem, smallParticleSystem;
    /// <summary>
    /// Particle module structs act as handles to their system, so setting a property on these
    /// cached copies changes the live particle system.
    /// </summary>
    ParticleSystem.EmissionModule bm, sm;
    ParticleSystem.MainModule bmm,smm;
    public ParticleSystem.TriggerModule bt, st;
    public ParticleSystem.ShapeModule bs, ss;
    /// <summary>
    /// Full emission rates: the small system scales them by distanceLerp and the big one by llerp.
    /// </summary>
    public float defSRateT, defSRateD, defBRateT, defBRateD;
    float defRadiusB, defRadiusS;

    Transform particleSpace;

    public float windForce;
    public LayerMask windLm;
    public List<Rigidbody> windRbs = new List<Rigidbody>();
    public List<float> windExtends = new List<float>();
    public bool started;

    private void Start()
    {
        mainscript.M.napszak.sandStorms.Add(this);
        mainscript.M.UpdInteriorTriggers();

        bm = bigParticleSystem.emission;
        sm = smallParticleSystem.emission;
        bmm=bigParticleSystem.main;
        smm=smallParticleSystem.main;
        bt = bigParticleSystem.trigger;
        st = smallParticleSystem.trigger;
        bs = bigParticleSystem.shape;
        ss = smallParticleSystem.shape;
        defRadiusB = bs.radius;
        defRadiusS = ss.radius;
        defVolume = source.volume;

        // Particles are simulated in a separate transform that is not parented to the storm, so
        // moving the storm does not drag particles already emitted. OnDestroy destroys this
        // object.
        particleSpace = new GameObject().transform;
        particleSpace.gameObject.name = "SandstormParticleSpace";
        particleSpace.gameObject.AddComponent<visszarako>();
        particleSpace.position=transform.position;

        bmm.customSimulationSpace = particleSpace;
        smm.customSimulationSpace = particleSpace;

        // When started is already true the stored size, heading and speed are kept. Otherwise
        // FStart picks random ones.
        if (!started)
        {
            FStart();
        }

        // This is set after FStart so the random size also scales the emission shapes.
        bs.radius = defRadiusB * size;
        ss.radius = defRadiusS * size;

        StartCoroutine(WindScan());
    }

    /// <summary>
    /// Picks a size in 0.5–1.5, a unit heading from a random angle, and a speed in 3–12 units per
    /// second.
    /// </summary>
    void FStart()
    {
        started = true;

        size = Random.Range(0.5f, 1.5f);
        float r = Random.Range(0f, Mathf.PI * 2f);
        xdir = Mathf.Cos(r);
        ydir = Mathf.Sin(r);
        speed = Random.Range(3f, 12f);
    }

    private void Update()
    {
        // For example, size 1.2 and life 0.5 give 0.6. Because size can reach 1.5, llerp can go
        // above 1.
        llerp = size * Mathf.Clamp(life, 0f, 1f);

        Move();
        Wind();

        source.volume = defVolume * llerp;

        currentDistance = (transform.position - mainscript.M.player.transform.position).magnitude;
        if (currentDistance < radius)
        {
            // Averages last frame's player position with a point ahead of the player: the
            // per-frame velocity times 2 seconds, plus yoffset. The clamp on deltaTime keeps the
            // division finite.
            smallParticle.position = ((mainscript.M.player.transform.position + (mainscript.M.player.transform.position - lastPos) / Mathf.Clamp(Time.deltaTime, 0.0001f, 1f) * 2f + Vector3.up * yoffset)+lastPos)*0.5f;

            // This is 0 at radius and rises to 1 at half radius, then scaled by llerp. For
            // example, radius 100 and distance 75 give 0.5 × llerp.
            distanceLerp = Mathf.InverseLerp(radius, radius * 0.5f, currentDistance)*llerp;

            sm.rateOverTimeMultiplier = defSRateT * distanceLerp;
            sm.rateOverDistanceMultiplier = defSRateD * distanceLerp;

            bm.rateOverTimeMultiplier = defBRateT * llerp;
            bm.rateOverDistanceMultiplier = defBRateD * llerp;
        }
        else
        {
            distanceLerp = 0f;

            sm.rateOverTimeMultiplier = 0f;
            sm.rateOverDistanceMultiplier = 0f;

            bm.rateOverTimeMultiplier = defBRateT * llerp;
            bm.rateOverDistanceMultiplier = defBRateD * llerp;
        }

        lastPos = mainscript.M.player.transform.position;
    }

    private void OnDestroy()
    {
        if (mainscript.M.napszak.sandStorms.Contains(this))
        {
            mainscript.M.napszak.sandStorms.Remove(this);
            mainscript.M.UpdInteriorTriggers();
        }

        if (particleSpace != null)
        {
            Destroy(particleSpace.gameObject);
        }
    }

    /// <summary>
    /// Blends the two day gradients by a random amount, using each system's playback time as the
    /// gradient input. The result is then lerped toward nightColor by _f.
    /// </summary>
    public void SetColorLerp(float _f)
    {
        bmm.startColor = Color.Lerp(Color.Lerp(dayColor1.Evaluate(bigParticleSystem.time), dayColor2.Evaluate(bigParticleSystem.time), Random.Range(0f,1f)), nightColor, _f);
        smm.startColor= Color.Lerp(Color.Lerp(dayColor1.Evaluate(smallParticleSystem.time), dayColor2.Evaluate(smallParticleSystem.time), Random.Range(0f, 1f)), nightColor, _f);
    }

    float yheight;
    void Move()
    {
        yheight = mainscript.M.world.position.y + TerrainGenerator.TG.GetTerrainHeight(new Vector2(transform.position.x, transform.position.z), true, true, true);
        transform.position = new Vector3(transform.position.x + xdir * speed * Time.deltaTime, yheight, transform.position.z + ydir * speed * Time.deltaTime);

        // Move runs before currentDistance is updated, so this test uses last frame's distance.
        // When life reaches 0 the storm is destroyed.
        if (biome != TerrainGenerator.TG.GetBiome(transform.position, true) || currentDistance >= destroyDist)
        {
            life = Mathf.Clamp(life - Time.deltaTime * lifeLossOnOtherBiome, 0f, 1f);
            if (life <= 0f)
            {
                Destroy(gameObject);
                return;
            }
        }
        else
        {
            life = Mathf.Clamp(life + Time.deltaTime * lifeGain, 0f, 1f);
        }
    }

    /// <summary>
    /// A body with several colliders appears once, and its bounds sizes are added up. windExtends
    /// stays index-aligned with windRbs.
    /// </summary>
    IEnumerator WindScan()
    {
        while (enabled)
        {
            windRbs.Clear();
            windExtends.Clear();
            Collider[] C = Physics.OverlapSphere(transform.position, radius, windLm);
            for (int i = 0; i < C.Length; i++)
            {
                if (C[i].attachedRigidbody != null)
                {
                    if (!windRbs.Contains(C[i].attachedRigidbody))
                    {
                        windRbs.Add(C[i].attachedRigidbody);
                        windExtends.Add(C[i].bounds.size.x + C[i].bounds.size.y + C[i].bounds.size.z);
                    }
                    else
                    {
                        windExtends[windRbs.IndexOf(C[i].attachedRigidbody)] += C[i].bounds.size.x + C[i].bounds.size.y + C[i].bounds.size.z;
                    }
                }
            }

            yield return new WaitForSeconds(1f);
        }
    }

    public Vector3 currentForce, nextForce;
    float nextWindTime;
    bool inside;
    void Wind()
    {
        if (Time.time > nextWindTime)
        {
            nextWindTime = Time.time + Random.Range(0.1f, 1.5f);

            nextForce = Random.insideUnitSphere;
        }

        // A new random target inside the unit sphere is picked every 0.1–1.5 s, and the force
        // eases toward it at a rate set by deltaTime.
        currentForce = Vector3.Lerp(currentForce, nextForce, Time.deltaTime);

        for (int i = 0; i < windRbs.Count; i++)
        {
            if (windRbs[i] != null)
            {
                inside = false;

                for (int k = 0; k < mainscript.M.interiorCols.Count; k++)
                {
                    // A body inside an interior collider is shielded only if that collider belongs
                    // to a different root, so a vehicle's own interior does not shield it.
                    if (mainscript.M.interiorCols[k].bounds.Contains(windRbs[i].transform.position) && mainscript.M.interiorCols[k].transform.root != windRbs[i].transform.root)
                    {
                        inside = true;
                        break;
                    }
                }

                if (!inside)
                {
                    // The size factor is clamped to 1–30. distanceLerp makes the force 0 whenever
                    // the player is outside radius.
                    windRbs[i].AddForce(currentForce * windForce * Time.deltaTime * Mathf.Clamp(windExtends[i], 1f, 30f)*distanceLerp);
                }
            }
        }
    }
}
