/*
 * Models a food item eaten in steps. In continuous mode, hp runs from 1 to 0 and each part is
 * posed between its end and start transforms according to hp. Otherwise, index walks through
 * parts, or through the groups in moreFoodParts, showing only the current one and optionally
 * destroying the item after the last. Eat applies one bite and returns a share of the stored
 * values; Shot can split the remainder into a spawned copy. Changes are sent through sns.s.SFood
 * when multiplayer is on.
 */
using UnityEngine;
public class ediblescript : MonoBehaviour
{
    public tosaveitemscript tosave;
    public bool isSmoke;
    public bool hasParticle;
    public Transform particlePos;
    public mainscript.foodParticleType particleType;
    public int minParticle;
    public int maxParticle;
    public soundType sound;
    public GameObject[] parts;
    public bool moreParts;
    public foodPart[] moreFoodParts;
    [System.Serializable]
    public class foodPart
    {
        public GameObject[] parts;
    }
    public Transform[] start;
    public Transform[] end;
    public ls.w text;
    public int index;
    public bool continous;
    public bool continousAuto;
    public float autoEatSpeed;
    public bool ateOnce;
    public bool destroyOnEnd;
    public float hp;
    public float eatSpeed;
    public float foodValue;
    public float waterValue;
    public float shitValue;
    public float hpValue;
    public bool dontShowStats;
    public bool emberInAuto;
    public bool spawnIfShot;
    public emberScript ember;
    public enum soundType
    {
        eat,crunchy
    }
    AudioClip clip;
    float volume;
    int r;
    void Start()
    {
        // hp starts at 1 only for an item not yet eaten; an item already marked ateOnce keeps its
        // hp.
        if (!ateOnce)
        {
            hp = 1f;
        }
        if (particlePos==null)
        {
            particlePos = transform;
        }
        // Syncing runs only when isServerOrNoMulti returns true.
        UpdParts(mainscript.M.isServerOrNoMulti());
    }
    public void Shot(bool onlySeparate)
    {
        // When splitting, half of the remaining pieces, rounded down, move to a spawned copy. With
        // 6 parts and index 1, 5 remain, so spawn is 2. Two RemoveOne calls take this item to
        // index 3 with 3 left, and the copy gets the other 2.
        if (spawnIfShot)
        {
            int spawn = 0;
            if (moreParts)
            {
                if (moreFoodParts.Length - index >= 2)
                {
                    spawn = (moreFoodParts.Length - index) / 2;
                }
            }
            else
            {
                if (parts.Length - index >= 2)
                {
                    spawn = (parts.Length - index) / 2;
                }
            }

            for (int i = 0; i < spawn; i++)
            {
                RemoveOne();
            }
            // With fewer than two pieces left nothing splits, and one piece is removed unless
            // onlySeparate is set.
            if (spawn == 0)
            {
                if (!onlySeparate)
                {
                    RemoveOne();
                }
                    
            }
            else
            {
                Spawn(spawn);
            }
        }
        else if (!onlySeparate)
        {
            RemoveOne();
        }
    }
    void RemoveOne()
    {
        float a, b, c;
        // A silent, non-automatic bite whose returned values are discarded.
        Eat(out a, out b, out c,false,false);
    }
    void Spawn(int _spawn)
    {
        // The copy comes from the item database by this item's category and id and is turned 180
        // degrees about y. It is set to the remaining count before tosave.FStart runs.
        ediblescript spawned = Instantiate(itemdatabase.d.ReturnItem(tosave.category, tosave.id), transform.position, transform.rotation * Quaternion.Euler(0, 180, 0)).GetComponent<ediblescript>();
        spawned.SetRemainingTo(_spawn);
        spawned.tosave.FStart();
    }
    void SetRemainingTo(int i)
    {
        if (moreParts)
        {
            // Converts a remaining count to an index: 6 groups with 2 remaining give index 4.
            i = moreFoodParts.Length - i;
        }
        else
        {
            i = parts.Length - i;
        }
        SetIndexTo(i);
    }
    void SetIndexTo(int _index)
    {
        index = _index;
        UpdParts(true);
    }
    public float Eat(out float _shitvalue, out float _hpValue, out float _waterValue, bool _playSound = true, bool auto = false)
    {
        _shitvalue = 0;
        _hpValue = 0;
        _waterValue = 0;
        // An empty item returns 0 and leaves all out values at 0.
        if (hp <= 0)
        {
            return 0;
        }
        ateOnce = true;
        if (continous)
        {
            float value;
            if (auto)
            {
                value = autoEatSpeed * Time.deltaTime;
            }
            else
            {
                value = eatSpeed * Time.deltaTime;
            }
            // hp stays within 0..1; an eatSpeed of 0.5 over a 0.02 second frame removes 0.01.
            hp = Mathf.Clamp(hp - value, 0f, 1f);
            if (ember != null)
            {
                // The ember reacts to manual bites, and to automatic ones only when emberInAuto is
                // set. It ends when hp reaches 0.
                if (!auto || emberInAuto)
                {
                    ember.Up();
                    if (hp <= 0)
                    {
                        ember.End();
                    }
                }
                
            }
        }
        else
        {
            index++;
            if (_playSound)
            {
                switch (sound)
                {
                    case soundType.eat:
                        clip = mainscript.M.soundEat[Random.Range(0, mainscript.M.soundEat.Length)];
                        volume = mainscript.M.eatVolume;
                        break;
                    case soundType.crunchy:
                        clip = mainscript.M.soundEatCrunchy[Random.Range(0, mainscript.M.soundEatCrunchy.Length)];
                        volume = mainscript.M.eatCrunchyVolume;
                        break;
                }
                // The clip plays at the player's camera position, not at the food.
                mainscript.PlayClipAtPoint(clip, mainscript.M.player.Cam.transform.position, volume);
            }
        }
        if (hasParticle)
        {
            // The upper bound is raised by one because integer Random.Range excludes it, so
            // minParticle 1 and maxParticle 3 give 1 to 3 particles.
            r = Random.Range(minParticle, maxParticle + 1);
            if (r > 0)
            {
                mainscript.M.FoodParticle(particleType, particlePos.position, particlePos.forward, r);
            }
        }
        UpdParts(true);
        // Each call returns the total divided by the piece count, in both modes; foodValue 30 over
        // 3 parts yields 10 per bite.
        if (moreParts)
        {
            _shitvalue = shitValue / moreFoodParts.Length;
            _hpValue = hpValue / moreFoodParts.Length;
            _waterValue = waterValue / moreFoodParts.Length;
            return foodValue / moreFoodParts.Length;
        }
        else
        {
            _shitvalue = shitValue / parts.Length;
            _hpValue = hpValue / parts.Length;
            _waterValue = waterValue / parts.Length;
            return foodValue / parts.Length;
        }

    }
    void Update()
    {
        // After the first bite, an automatic item keeps eating each frame at autoEatSpeed.
        if (continousAuto && ateOnce)
        {
            float a, b, c;
            Eat(out a,out b, out c,true,true);
        }
    }
    public void UpdParts(bool _updMulti)
    {
        // start, end and parts must line up by index. hp 1 gives the start pose, hp 0 gives the
        // end pose, and 0.25 is a quarter of the way from end toward start.
        if (continous)
        {
            for (int i = 0; i < parts.Length; i++)
            {
                parts[i].transform.position = Vector3.Lerp(end[i].position, start[i].position, hp);
                parts[i].transform.rotation = Quaternion.Lerp(end[i].rotation, start[i].rotation, hp);
                parts[i].transform.localScale = Vector3.Lerp(end[i].localScale, start[i].localScale, hp);
            }
        }
        else
        {
            if (moreParts)
            {
                for (int i = 0; i < moreFoodParts.Length; i++)
                {
                    for (int ii = 0; ii < moreFoodParts[i].parts.Length; ii++)
                    {
                        moreFoodParts[i].parts[ii].SetActive(false);
                    }
                }
                if (index < moreFoodParts.Length)
                {
                    for (int ii = 0; ii < moreFoodParts[index].parts.Length; ii++)
                    {
                        moreFoodParts[index].parts[ii].SetActive(true);
                    }
                }
                else
                {
                    // Past the last piece, the item is destroyed only when destroyOnEnd is set,
                    // after its tosaveitemscript is flagged removeFromMemory.
                    if (destroyOnEnd)
                    {
                        tosaveitemscript g = GetComponent<tosaveitemscript>();
                        if (g != null)
                        {
                            g.removeFromMemory = true;
                        }
                        Destroy(gameObject);
                    }
                }
            }
            else
            {
                for (int i = 0; i < parts.Length; i++)
                {
                    parts[i].SetActive(false);
                }
                if (index < parts.Length)
                {
                    parts[index].SetActive(true);
                }
                else
                {
                    if (destroyOnEnd)
                    {
                        tosaveitemscript g = GetComponent<tosaveitemscript>();
                        if (g != null)
                        {
                            g.removeFromMemory = true;
                        }
                        Destroy(gameObject);
                    }
                }
            }
        }
        if (_updMulti)
        {
            UpdMulti();
        }
    }
    public void UpdMulti()
    {
        // Sends the save id, index, hp and ateOnce only when mainscript.M.multi is set.
        if (mainscript.M.multi)
        {
            sns.s.SFood(tosave.idInSave,index, hp, ateOnce);
        }
    }
}
