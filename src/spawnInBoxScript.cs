/*
 * Chooses one item for a container by weighted random choice in FStart, then instantiates it in
 * Spawn. Spawning happens at once when spawnBeforeOpen is set, otherwise on the first Opened call.
 * When the item's massScript allows it, several copies are spawned.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class spawnInBoxScript : MonoBehaviour
{
	[Serializable]
	public class boxspawnclass
	{
		public bool itemNameInsteadOfCategory;

		public string category;

		public float chance;
	}

	public bool disableSpawn;

	public boxspawnclass[] spawn;

	public mountStuff mount;

	public Transform spawnPos;

	public bool spawnBeforeOpen;

	private float r;

	private int ri;

	public bool spawned;

	public bool opened;

	private float maxChance;

	private GameObject go;

	public GameObject spawnObj;

	private Vector3 pos;

	private int spawnedcount;

	private int currentCount;

	public void FStart()
	{
		if (disableSpawn)
		{
			return;
		}
		maxChance = 0f;
		// Overwrites each chance with the running total, e.g. 2, 3, 5 become 2, 5, 10. r is drawn
		// from 0..10, and r = 4 picks the second entry.
		for (int i = 0; i < spawn.Length; i++)
		{
			maxChance += spawn[i].chance;
			spawn[i].chance = maxChance;
		}
		r = Random.Range(0f, maxChance);
		for (int j = 0; j < spawn.Length; j++)
		{
			if (r < spawn[j].chance)
			{
				ri = newRandomStuffSpawnScript.SelectItem(spawn[j].category, spawn[j].itemNameInsteadOfCategory);
				spawnObj = itemdatabase.d.ReturnItem(0, ri);
				break;
			}
		}
		if (spawnBeforeOpen)
		{
			Spawn();
		}
	}

	public void Spawn()
	{
		// spawned blocks repeated spawning, and a null spawnObj means nothing was chosen.
		if (disableSpawn || spawned || null == spawnObj)
		{
			return;
		}
		if (null == spawnPos)
		{
			spawnPos = base.transform;
		}
		spawnedcount = 0;
		currentCount = 1;
		do
		{
			pos = spawnPos.position;
			// Copies after the first are offset randomly by up to 0.15 × the spawn point's x
			// scale.
			if (spawnedcount > 0)
			{
				pos += Random.onUnitSphere * spawnPos.localScale.x * 0.15f;
			}
			go = UnityEngine.Object.Instantiate(spawnObj, pos, spawnPos.rotation);
			massScript mass = go.GetComponent<massScript>();
			if (null != mass && spawnedcount == 0 && mass.maxCountIfSpawnedInBox > 0)
			{
				// The count is decided by the first instance only; the int Range excludes its max,
				// so the result is 1..maxCountIfSpawnedInBox.
				currentCount = Random.Range(1, mass.maxCountIfSpawnedInBox + 1);
			}
			tosaveitemscript save = go.GetComponent<tosaveitemscript>();
			pickupable pickup = go.GetComponent<pickupable>();
			if (null != pickup)
			{
				pickup.cantPickupWhileMount = true;
			}
			if (null != save)
			{
				save.FStart();
				save.RandomSpawned();
			}
			pos = Random.onUnitSphere;
			spawnedcount++;
		}
		while (spawnedcount < currentCount);
		if (null != mount)
		{
			// After spawning, the mount is started, frozen with a prescan and then disabled.
			mount.FStart();
			mount.QuickFreeze(_prescan: true);
			mount.enabled = false;
		}
		spawned = true;
	}

	public void Opened()
	{
		if (!opened)
		{
			Spawn();
			opened = true;
		}
	}
}
