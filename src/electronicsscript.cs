using UnityEngine;

/// <summary>
/// The power that lights and radios get (0..1). In a car it follows the ignition; elsewhere it keeps
/// the value it was given. The headlight it feeds registers itself and is refreshed on a change.
/// </summary>
public class electronicsscript : MonoBehaviour
{
    public float output;
    public headlightscript headlight;

    void Update()
    {
        carscript car = GetComponentInParent<carscript>();
        if (car == null)
            return;
        float o = car.localIgnition ? 1f : 0f;
        if (o != output)
        {
            output = o;
            if (headlight != null)
                headlight.RefreshLights();
        }
    }
}
