/*
 * Handles a weapon's detachable magazine. Unloading spawns a magazine object that holds the
 * weapon's ammo. Loading swaps ammo counts with the given magazine and may use it up, and Shot
 * spends one round while a magazine is fitted. Refresh shows the magazine mesh only while w.hasMag
 * is set.
 */
using UnityEngine;

public class geppityuscript : MonoBehaviour
{
    public weaponscript w;

    public GameObject mag;

    public Transform magPos;

    public GameObject magPrefab;

    public void Reload(ammoscript _ammo, bool unload)
    {
        // Unloading ignores _ammo, so callers pass null.
        if (unload)
        {
            if (w.hasMag)
            {
                GameObject obj = Object.Instantiate(magPrefab, magPos.position, magPos.rotation);
                obj.GetComponent<tosaveitemscript>().FStart();
                // The spawned magazine receives the weapon's ammo as an integer, and the weapon is
                // emptied.
                obj.GetComponent<ammoscript>().SetIntAmmo((int)w.ammo.GetAmmo());
                w.ammo.SetIntAmmo(0);
            }
            w.hasMag = false;
            Refresh();
        }
        else
        {
            if (_ammo.isMag)
            {
                weaponscript weapon = _ammo.GetComponent<weaponscript>();
                // The magazine belongs to another weapon, so loading goes ahead only if that
                // weapon has one. This weapon ejects its own magazine first, and the other weapon
                // is then marked empty.
                if (weapon != null)
                {
                    if (!weapon.geppityu.w.hasMag)
                    {
                        return;
                    }
                    Reload(null, true);
                    weapon.geppityu.w.hasMag = false;
                    weapon.geppityu.Refresh();
                }
                else
                {
                    pickupable pickup = _ammo.GetComponent<pickupable>();
                    // A magazine held by the player makes this weapon eject its own first; a
                    // magazine lying elsewhere is moved into the magazine slot.
                    if (pickup != null && pickup.pickedUp)
                    {
                        Reload(null, true);
                    }
                    else
                    {
                        _ammo.transform.position = magPos.position;
                        _ammo.transform.rotation = magPos.rotation;
                    }
                }
                // The counts are swapped, so the weapon takes the magazine's ammo and _ammo takes
                // the weapon's previous ammo.
                int ammo = (int)w.ammo.GetAmmo();
                w.ammo.SetIntAmmo(_ammo.GetIntAmmo());
                _ammo.SetIntAmmo(ammo);
                // With no magazine fitted, a loose magazine object is flagged removeFromMemory and
                // destroyed; a magazine from another weapon is never destroyed here.
                if (!w.hasMag && weapon == null)
                {
                    if (_ammo.GetComponent<tosaveitemscript>() != null)
                    {
                        _ammo.GetComponent<tosaveitemscript>().removeFromMemory = true;
                    }
                    Object.Destroy(_ammo.gameObject);
                }
                w.hasMag = true;
            }
            Refresh();
        }
    }

    public void Refresh()
    {
        mag.SetActive(w.hasMag);
    }

    public bool Shot(int _shotCount, int _s, bool _useAmmo)
    {
        // Returns false with no magazine or an empty one; passing false for _useAmmo lets a shot
        // through without spending a round.
        if (w.hasMag && w.ammo.GetAmmo() > 0f)
        {
            if (_useAmmo)
            {
                w.ammo.Decrease(1f, true);
            }
            Refresh();
            return true;
        }
        return false;
    }
}
