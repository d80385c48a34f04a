/*
 * Makes a lamp glow while it is rubbed. Any positive repairValue from the wash trigger counts as a
 * rub and is used up. value rises while the lamp is rubbed and for one second after the last rub,
 * then falls. It drives light intensity, range and emission colour through curves.
 */
using UnityEngine;

public class ginlampscript : MonoBehaviour
{
    public bool rubbing;

    public float value;

    public Light light;

    public Material M;

    public Renderer R;

    public float gainValue;

    public float loseValue;

    public AnimationCurve intensity;

    public AnimationCurve range;

    public Gradient emission;

    public washtriggerscript washTrigger;

    private float lastRubbed;

    private void Start()
    {
        // Each lamp works on its own copy of the material, destroyed in OnDestroy, so emission
        // changes don't reach other renderers that share the original.
        M = new Material(M);
        R.sharedMaterial = M;
    }

    private void OnDestroy()
    {
        Object.Destroy(M);
    }

    private void Update()
    {
        if (washTrigger.repairValue > 0f)
        {
            rubbing = true;
            washTrigger.repairValue = 0f;
            lastRubbed = Time.time;
        }
        else if (Time.time - lastRubbed >= 1f)
        {
            rubbing = false;
        }
        if (rubbing)
        {
            if (value < 1f)
            {
                // value stays within 0 to 1, and both rates scale with mainscript.M.sleepModifier.
                value += gainValue * Time.deltaTime * mainscript.M.sleepModifier;
                if (value > 1f)
                {
                    value = 1f;
                }
            }
        }
        else if (value > 0f)
        {
            value -= loseValue * Time.deltaTime * mainscript.M.sleepModifier;
            if (value < 0f)
            {
                value = 0f;
            }
        }
        light.intensity = intensity.Evaluate(value);
        light.range = range.Evaluate(value);
        M.SetColor("_EmissionColor", emission.Evaluate(value));
    }
}
