using UnityEngine;

/// <summary>
/// A squirt bottle: pressing it squirts the fluid of its item's tank out at the pour speed.
/// </summary>
public class spricniscript : MonoBehaviour
{
    public ls.w text;

    public void Pressing(Transform head, bool hand)
    {
        tankscript tank = GetComponent<pickupable>().tank;
        if (tank == null || tank.F.GetAmount() <= 0f)
            return;
        tank.F.ChangeWithoutMix(-mainscript.M.pourSpeed * Time.deltaTime);
        tank.Upd(false);
    }
}
