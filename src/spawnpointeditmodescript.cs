/*
 * In edit mode, showObjs and hideObjs act as one-shot buttons that instantiate prefab as a child
 * preview or destroy it. SpawnItem destroys any earlier preview first, so at most one tracked
 * preview exists.
 */
using UnityEngine;

[ExecuteInEditMode]
public class spawnpointeditmodescript : MonoBehaviour
{
	public GameObject prefab;

	private GameObject instantiated;

	public bool showObjs;

	public bool hideObjs;

	private void Update()
	{
		if (!Application.isPlaying)
		{
			if (showObjs)
			{
				showObjs = false;
				SpawnItem();
			}
			if (hideObjs)
			{
				hideObjs = false;
				DestroyItem();
			}
		}
	}

	public void SpawnItem()
	{
		DestroyItem();
		if (prefab != null)
		{
			instantiated = UnityEngine.Object.Instantiate(prefab, base.transform.position, base.transform.rotation, base.transform);
		}
	}

	public void DestroyItem()
	{
		if (instantiated != null)
		{
			UnityEngine.Object.DestroyImmediate(instantiated);
		}
	}
}
