using UnityEngine;

/// <summary>
/// Rounds (or an amount, when floatOrInt) of one ammo type held by a box, a magazine or a weapon.
/// X.Reload(Y) moves ammo out of Y into X.
/// </summary>
public class ammoscript : MonoBehaviour
{
    public weaponscript w;
    public mainscript.ammoType tipus;
    public bool floatOrInt;
    public float max;
    public float ammoRmin;
    public float ammoRmax;
    public bool isMag;
    public bool canPour;
    public float pourTime;
    public bool noPerShow;
    public bool hideLookAtCount;
    public bool hideLookAtCountInInventory;
    public tosaveitemscript tosave;
    [SerializeField] int iammo;
    [SerializeField] float fammo;

    void Awake()
    {
        if (w == null)
            w = GetComponent<weaponscript>();
    }

    public float GetAmmo()
    {
        return floatOrInt ? fammo : iammo;
    }
    public int GetIntAmmo()
    {
        return iammo;
    }
    public float GetFloatAmmo()
    {
        return fammo;
    }
    public void SetIntAmmo(int _a)
    {
        iammo = _a;
    }
    public void SetFloatAmmo(float _a)
    {
        fammo = _a;
    }

    public void Decrease(float _amount, bool _send)
    {
        if (floatOrInt)
            fammo = Mathf.Max(0f, fammo - _amount);
        else
            iammo = Mathf.Max(0, iammo - (int)_amount);
        if (_send && mainscript.M.multi)
            SendAmmoMulti();
    }

    /// <summary>
    /// Same type, room left here, some left there. Rounds never come straight out of a magazine
    /// gun: it is emptied by taking its magazine out.
    /// </summary>
    public bool CanReload(ammoscript _from)
    {
        return _from != null && _from != this && _from.tipus == tipus && _from.GetAmmo() > 0f && GetAmmo() < max
            && (_from.w == null || _from.w.geppityu == null);
    }

    /// <summary>Pourable ammo moves one unit at a time, other ammo as much as fits.</summary>
    public void Reload(ammoscript _from)
    {
        Reload(_from, canPour ? 1 : Mathf.CeilToInt(max));
    }

    public void Reload(ammoscript _from, int _amount)
    {
        float a = Mathf.Min(_amount, _from.GetAmmo(), max - GetAmmo());
        if (!floatOrInt)
            a = Mathf.Floor(a);
        if (a <= 0f)
            return;
        if (floatOrInt)
            fammo += a;
        else
            iammo += (int)a;
        _from.Decrease(a, true);
        if (mainscript.M.multi)
            SendAmmoMulti();
    }

    public void SendAmmoMulti()
    {
        if (tosave != null)
            sns.s.SAmmo(tosave.idInSave, iammo, fammo);
    }

    public void UpdAmmoFromMulti(int _iammo, float _fammo)
    {
        iammo = _iammo;
        fammo = _fammo;
        if (w != null)
            w.Refresh(false);
    }
}
