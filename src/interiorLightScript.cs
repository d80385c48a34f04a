/*
 * Holds interior-light data along with switches, lamp renderers, on and off lamp materials and
 * light objects; save_interiorLight carries a serializable state value.
 */
using System;
using UnityEngine;

public class interiorLightScript : MonoBehaviour
{
	public save_interiorLight data;

	public usablescript[] ISwitches;

	public Material ILampOn;

	public Material ILampOff;

	public Renderer[] ILamp;

	public GameObject[] ILight;

	public void RefreshInteriorLight()
	{
		GameObject[] iLight = ILight;
		foreach (GameObject gameObject in iLight)
		{
		}
		Renderer[] iLamp = ILamp;
		foreach (Renderer renderer in iLamp)
		{
		}
	}
}

[Serializable]
public class save_interiorLight
{
    public int state;

	/// <summary>
	/// Copies the state value from _s; a null _s throws a NullReferenceException.
	/// </summary>
	public void Refresh(save_interiorLight _s)
	{
		state = _s.state;
	}
}
