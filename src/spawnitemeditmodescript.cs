/*
 * Edit-mode tool whose bool fields act as one-shot buttons: each flag, once set, is cleared and
 * its action runs once. showAll and hideAll spawn or destroy the previews on every child spawn
 * point. convToEmpty turns each child Rigidbody object into an empty spawn point, deleting its
 * children and every component except Transform and the added spawnpointeditmodescript.
 */
using UnityEngine;

[ExecuteInEditMode]
public class spawnitemeditmodescript : MonoBehaviour
{
	public bool showAll;

	public bool hideAll;

	public bool convToEmpty;

	private void Update()
	{
		if (Application.isPlaying)
		{
			return;
		}
		if (showAll)
		{
			showAll = false;
			foreach (spawnpointeditmodescript point in GetComponentsInChildren<spawnpointeditmodescript>())
			{
				point.SpawnItem();
			}
		}
		if (hideAll)
		{
			hideAll = false;
			foreach (spawnpointeditmodescript point in GetComponentsInChildren<spawnpointeditmodescript>())
			{
				point.DestroyItem();
			}
		}
		if (!convToEmpty)
		{
			return;
		}
		convToEmpty = false;
		Rigidbody[] componentsInChildren2 = GetComponentsInChildren<Rigidbody>();
		foreach (Rigidbody rigidbody in componentsInChildren2)
		{
			int childCount = rigidbody.transform.childCount;
			for (int k = 0; k < childCount; k++)
			{
				// Always destroys child 0, because DestroyImmediate shifts the remaining children
				// down.
				UnityEngine.Object.DestroyImmediate(rigidbody.transform.GetChild(0).gameObject);
			}
			spawnpointeditmodescript spawnpointeditmodescript4 = rigidbody.gameObject.AddComponent<spawnpointeditmodescript>();
			rigidbody.transform.localScale = Vector3.one;
			// The Rigidbody itself is in this list and is removed along with the other components.
			Component[] components = rigidbody.GetComponents<Component>();
			foreach (Component component in components)
			{
				if (component != component.transform && component != spawnpointeditmodescript4)
				{
					UnityEngine.Object.DestroyImmediate(component);
				}
			}
		}
	}
}
