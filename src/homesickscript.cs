/*
 * Keeps a list of home positions along a generated road, stored relative to the road's world
 * origin and starting with an entry at zero offset. FStart records the first home's transform and
 * starts two coroutines. One reads the save ID after 0.1 s, and the other calls DoCheckClosest
 * every second while the component is enabled. GenerateHome appends further homes and moves the
 * next spawn distance forward by dist.
 */
using System.Collections.Generic;
using UnityEngine;


public class homesickscript : MonoBehaviour
{
    public float dist;
    public float nextDist;
    public List<posrot> homeCoords;
    public posrot startPosRot;
    private void Awake()
    {
        nextDist = dist;
    }
    public Transform FirstHome;
    public tosaveitemscript tosave;
    public int ID;
    public roadGenScript Road;

    public doublecoord prevPos;

    public bool gotId;

    public Transform MoveTo;

    public void FStart()
    {
        Debug.Log("homesickscript FStart()");
        startPosRot.pos.x = FirstHome.position.x;
        // Y is stored minus the road origin's Y, making it relative to the world2 coordinate.
        startPosRot.pos.y = FirstHome.position.y- Road.world2.coord.y;
        startPosRot.pos.z = FirstHome.position.z;
        startPosRot.rot.x = FirstHome.eulerAngles.x;
        startPosRot.rot.y = FirstHome.eulerAngles.y;
        startPosRot.rot.z = FirstHome.eulerAngles.z;
        prevPos.x = startPosRot.pos.x;
        prevPos.y = startPosRot.pos.y;
        prevPos.z = startPosRot.pos.z;
        posrot pr = default(posrot);
        pr.pos.x = 0;
        pr.pos.y = 0;
        pr.pos.z = 0;
        pr.rot.y = 0;
        // The zero entry at index 0 stands for the first home itself.
        homeCoords.Insert(0, pr);
        StartCoroutine(IDSet());
        StartCoroutine(CheckClosest());
    }
    System.Collections.IEnumerator IDSet()
    {
        // A real-time wait, so time scale does not delay it.
        yield return new WaitForSecondsRealtime(0.1f);
        tosave = FirstHome.GetComponent<tosaveitemscript>();
        ID = tosave.idInSave;
        gotId = true;
    }
    public void GenerateHome(double x, double y, double z, float r)
    {
        nextDist += dist;
        posrot pr = default(posrot);
        pr.pos.x = x;
        pr.pos.y = y;
        pr.pos.z = z;
        pr.rot.y = r;
        homeCoords.Add(pr);
    }
    System.Collections.IEnumerator CheckClosest()
    {
        while (enabled)
        {
            yield return new WaitForSeconds(1f);
            DoCheckClosest();
        }
    }
    public void DoCheckClosest()
    {
        double closest = double.MaxValue;
        int i;
        int index = -1;
        double r;
        Vector3 pos;
        doublecoord newpos;
        for (i = 0; i < homeCoords.Count; i++)
        {
            // Squared horizontal distance, in X and Z only, from the player to each home, where
            // each home's position is its offset added to the road origin.
            r = (mainscript.M.player.transform.position.x - (Road.world2.coord.x + homeCoords[i].pos.x)) * (mainscript.M.player.transform.position.x - (Road.world2.coord.x + homeCoords[i].pos.x)) + (mainscript.M.player.transform.position.z - (Road.world2.coord.z + homeCoords[i].pos.z)) * (mainscript.M.player.transform.position.z - (Road.world2.coord.z + homeCoords[i].pos.z));
            if (r < closest)
            {
                closest = r;
                index = i;
            }
            else if (r > closest)
            {
                // The scan stops at the first home farther than the best so far, so it finds the
                // first local minimum: squared distances 9, 4, 6, 1 give index 1.
                break;
            }
        }
        if (index != -1)
        {
            pos = new Vector3((float)startPosRot.pos.x, (float)startPosRot.pos.y, (float)startPosRot.pos.z);
            // The first home's stored position is rotated about Y by the chosen home's angle, then
            // added to that home's world position.
            pos=Quaternion.Euler(0, (float)homeCoords[index].rot.y, 0)* pos;
            newpos = default(doublecoord);
            newpos.x = Road.world2.coord.x + homeCoords[index].pos.x + pos.x;
            newpos.y = Road.world2.coord.y + homeCoords[index].pos.y + pos.y;
            newpos.z = Road.world2.coord.z + homeCoords[index].pos.z + pos.z;
        }
    }
}
