using UnityEngine;

/// <summary>
/// A hose: one end is fixed on an open tank cap (TryAttach), the held end drains the tank into the
/// world while it hangs lower than the cap.
/// </summary>
public class tubescript : MonoBehaviour
{
    tankcapscript cap;

    public void TryAttach(tankcapscript _cap)
    {
        if (_cap.tube || _cap.canttube)
            return;
        CoilingUp();
        cap = _cap;
        // The cap stops pouring by itself while a tube is on it.
        cap.tube = true;
    }
    public void CoilingUp()
    {
        if (cap != null)
            cap.tube = false;
        cap = null;
    }
    public bool CanDrain()
    {
        return cap != null && cap.valve > 0f && cap.Tank.F.GetAmount() > 0f && transform.position.y < cap.transform.position.y;
    }
    public void JustDrain(float _value)
    {
        if (_value <= 0f)
            return;
        cap.Tank.F.ChangeWithoutMix(-mainscript.M.pourSpeed * cap.flowA * cap.valve * _value * Time.deltaTime);
        cap.Tank.Upd(false);
    }
    public void Store(int _slot)
    {
        CoilingUp();
    }
    public void UnStore()
    {
    }
}
