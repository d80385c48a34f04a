using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps only the items near the important objects alive: every checkInterval seconds the saved
/// far items of the nearby chunks that came within ItemSpawnDist are spawned and loaded, and live
/// items farther than ItemSpawnDist * removeMultiplier are destroyed (their OnDestroy stores them in
/// farStuff). On a loaded game the items saved near the player are spawned at start.
/// </summary>
public class itemPlaceRemoveScript : MonoBehaviour
{
    public static float checkInterval = 1f;
    public savedatascript save;
    public float removeMultiplier = 1.5f;
    // Items checked in the last pass.
    public int db;

    public void FStart()
    {
        if (save == null)
            save = savedatascript.d;
        if (mainscript.M.load)
        {
            List<int> keys = new List<int>(save.data.nearStuff.Keys);
            foreach (int key in keys)
                if (!save.toSaveStuff.ContainsKey(key))
                    save.LoadStuff(save.InitAfterSpawn(save.SpawnItem(save.data.nearStuff[key], key), key), save.data.nearStuff[key], key);
            save.data.nearStuff.Clear();
        }
        StartCoroutine(Check());
    }

    IEnumerator Check()
    {
        while (enabled)
        {
            if (mainscript.M.isServerOrNoMulti())
                DoCheck();
            // in multiplayer the host's items and the ones claimed here send their positions
            if (mainscript.M.multi)
                foreach (tosaveitemscript t in new List<tosaveitemscript>(save.toSaveStuff.Values))
                    if (t != null) t.MultiUpd();
            yield return new WaitForSeconds(checkInterval);
        }
    }

    public void DoCheck()
    {
        db = 0;
        float dist = mainscript.M.DDS.ItemSpawnDist;
        TerrainGenerationSettings tgs = TerrainGenerationSettings.staticReference;
        // far -> near: the chunk under each important object and its eight neighbours
        HashSet<doublecoord2> chunks = new HashSet<doublecoord2>();
        tgs.CheckImportantObjsNull();
        foreach (ImportantObj o in tgs.importantObjs)
        {
            doublecoord2 c = savedatascript.SnapChunkPos(o.T.position.x, o.T.position.z);
            for (int x = -1; x <= 1; x++)
                for (int z = -1; z <= 1; z++)
                    chunks.Add(new doublecoord2 { x = c.x + x * savedatascript.itemChunkSize, y = c.y + z * savedatascript.itemChunkSize });
        }
        foreach (doublecoord2 c in chunks)
        {
            if (!save.itemChunks.ContainsKey(c))
                continue;
            foreach (int key in new List<int>(save.itemChunks[c]))
            {
                if (!save.data.farStuff.ContainsKey(key) || save.toSaveStuff.ContainsKey(key))
                    continue;
                db++;
                save_prefab v = save.data.farStuff[key];
                Vector3 pos = new Vector3((float)(mainscript.M.mainWorld.coord.x + v.transform.pos.x), (float)(mainscript.M.mainWorld.coord.y + v.transform.pos.y), (float)(mainscript.M.mainWorld.coord.z + v.transform.pos.z));
                if (tgs.CheckImportatntObjsClosest(pos) < dist)
                {
                    save.LoadStuff(save.InitAfterSpawn(save.SpawnItem(v, key), key), v, key);
                    save.itemChunks[c].Remove(key);
                }
            }
        }
        // near -> far; a live item has no far entry (parts spawned with their car included)
        foreach (KeyValuePair<int, tosaveitemscript> item in new List<KeyValuePair<int, tosaveitemscript>>(save.toSaveStuff))
        {
            save.data.farStuff.Remove(item.Key);
            tosaveitemscript t = item.Value;
            if (t == null || !t.HasNoAttachment() || (t.P != null && (t.P.pickedUp || t.P.inIninventory > 0)))
                continue;
            db++;
            if (tgs.CheckImportatntObjsClosest(t.useThisForDistance.position) > dist * removeMultiplier)
                Destroy(t.gameObject);
        }
    }
}
