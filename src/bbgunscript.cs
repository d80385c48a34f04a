/*
 * Keeps a charge counter and a loaded-ammo display for a gun. Felhuzva adds charge up to maxPower,
 * Shot spends charge and, if rounds remain, optionally one round, and Reload moves ammo between
 * the weapon and an ammo item. After each of these, Refresh shows one bullet object per loaded
 * round.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using NAudio.Wave;

public class bbgunscript : MonoBehaviour
{
    public weaponscript w;
    public int power;
    public int powerGain;
    public int maxPower;
    public int ammoGain;
    public bool dontUsePower;
    public GameObject[] bullet;

    public bool HasPower()
    {
        return power > 0 || dontUsePower;
    }
    public void Felhuzva()
    {
        power = Mathf.Clamp(power + powerGain, 0, maxPower);
    }

    public void Reload(ammoscript _ammo, bool unload)
    {
        // When unloading, the ammo item reloads from the weapon's ammo; otherwise the weapon's
        // ammo reloads from the item.
        if (unload)
        {
            if (_ammo != null)
            {
                if (_ammo.CanReload(w.ammo))
                {
                    _ammo.Reload(w.ammo, ammoGain);
                }
            }
        }
        else
        {
            if (w.ammo.CanReload(_ammo))
            {
                w.ammo.Reload(_ammo, ammoGain);
            }
        }
        Refresh();
    }
    public void Refresh()
    {
        if (bullet != null &&bullet.Length>0)
        {
            for (int a = 0; a < bullet.Length; a++)
            {
                // Bullet a stays visible while the ammo count exceeds a, so 3 rounds show bullets
                // 0 to 2.
                bullet[a].SetActive(w.ammo.GetAmmo()>a);
            }
        }
    }
    /// <summary>
    /// Charge is spent even when the magazine is empty, so a dry shot still costs power. The result
    /// is true only when charge and at least one round were present.
    /// </summary>
    public bool Shot(int _shotCount, int _s, bool _useAmmo)
    {
        if (HasPower())
        {
            if (!dontUsePower)
            {
                power--;
            }
            if (w.ammo.GetAmmo() > 0)
            {
                if (_useAmmo)
                { 
                    w.ammo.Decrease(1,true); 
                }
                Refresh();
                return true;
            }
        }
        Refresh();
        return false;
    }
}
