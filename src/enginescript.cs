using UnityEngine;

/// <summary>
/// An engine: its car sets the rpm while it runs (0 is stopped). The temperature moves toward the
/// air temperature and rises with the rpm while it runs.
/// </summary>
public class enginescript : MonoBehaviour
{
    public float rpm, temp;
    public float idleRpm = 800f, maxRpm = 6000f, maxNm = 150f;
    // Degrees a second at full rpm, and the heat exchange with the air (per minute).
    public float heat = 1f, heatTransfer = 1f;
    // The fluids the engine burns and their shares; mainscript.fluidcontainer.canRun compares the tank with it.
    public mainscript.fluidcontainer consumption = new mainscript.fluidcontainer();

    void Update()
    {
        carscript car = GetComponentInParent<carscript>();
        if (car == null)
            rpm = 0f;
        temp += mainscript.M.calcTempChange(temp, car != null ? car.speed : 0f, heatTransfer);
        if (rpm > 0f)
            temp += heat * rpm / maxRpm * Time.deltaTime;
    }
}
