/*
 * Keeps an object's position consistent when the scene is shifted, and rescues it when it falls
 * below the terrain. Start registers the component in mainscript's lists, which call Visszarakas
 * to shift it or UnderMap to check it; OnDestroy removes it again.
 */
using System.Collections.Generic;
using UnityEngine;

public class visszarako : MonoBehaviour
{
    public bool dontlookUnderMap;
    public bool importantUnderMapLook;
    public Vector3 importantRayPos;
    public bool rb;
    public bool onlyY;
    public bool moveWhenParented;
    public bool terrain;
    public bool noWarp;
    public bool world;
    public bool dont;
    public Rigidbody RB;
    public doublecoord coord;
    void Start()
    {
        if (!dontlookUnderMap)
            mainscript.M.lookUnderMap.Add(this);
        if (importantUnderMapLook)
        {
            mainscript.M.importantLookUnderMap.Add(this);
        }
        // A child of another visszarako moves with its parent's transform, so it does not also
        // move itself.
        if (transform.parent != null)
            if (transform.parent.GetComponent<visszarako>() != null)
                moveWhenParented = false;
        mainscript.M.visszarakni.Add(this);
        if (rb && RB == null && GetComponent<Rigidbody>() != null)
            RB = GetComponent<Rigidbody>();
    }
    /// <summary>
    /// world objects track the shift in coord. The transform is moved unless the shift is a warp on
    /// a terrain object. When it is moved, the overload adds dir to coord instead.
    /// </summary>
    public void Visszarakas(Vector3 dir, bool warp)
    {
        if (world && ((warp && terrain) || dont))
        {
            coord.x += dir.x;
            coord.y += dir.y;
            coord.z += dir.z;
        }
        // Both the non-warp case and the non-terrain case reach the overload, which does its own
        // coord update for world objects.
        if (!warp || !terrain)
        {
            if (!dont)
                Visszarakas(dir);
        }
    }
    public void Visszarakas(Vector3 dir)
    {
        if (world)
        {
            coord.x += dir.x;
            coord.y += dir.y;
            coord.z += dir.z;
        }
        if (transform.parent == null || moveWhenParented)
        {
            if (!dont)
            {
                if (onlyY)
                {
                    // Keeps only the vertical part of the shift, e.g. (3, 2, 1) becomes (0, 2, 0).
                    dir = Vector3.Project(dir, Vector3.up);
                }
                transform.position += dir;
            }
        }
    }
    public void UnderMap()
    {
        if (transform.parent == null || moveWhenParented)
        {

            if (!dont)
            {
                Vector3 pos = transform.position;
                Vector3 fogy = new Vector3(pos.x, TerrainGenerator.TG.GetTerrainHeightWorld(new Vector2(pos.x, pos.z), true, true, true), pos.z);

                // The rescued object is placed 5 units above the terrain height plus
                // mainWorld.coord.y; a player controller also gets godModeTillGrounded.
                if (isUnderMap())
                {
                    fpscontroller c = GetComponent<fpscontroller>();
                    if (c != null)
                    {
                        c.godModeTillGrounded = true;
                    }
                    transform.position = new Vector3(fogy.x, (float)(mainscript.M.mainWorld.coord.y + fogy.y) + 5, fogy.z);
                }
            }
        }
    }

    public bool isUnderMap()
    {
        Vector3 pos = transform.position;
        Vector3 fogy = new Vector3(pos.x, TerrainGenerator.TG.GetTerrainHeightWorld(new Vector2(pos.x, pos.z), true, true, true), pos.z);

        // Counts as under the map only when more than 2 units below the terrain height and a
        // downward ray from the offset point hits nothing on UnderMapSensLayerMask.
        if (transform.position.y < fogy.y - 2)
        {
            if (!Physics.Raycast(pos + transform.TransformDirection(importantRayPos), Vector3.down, Mathf.Infinity, mainscript.M.UnderMapSensLayerMask))
            {
                return true;
            }
        }
        return false;
    }

    private void OnDestroy()
    {
        // Skips list cleanup while the scene is unloading.
        if (!this.gameObject.scene.isLoaded)
        {
            return;
        }
        if (mainscript.M.visszarakni.Contains(this))
        {
            mainscript.M.visszarakni.Remove(this);
        }
        if (!dontlookUnderMap)
        {
            if (mainscript.M.lookUnderMap.Contains(this))
            {
                mainscript.M.lookUnderMap.Remove(this);
            }
        }
        if (importantUnderMapLook)
        {
            if (mainscript.M.importantLookUnderMap.Contains(this))
            {
                mainscript.M.importantLookUnderMap.Remove(this);
            }
        }
    }
}
