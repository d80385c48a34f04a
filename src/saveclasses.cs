/*
 * Data classes for a save: player state, one record per placed prefab with an optional sub-record
 * for each component it carries, and road data. They are marked Serializable so Unity-style
 * serializers can write their public fields. Only save_prefab and save_usablescript contain code.
 * save_usablescript copies four control values to and from a live usablescript.
 */
using UnityEngine;

[System.Serializable]
public class save_player
{
    public float posX, posY, posZ;
    public float FxRot, FyRot, rotY;
    public float hp, food, water, shit, toDrink, toEat, toHp, toShit;
    public float duck, sleep,hearing,earRinging,earRingingTarget,earRingDir;
    public float[] bladderFluidAmounts;
    public int[] bladderFluidTypes;
    public bool sit;
    public int selectedInventory,sitMainObj,sitSeatIndex;
    public bool heldItem,heldItemRightHand;
    public int heldItemID;
}

[System.Serializable]
public class save_prefab
{
    /// <summary>
    /// The position comes in as doubles and the rotation as floats, and both are written into
    /// transform's fields. This constructor leaves every other sub-record at its default, null for
    /// class fields.
    /// </summary>
    public save_prefab(int _categoryID, int _prefabID, double px, double py, double pz, float rx, float ry, float rz)
    {
        categoryID = _categoryID;
        prefabID = _prefabID;

        transform.pos.x = px;
        transform.pos.y = py;
        transform.pos.z = pz;

        transform.rot.x = rx;
        transform.rot.y = ry;
        transform.rot.z = rz;
    }

    public int categoryID, prefabID;
    public posrot transform;
    public int inIninventory;
    public bool buried;

    public bool isPhyslocked;
    public int phyLockParentID, phyLockID;

    public save_partcondition[] partconditions;
    public save_ammo ammo;
    public save_weapon weapon;
    public save_tankscript[] tanks;
    public save_tankcapscript[] tankcapscripts;
    public save_partslotscript[] partslotscripts;
    public save_usablescript[] usable;
    public save_radioscript radio;
    public save_meterscript meter;
    public save_carscript car;
    public save_engine engine;
    public save_flashlightscrip flashlight;
    public save_attachable attachable;
    public save_nyulscript nyul;
    public save_ragdollpos ragdollpos;
    public save_busdoors busdoorscript;
    public save_color[] colors;
    public save_slideOnCollider slideOnCollider;
    public save_rendszam rendszam;
    public save_randomType[] randoms;
    public save_door_rot[] door_rots;
    public save_ginlamp ginlamp;
    public save_wear wear;
    public save_food food;
    public save_outfit outfit;
    public save_randomScale[] randomScales;
    public save_newai newai;
    public save_painting painting;
    public save_interiorLight[] interiorLights;
}

[System.Serializable]
public class roadclass
{
    public double posX, posY, posZ;
    public roadbonerot[] rots;
    public coord[] coords;
}

[System.Serializable]
public class save_partcondition
{
    public int state,state2,state3;
    public float[]color;
    public int slectedRandomTipus;
}

[System.Serializable]
public class save_ammo
{
    public int type;
    public int count;
    public bool floatOrInt;
    public float fammo;
}

[System.Serializable]
public class save_weapon
{
    public save_bbgun bbgun;
    public save_revolver revolver;
    public float FRValue;
    public bool hasMag;
}

[System.Serializable]
public class save_bbgun
{
    public int power;
}

[System.Serializable]
public class save_revolver
{
    public bool[] bullets;
    public int CylinderRotation;
}

[System.Serializable]
public class save_tankscript
{
    public float[] amount;
    public int[] type;
}

[System.Serializable]
public class save_tankcapscript
{
    public float valve;
}

[System.Serializable]
public class save_partslotscript
{
    public bool hasPart;
    public int partID;
}

[System.Serializable]
public class save_usablescript
{
    public float xRot, yRot, slideValue;
    public int currentTurnState;

    /// <summary>
    /// Both constructors take all four values through Refresh: one from a live component, the other
    /// by copying another save record.
    /// </summary>
    public save_usablescript(usablescript _u)
    {
        Refresh(_u);
    }

    public save_usablescript(save_usablescript _u)
    {
        Refresh(_u);
    }

    /// <summary>
    /// The Refresh overloads all end in the four-value version, which returns this so a call can be
    /// chained onto construction or assignment.
    /// </summary>
    public save_usablescript Refresh(usablescript _u)
    {
        return Refresh(_u.xRot, _u.yRot, _u.slideValue,_u.currentTurnState);
    }

    public save_usablescript Refresh(save_usablescript _u)
    {
        return Refresh(_u.xRot, _u.yRot, _u.slideValue, _u.currentTurnState);
    }

    public save_usablescript Refresh(float _xrot, float _yrot, float _slideValue, int _currentTurnState)
    {
        xRot = _xrot;
        yRot = _yrot;
        slideValue = _slideValue;
        currentTurnState = _currentTurnState;

        return this;
    }

    /// <summary>
    /// Pushes the stored values back onto the live component through the component's own Refresh.
    /// </summary>
    public void SetTosave(usablescript _u)
    {
        _u.Refresh(slideValue, xRot, yRot,currentTurnState);
    }
}

[System.Serializable]
public class save_radioscript
{
    public bool ON;
    public float volume, teker;
    public bool amfm;
}

[System.Serializable]
public class save_meterscript
{
    /// <summary>
    /// Pairs a string key with a float value. The two arrays below hold such pairs.
    /// </summary>
    [System.Serializable]
    public class save_meter
    {
        public string tipus;
        public float value;
    }

    public save_meter[] mutatok, szamlapok;
}

[System.Serializable]
public class save_carscript
{
    public float steer, distance;
    public bool ignition;
    public int lampak;
    public float handbrake;
    public bool bhandbrake;
    public int gear;
    public bool blood;
}

[System.Serializable]
public class save_engine
{
    public float rpm, temp;
}

[System.Serializable]
public class save_flashlightscrip
{
    public bool ON;
    public bool[] broken;
}

[System.Serializable]
public class save_attachable
{
    public bool attached;
    public int attachedID;

    public bool hasColliderOrTarget;
    public bool colliderOrTarget;
    public int colliderOrTargetID;

    public float[] pos;
}

[System.Serializable]
public class save_nyulscript
{
    public bool alive;
    public float size, hp;
    public bool hasEars, hasEyes;
}

[System.Serializable]
public class save_ragdollpos
{
    public fposrot[] childs;
}
