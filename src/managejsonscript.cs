/*
 * Serializable save records for buildings and assorted objects. Each record holds plain fields
 * that the save system writes out and reads back. save_building.Refresh copies another record into
 * this one, building new arrays and new elements. save_painting and save_newai read state from a
 * live script in their constructors and write it back with SetTosave.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.IO.Compression;

[System.Serializable]
public class save_building
{
    public doublecoord pos;
    public bool itemsSpawned;

    public save_flashlightscrip[] buttons;
    public save_usablescript[] doors;
    public save_tankcapscript[] valves;
    public save_tankscript[] tanks;
    public save_painting[] paintings;

    /// <summary>
    /// Writes into this instance and returns it. pos must already exist, because only its x, y and
    /// z are copied. Every array of _from must be non-null, or reading its Length throws.
    /// </summary>
    public save_building Refresh(save_building _from)
    {
        pos.x = _from.pos.x;
        pos.y = _from.pos.y;
        pos.z = _from.pos.z;
        itemsSpawned = _from.itemsSpawned;
        // Each button gets a new broken array of the same length, filled element by element, so
        // the two records share no button arrays.
        buttons = new save_flashlightscrip[_from.buttons.Length];
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i] = new save_flashlightscrip();
            buttons[i].broken = new bool[_from.buttons[i].broken.Length];
            for (int j = 0; j < buttons[i].broken.Length; j++)
                buttons[i].broken[j] = _from.buttons[i].broken[j];
            buttons[i].ON = _from.buttons[i].ON;
        }

        doors = new save_usablescript[_from.doors.Length];
        for (int i = 0; i < doors.Length; i++)
            doors[i] = new save_usablescript(_from.doors[i]);

        valves = new save_tankcapscript[_from.tanks.Length];
        for (int i = 0; i < valves.Length; i++)
        {
            valves[i] = new save_tankcapscript();
            valves[i].valve = _from.valves[i].valve;
        }

        // Each tank's amount and type arrays are copied separately, each at its own length.
        tanks = new save_tankscript[_from.tanks.Length];
        for (int i = 0; i < tanks.Length; i++)
        {
            tanks[i] = new save_tankscript();
            tanks[i].amount = new float[_from.tanks[i].amount.Length];
            for (int j = 0; j < tanks[i].amount.Length; j++)
                tanks[i].amount[j] = _from.tanks[i].amount[j];

            tanks[i].type = new int[_from.tanks[i].type.Length];
            for (int j = 0; j < tanks[i].type.Length; j++)
                tanks[i].type[j] = _from.tanks[i].type[j];
        }

        paintings = new save_painting[_from.paintings.Length];
        for (int i = 0; i < paintings.Length; i++)
            paintings[i] = new save_painting(_from.paintings[i]);
        return this;
    }
}

[System.Serializable]
public class save_busdoors
{
    public bool[] Bopened;
    public bool[] Bsigned;
}

[System.Serializable]
public class save_color
{
    public float[] c;
}

[System.Serializable]
public class save_slideOnCollider
{
    public bool disabled;
}

[System.Serializable]
public class save_rendszam
{
    public string S;
}

[System.Serializable]
public class save_randomType
{
    public int tipus;
}

[System.Serializable]
public class save_door_rot
{
    public float state;
}

[System.Serializable]
public class save_ginlamp
{
    public float value;
}

[System.Serializable]
public class save_wear
{
    public int player;
}

[System.Serializable]
public class save_food
{
    public bool ateOnce;
    public int index;
    public float hp;
}

[System.Serializable]
public class save_sandstorm
{
    public posrot transform;
    public int prefabid;
    public float life, size, speed, xdir, ydir;
}

[System.Serializable]
public class save_outfit
{
    public int selectedCharacter;
    public save_outfitsegment[] segments;
}

[System.Serializable]
public class save_outfitsegment
{
    public bool enabled;
    public float r, g, b;
}

[System.Serializable]
public class save_randomScale
{
    public float[] x, y, z;
}

[System.Serializable]
public class save_painting
{
    public int index;
    public save_painting(paintingScript _asd)
    {
        // -1 stands for no selection. Example: a selected painting with index 2 saves 2, while an
        // unselected one saves -1 whatever its index holds.
        if (_asd.selected)
            index = _asd.index;
        else
            index = -1;
    }
    public save_painting(save_painting _asd)
    {
        index = _asd.index;
    }
    /// <summary>
    /// Marks the painting selected on load only when the stored index is not -1.
    /// </summary>
    public void SetTosave(ref paintingScript _asd)
    {
        _asd.index = index;
        _asd.selected = index != -1;
        // Refresh runs after both fields are set, so the script applies the restored choice.
        _asd.Refresh();
    }
}

[System.Serializable]
public class save_newai
{
    public bool died, sleeping, first;
    public float health, shootHealth, explosionHealth;
    public save_newai(newAiScript _asd)
    {
        died = _asd.died;
        // The health values come from the script's breakable component, which must therefore be
        // assigned.
        health = _asd.breakable.health;
        shootHealth = _asd.breakable.shootHealth;
        explosionHealth = _asd.breakable.explosionHealth;
        sleeping = _asd.sleeping;
        first = _asd.first;
    }
    public void SetTosave(ref newAiScript _asd)
    {
        _asd.breakable.health = health;
        _asd.breakable.shootHealth = shootHealth;
        _asd.breakable.explosionHealth = explosionHealth;
        _asd.sleeping = sleeping;
        _asd.first = first;
        // Die runs last, after the health values and flags are restored, and only when the saved
        // state was dead.
        if (died)
            _asd.Die(false);
    }
}
