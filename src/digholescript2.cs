/*
 * Turns the first four vertices of this object's mesh into four corner points, stored relative to
 * mainscript.M.mainWorld.coord, and registers the object in mainscript.M.holes. Refresh does this
 * work on Start unless notAtStart is set, and it can be called again later; OnDestroy removes the
 * entry. The corners are split into the two with the smallest x (bal1, bal2) and the two with the
 * largest x (jobb1, jobb2). Each pair is ordered so that its first point has the larger z.
 */
using System.Collections.Generic;
using UnityEngine;
public class digholescript2 : MonoBehaviour
{
    public bool notAtStart;
    public doublecoord[] V;
    public doublecoord bal1;
    public doublecoord bal2;
    public doublecoord jobb1;
    public doublecoord jobb2;
    public doublecoord pos;
    Vector3[] VV;
    doublecoord sv;
    void Start()
    {
        if (!notAtStart)
        {
            Refresh();
        }
    }
    void OnDestroy()
    {
        if (mainscript.M.holes.Contains(this))
        {
            mainscript.M.holes.Remove(this);
        }
    }
    /// <summary>
    /// Exact component-wise equality, used to skip the point already chosen when picking the second
    /// point of a pair.
    /// </summary>
    public bool CompareDoubleCoord(doublecoord a,doublecoord b)
    {
        if (a.x != b.x)
        {
            return false;
        }
        if (a.y != b.y)
        {
            return false;
        }
        if (a.z != b.z)
        {
            return false;
        }
        return true;
    }
    public void Refresh()
    {
        V = new doublecoord[4];
        GetComponent<MeshRenderer>().enabled = false;
        // The mesh needs at least four vertices, because V takes VV[0] to VV[3].
        VV = GetComponent<MeshFilter>().mesh.vertices;
        pos.x = transform.position.x - mainscript.M.mainWorld.coord.x;
        pos.y = transform.position.y - mainscript.M.mainWorld.coord.y;
        pos.z = transform.position.z - mainscript.M.mainWorld.coord.z;
        for (int i = 0; i < VV.Length; i++)
        {
            // Only x and z are scaled; y keeps the mesh's unscaled value.
            VV[i].x *= transform.localScale.x;
            VV[i].z *= transform.localScale.z;
        }
        for (int i = 0; i < VV.Length; i++)
        {
            VV[i] = transform.rotation * VV[i];
        }
        for (int i = 0; i < V.Length; i++)
        {
            V[i].x = VV[i].x;
            V[i].y = VV[i].y;
            V[i].z = VV[i].z;
        }
        double temp = double.MaxValue;
        for (int i = 0; i < V.Length; i++)
        {
            if (V[i].x < temp)
            {
                temp = V[i].x;
                bal1 = V[i];
            }
        }
        temp = double.MaxValue;
        // The strict comparison keeps the first vertex on a tie. For a quad with x values -0.5,
        // -0.5, 0.5, 0.5, bal1 is the first -0.5 vertex and bal2 is the other, found by skipping
        // bal1 by value.
        for (int i = 0; i < V.Length; i++)
        {
            if (V[i].x < temp && !CompareDoubleCoord(V[i],bal1))
            {
                temp = V[i].x;
                bal2 = V[i];
            }
        }
        temp = double.MinValue;
        for (int i = 0; i < V.Length; i++)
        {
            if (V[i].x > temp)
            {
                temp = V[i].x;
                jobb1 = V[i];
            }
        }
        temp = double.MinValue;
        for (int i = 0; i < V.Length; i++)
        {
            if (V[i].x > temp && !CompareDoubleCoord(V[i],jobb1))
            {
                temp = V[i].x;
                jobb2 = V[i];
            }
        }
        // The swaps put the point with the larger z into bal1, and likewise into jobb1.
        if (bal2.z > bal1.z)
        {
            sv = bal1;
            bal1 = bal2;
            bal2 = sv;
        }
        if (jobb2.z > jobb1.z)
        {
            sv = jobb1;
            jobb1 = jobb2;
            jobb2 = sv;
        }
        bal1.x += pos.x;
        bal1.y += pos.y;
        bal1.z += pos.z;
        bal2.x += pos.x;
        bal2.y += pos.y;
        bal2.z += pos.z;
        jobb1.x += pos.x;
        jobb1.y += pos.y;
        jobb1.z += pos.z;
        jobb2.x += pos.x;
        jobb2.y += pos.y;
        jobb2.z += pos.z;
        if (!mainscript.M.holes.Contains(this))
        {
            mainscript.M.holes.Add(this);
        }
    }
}
