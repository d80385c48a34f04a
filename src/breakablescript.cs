/*
 * Gives an object health that collisions, triggers, shots and explosions wear down, and breaks it
 * when a single hit meets or exceeds the relevant health. Collisions use relative speed as the
 * force. Trigger bodies use speed times velocityToMass, optionally times mass. Shots and
 * explosions can use their own separate health pools. Break runs once: it ejects a seated player,
 * breaks a linked lamp, drops a held pickup and kills attached AI. On the server or in single
 * player it also spawns a gib that inherits the buried flag. It then plays a clip and destroys the
 * object unless noDestroy is set. Child breakchilds components feed scaled forces into the same
 * methods.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using NAudio.Wave;

public class breakablescript : MonoBehaviour
{
    static float velocityToMass = 0.25f;
    static float minSpeed = 2f;//meters per sec
    static float maxSpeed = 40f;//meters per sec

    public bool onlyVelocity;
    public float massModifier;
    public bool shootDifferent;
    public bool explosionDifferent;

    public float childModifier;
    public breakchilds[] childs;

    public float health;
    public bool decreaseAfterAttack;
    public bool onlyDecreaseAfterAttackIfAbove;
    public float onlyDecreaseAfterAttackIfAboveHealth;
    public float shootHealth;
    public float explosionHealth;
    public GameObject Gib;
    public GameObject reducedGib;
    public bool destroyed;
    public bool noTrigger;//for small stuff maybe
    public bool noCollider;
    public bool noGib;
    public bool noDestroy;
    public bool noShoot;
    public flashlightscript lamp;
    public AudioClip[] clips;
    public aiscript AI;
    public newAiScript newAI;
    tosaveitemscript tosave;
    GameObject spawnedGib;
    tosaveitemscript spawnedGibtosave;
    void Start()
    {
        tosave = GetComponent<tosaveitemscript>();
        // A zero massModifier is treated as 1, so an unset value does not cancel mass-based
        // damage.
        if (massModifier == 0)
        {
            massModifier = 1;
        }
        // Children without ownModifier take childModifier once, here in Start; later changes are
        // not pushed to them.
        foreach(breakchilds c in childs)
        {
            if (!c.ownModifier)
            {
                c.modifier = childModifier;
            }
        }
    }
    void OnTriggerEnter(Collider c)
    {
        if (noTrigger)
        {
            return;
        }
        if (c.attachedRigidbody != null)
        {
            TryBreak(c.attachedRigidbody);
        }
    }
    void OnCollisionEnter(Collision c)
    {
        if (noCollider)
        {
            return;
        }

        // Objects with AI ignore collisions from layers 15 and 17.
        if(AI!=null || newAI != null)
        {
            if (c.collider.gameObject.layer == 15 || c.collider.gameObject.layer == 17)
            {
                return;
            }
        }

        float mul = 1;
        
        float ff = c.relativeVelocity.magnitude*mul;
        // With this option on, impacts slower than the threshold are ignored entirely, including
        // the AI wake-up below.
        if (onlyDecreaseAfterAttackIfAbove && ff < onlyDecreaseAfterAttackIfAboveHealth)
        {
            return;
        }
        if (c.contactCount > 0)
        {
            // The first contact point relative to this object gives the hit direction for
            // DamageFrom.
            DamageFrom(c.GetContact(0).point - transform.position);
        }
        TryBreak(ff);
    }
    public void TryBreakShoot(float force, Vector3 dir)
    {
        if (!noShoot)
        {
            DamageFrom(-dir);
            if(AI != null)
            {
                AI.overRideStimul = new stimul(transform.position + (-dir), stimulType.threat, force);
            }
            // With a separate shot pool, health drops by each shot and breaks once a shot meets
            // the remainder. Example: shootHealth 10 and shots of 4 go 10, 6, 2, and the third
            // shot (4 >= 2) breaks it.
            if (shootDifferent)
            {
                if (force >= shootHealth)
                {
                    Break();
                }
                shootHealth -= force;
            }
            else
            {
                TryBreak(force);
            }
        }
    }
    public void TryBreak(Rigidbody RB)
    {
        float ff = 0;
        if (onlyVelocity)
        {
            // Example: a body at 10 m/s with mass 20 and modifier 1 gives 10*0.25*20 = 50; with
            // onlyVelocity it gives 2.5.
            ff = RB.velocity.magnitude * velocityToMass;
        }
        else
        {
            ff = RB.velocity.magnitude * velocityToMass * RB.mass * massModifier;
        }

        DamageFrom(RB.position - transform.position);
        TryBreak(ff);
    }
    public void TryBreak(float force)
    {
        // Health only shrinks when decreaseAfterAttack is set; otherwise every hit is judged alone
        // against full health.
        if (force >= health)
        {
            Break();
        }
        else
        {
            if (decreaseAfterAttack)
            {
                health -= force;
            }
        }
    }
    public void TryBreakExplosion(float force)
    {
        if (explosionDifferent)
        {
            if (force >= explosionHealth)
            {
                Break();
            }
            explosionHealth -= force;
        }
        else
        {
            TryBreak(force);
        }
    }
    public void Break()
    {
        // The destroyed flag makes repeated calls return at once, so gibs and sounds happen only
        // once.
        if (destroyed)
        {
            return;
        }
        // Clients report the break by save id through sns and still continue the local break
        // below.
        if (!mainscript.M.isServerOrNoMulti())
        {
            if (tosave != null)
            {
                sns.s.SBroke(tosave.idInSave);
            }
        }
        fpscontroller SC = GetComponentInChildren<fpscontroller>();
        if (SC != null)
        {
            if (SC.seat != null)
            {
                SC.GetOut(SC.transform.position, true);
            }
        }
        if (lamp != null)
        {
            lamp.Break(this);
        }
        if (GetComponent<pickupable>() != null)
        {
            GetComponent<pickupable>().Drop2();
        }
        if (AI != null)
        {
            AI.Die(true);
        }
        if (newAI != null)
        {
            newAI.Die(true);
        }
        destroyed = true;
        if (!noGib)
        {

            // Gibs are spawned only by the server or in single player; clients only mark the
            // object destroyed and remove it.
            if (mainscript.M.isServerOrNoMulti())
            {
                if (settingsscript.s.S.BReducedGibs && reducedGib != null)
                {
                    spawnedGib = Instantiate(reducedGib, transform.position, transform.rotation);
                }
                else
                {
                    spawnedGib = Instantiate(Gib, transform.position, transform.rotation);
                }
                spawnedGibtosave = spawnedGib.GetComponent<tosaveitemscript>();
                if (spawnedGibtosave != null)
                {
                    spawnedGibtosave.FStart();
                    if (tosave != null && tosave.buried)
                    {
                        spawnedGibtosave.buried = true;
                    }
                }
                gibscript gib = spawnedGib.GetComponent<gibscript>();
                if (gib != null && gib.childs != null)
                {
                    for (int a = 0; a < gib.childs.Length; a++)
                    {
                        // spawnedGibtosave is reused for each gib child, and children are buried
                        // through Bury when the original was buried.
                        spawnedGibtosave = gib.childs[a].GetComponent<tosaveitemscript>();
                        if (spawnedGibtosave != null)
                        {
                            if (tosave != null)
                            {
                                if (tosave.buried)
                                {
                                    spawnedGibtosave.Bury();
                                }
                            }
                        }
                    }
                }


            }
        }
        if(clips.Length > 0)
        {
            // A random clip from the list plays at the object's position.
            mainscript.PlayClipAtPoint(clips[UnityEngine.Random.Range(0, clips.Length)], transform.position, 1, mainscript.AudioPriorities[6]);
        }
        if (!noDestroy)
        {
            if(GetComponent<tosaveitemscript>() != null)
            {
                // removeFromMemory is set before PreDestroy runs and the object is destroyed.
                GetComponent<tosaveitemscript>().removeFromMemory = true;
            }
            if (tosave != null)
            {
                tosave.PreDestroy();
            }
            Destroy(gameObject);
        }


    }

    /// <summary>
    /// Wakes newAI and moves its target 5 units from the AI toward the direction the hit came from.
    /// </summary>
    void DamageFrom(Vector3 _dir)
    {
        if (newAI != null)
        {
            newAI.sleeping = false;
            newAI.target.position = newAI.transform.position + _dir.normalized*5;
        }
    }

}
