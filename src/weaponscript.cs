using System.Linq;
using UnityEngine;

/// <summary>
/// A gun: its ammo and its kind (air gun, revolver or magazine gun). The shot goes along the gun's
/// forward axis. A break-action gun (letorhetocso) is opened and closed with the look input while
/// reload is held (FRValue 0 closed .. 1 open); closing an opened air gun pumps it.
/// </summary>
public class weaponscript : MonoBehaviour
{
    public ammoscript ammo;
    public bool hasMag;
    public bbgunscript bbgun;
    public revolverScript revolver;
    public geppityuscript geppityu;
    public float FRValue;
    public bool letorhetocso;
    public ls.w Rtext;
    public Sprite weaponCrossHairIcon;
    public Color weaponCrossHairColor;
    public Color weaponCrossHairColorEmpty;
    public float force;
    public AudioClip[] shotSounds;
    public AudioClip[] emptySounds;
    public float volume;
    bool pulled, triggerHeld, opened;
    int shotCount;

    void Awake()
    {
        if (ammo == null)
            ammo = GetComponent<ammoscript>();
    }

    void LateUpdate()
    {
        // Keeps whether the trigger was pulled this frame. A trigger held across frames
        // (PullTrigger called every frame) fires once, and fires again only after a frame with no
        // pull.
        triggerHeld = pulled;
        pulled = false;
    }

    public bool CanShoot()
    {
        // A break-action gun fires only when fully closed.
        return !letorhetocso || FRValue <= 0f;
    }
    public bool HasAmmo()
    {
        // A magazine gun counts as loaded only with its magazine in.
        return ammo.GetAmmo() > 0f && (geppityu == null || hasMag);
    }
    public bool HasPower()
    {
        return bbgun == null || bbgun.HasPower();
    }

    /// <summary>One shot a pull.</summary>
    public void PullTrigger()
    {
        if (CanShoot() && !(triggerHeld || pulled))
        {
            // One index serves both clip arrays, since Sound wraps it by each array's length. It
            // is also sent to other players, so they hear the same clip.
            int s = Random.Range(0, Mathf.Max(shotSounds.Length, emptySounds.Length));
            bool shot = Shot(s, true);
            Sound(shot ? 0 : 1, s);
            if (mainscript.M.multi && ammo.tosave != null)
                sns.s.SWeaponShot(ammo.tosave.idInSave, shot ? 0 : 1, s);
            if (shot)
                Hit();
        }
        pulled = true;
    }

    bool Shot(int _s, bool _useAmmo)
    {
        shotCount++;
        // The first kind present decides the shot; a plain gun spends one ammo.
        if (bbgun != null)
            return bbgun.Shot(shotCount, _s, _useAmmo);
        if (revolver != null)
            return revolver.Shot(shotCount, _s, _useAmmo);
        if (geppityu != null)
            return geppityu.Shot(shotCount, _s, _useAmmo);
        if (ammo.GetAmmo() <= 0f)
            return false;
        if (_useAmmo)
            ammo.Decrease(1f, true);
        return true;
    }

    void Sound(int _soundType, int _s)
    {
        AudioClip[] clips = _soundType == 0 ? shotSounds : emptySounds;
        if (clips.Length > 0)
            mainscript.PlayClipAtPoint(clips[_s % clips.Length], transform.position, volume, true);
    }

    /// <summary>
    /// The nearest collider along the shot that is not the gun's or its holder's takes it:
    /// breakables (creatures too) through breakablescript, food and other players.
    /// </summary>
    void Hit()
    {
        Vector3 dir = transform.forward;
        Transform holder = mainscript.M.player != null ? mainscript.M.player.transform.root : null;
        // This is the nearest hit that belongs to neither the gun nor the local player's root.
        // With no such hit, the default RaycastHit has a null collider.
        RaycastHit hit = Physics.RaycastAll(transform.position, dir).OrderBy(h => h.distance)
            .FirstOrDefault(h => !h.transform.IsChildOf(transform) && (holder == null || !h.transform.IsChildOf(holder)));
        Collider c = hit.collider;
        // A miss draws the shot 1000 units along the barrel.
        mainscript.M.Shoot(transform.position, dir, c != null ? hit.point : transform.position + dir * 1000f);
        if (c == null)
            return;
        breakchilds bc = c.GetComponent<breakchilds>();
        breakablescript b = c.GetComponentInParent<breakablescript>();
        // Only one breaker takes the hit: a breakchilds on the collider itself wins over a
        // breakablescript above it.
        if (bc != null)
            bc.TryBreakShoot(force, dir);
        else if (b != null)
            b.TryBreakShoot(force, dir);
        ediblescript e = c.GetComponentInParent<ediblescript>();
        if (e != null)
            e.Shot(false);
        mpplayerscript mp = c.GetComponentInParent<mpplayerscript>();
        if (mp != null)
            sns.s.SDmgPlayer(mp, force);
        int d = mainscript.GetDecal(c);
        // The decal sits 0.01 off the surface, facing into it, and is parented to the hit collider
        // so it moves with it.
        if (d < mainscript.M.ShootDecals.Length && mainscript.M.ShootDecals[d] != null)
            Instantiate(mainscript.M.ShootDecals[d], hit.point + hit.normal * 0.01f, Quaternion.LookRotation(-hit.normal), c.transform);
    }

    /// <summary>A shot heard from another player: its sound and the gun's own motion.</summary>
    public void RShot(int _soundType, int _sound)
    {
        // No ammo is spent for another player's shot.
        Shot(_sound, false);
        Sound(_soundType, _sound);
    }

    public void RWheel(float r)
    {
        if (revolver != null)
            revolver.RWheel(r);
    }

    public bool CanReload(ammoscript _ammo)
    {
        // Needs the same tipus and a different, non-empty ammo; a break-action gun must also be
        // fully open.
        if (_ammo == null || _ammo == ammo || _ammo.tipus != ammo.tipus || _ammo.GetAmmo() <= 0f || (letorhetocso && FRValue < 1f))
            return false;
        if (geppityu != null)
            return _ammo.isMag;
        return ammo.CanReload(_ammo);
    }

    /// <summary>A magazine gun is emptied only by taking its magazine out.</summary>
    public bool CanUnload(ammoscript _ammo)
    {
        return _ammo != null && geppityu == null && ammo.GetAmmo() > 0f && (!letorhetocso || FRValue >= 1f);
    }

    public void Reload(ammoscript _ammo)
    {
        Reload(_ammo, false);
    }

    public void Reload(ammoscript _ammo, bool unload)
    {
        if (bbgun != null)
            bbgun.Reload(_ammo, unload);
        else if (revolver != null)
            revolver.Reload(_ammo, unload);
        else if (geppityu != null)
            geppityu.Reload(_ammo, unload);
        else if (!unload)
            ammo.Reload(_ammo);
        else if (_ammo != null)
            _ammo.Reload(ammo);
        Refresh(true);
    }

    /// <summary>
    /// Moves the barrel by the look input (right or down opens). Equal inputs leave it where it is,
    /// as when a save is loaded.
    /// </summary>
    public void Csoletores(float x, float y)
    {
        float prev = FRValue;
        // A net input of 45 swings the barrel all the way; for example, x = 9, y = 0 opens it by
        // 0.2.
        FRValue = Mathf.Clamp01(FRValue + (x - y) / 45f);
        if (FRValue >= 1f)
            opened = true;
        // Pumps only after a full swing, fully open and then fully closed; partial swings do
        // nothing.
        if (opened && FRValue <= 0f)
        {
            opened = false;
            if (bbgun != null)
                bbgun.Felhuzva();
        }
        if (prev != FRValue)
            Refresh(true);
    }

    public void Refresh(bool send)
    {
        if (bbgun != null)
            bbgun.Refresh();
        if (revolver != null && revolver.bullets != null)
            revolver.Refresh();
        if (geppityu != null)
            geppityu.Refresh();
        if (send && mainscript.M.multi)
            SWeapon();
    }

    public void SWeapon()
    {
        int bullets = 0;
        if (revolver != null && revolver.bullets != null)
            for (int i = 0; i < revolver.bullets.Length; i++)
                if (revolver.bullets[i])
                    bullets |= 1 << i;
        if (ammo.tosave != null)
            sns.s.SWeapon(ammo.tosave.idInSave, FRValue > 0f, FRValue, hasMag, bbgun != null ? bbgun.power : 0, bullets, revolver != null ? revolver.CylinderRotated : 0);
    }

    public void UpdFromMulti(bool _nowReloading, float _fr, bool _hasmag, int _bbgunPower, int _revolverBullets, int _cylinderRotated)
    {
        FRValue = _fr;
        hasMag = _hasmag;
        if (bbgun != null)
            bbgun.power = _bbgunPower;
        if (revolver != null)
        {
            for (int i = 0; i < revolver.bullets.Length; i++)
                revolver.bullets[i] = (_revolverBullets & (1 << i)) != 0;
            revolver.RotateTo(_cylinderRotated);
        }
        // No send, so an update from the network is not echoed back.
        Refresh(false);
    }
}
