/*
 * Forwards damage hitting one part of an object to its parent breakablescript, scaled by modifier.
 * On strong shots it can also make a sensoryscript lose its eyes or ears.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using NAudio.Wave;

public class breakchilds : MonoBehaviour
{
    public bool ownModifier;
    public float modifier;
    public breakablescript P;
    public sensoryscript senses;
    public float looseSenseForce;
    public float looseEyeChance;
    public float looseEarChance;

    float maxChance;
    float random;

    void Start()
    {
        // Turns the two chances into cumulative thresholds. Example: eye 0.2 and ear 0.3 make
        // maxChance 0.5 and looseEarChance 0.5, so rolls under 0.2 take the eyes and rolls from
        // 0.2 to just under 0.5 take the ears.
        if (senses != null)
        {
            maxChance = looseEyeChance;
            maxChance += looseEarChance;
            looseEarChance = maxChance;
        }
    }
    public void TryBreakShoot(float force, Vector3 dir)
    {
        P.TryBreakShoot(force * modifier, dir);
        // The sense threshold is checked against the unscaled force, not the modified one.
        if (senses != null && force >= looseSenseForce)
        {
            random = Random.Range(0, maxChance);
            if (random < looseEyeChance)
            {
                senses.LooseEyes();
            }
            else if (random < looseEarChance)
            {
                senses.LooseEars();
            }
        }
    }
    public void TryBreak(float force)
    {
        P.TryBreak(force*modifier);
    }
    public void TryBreakExplosion(float force)
    {
        P.TryBreakExplosion(force*modifier);
    }
}
