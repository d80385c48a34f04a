/*
 * Holds a list of categories, each pairing one mesh with objects that each supply a transform and
 * a material.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class instancedRenderScript : MonoBehaviour
{
	public class obj
    {
		public Transform t;
		public Material m;
	}

	public class category
    {
		public Mesh mesh;
		public List<obj> objs;
	}

	public List<category> cats;

	private void Update()
	{
	}
}
