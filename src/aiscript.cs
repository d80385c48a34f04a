using UnityEngine;

/// <summary>
/// A simple creature: each frame it scans with its senses, takes the strongest stimulus (an
/// overRideStimul, e.g. being shot, wins for overRideTime seconds) and runs toward it or away
/// from it as reactions[(int)type] says (above 0 toward, below 0 away). Die ends it.
/// </summary>
public class aiscript : MonoBehaviour
{
    public sensoryscript senses;
    public Rigidbody RB;
    public ragdollactivatescript ragdol;
    public float speed = 4f;
    public float velocityLerp = 5f;
    public float rotLerp = 5f;
    public float[] reactions = new float[] { -1f, -0.5f, -1f, 0.5f };
    public float overRideTime = 5f;
    public stimul overRideStimul;
    public AudioClip[] deathClips = new AudioClip[0];
    stimul lastOverRide;
    float overRideSet;

    void Update()
    {
        if (!senses.alive || mainscript.M.AIDisable)
            return;
        stimul current = Pick();
        Vector3 dir = Vector3.zero;
        if (current != null)
            dir = Vector3.ProjectOnPlane(current.pos - transform.position, Vector3.up).normalized * Mathf.Clamp(reactions[(int)current.tipus], -1f, 1f);
        if (RB != null)
        {
            Vector3 v = Vector3.Lerp(Vector3.ProjectOnPlane(RB.velocity, Vector3.up), dir * speed, Time.deltaTime * velocityLerp);
            v.y = RB.velocity.y;
            RB.velocity = v;
        }
        else
        {
            transform.position += dir * speed * Time.deltaTime;
        }
        if (dir != Vector3.zero)
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(dir.normalized, Vector3.up), Time.deltaTime * rotLerp);
    }

    stimul Pick()
    {
        if (overRideStimul != lastOverRide)
        {
            lastOverRide = overRideStimul;
            overRideSet = Time.time;
        }
        if (overRideStimul != null)
        {
            if (Time.time - overRideSet < overRideTime)
                return overRideStimul;
            overRideStimul = null;
        }
        stimul best = null;
        float bestValue = 0f;
        foreach (sensorScript s in senses.sensors)
        {
            s.Scan();
            foreach (stimul st in s.stimuls)
            {
                float value = st.strength * Mathf.Abs(reactions[(int)st.tipus]);
                if (value > bestValue)
                {
                    best = st;
                    bestValue = value;
                }
            }
        }
        return best;
    }

    public void Die(bool _playSound)
    {
        if (!senses.alive)
            return;
        senses.alive = false;
        foreach (sensorScript s in senses.sensors)
            s.isOn = false;
        if (ragdol != null)
            ragdol.SetRagdol(true);
        if (_playSound && deathClips.Length > 0)
            mainscript.PlayClipAtPoint(deathClips[Random.Range(0, deathClips.Length)], transform.position, 1f, true);
    }

    /// <summary>
    /// Starts out dead, as a creature saved dead is loaded: silently.
    /// </summary>
    public void StartDie()
    {
        Die(false);
    }
}
