/*
 * A spray can. While held, Fire is called each frame: it opens the valve towards 1, consumes ammo
 * and raycasts to blend the spray colour into a hit partconditionscript, found directly or through
 * pickupable.condition. Update drives particle emission and sound from the valve, and closes the
 * valve towards 0 when Fire was not called since the previous Update. Equipped_CanPaint runs the
 * same raycast from the head as a query only. Start picks a random colour on the server or in
 * single-player when the colorscript is not yet set.
 */
using UnityEngine;

public class sprayscript : MonoBehaviour
{
	public Rigidbody RB;

	public ls.w text;

	public float startSpeed;

	public float amount;

	public Transform hole;

	public float distance;

	public LayerMask lm;

	public float colorLerp;

	public Renderer R;

	public pickupable P;

	public AudioSource Saudio;

	public float maxVolume;

	public colorscript color;

	public ParticleSystem particle;

	public float rate;

	public float valve;

	public float valveSpeed;

	public float paintLoss;

	public ammoscript ammo;

	public bool firing;

	private partconditionscript condition;

	private pickupable pickup;

	public bool hasPaint;

	private RaycastHit hit;

	public bool canPaint;

	private Transform dir;

	private ParticleSystem.EmissionModule em;

	private ParticleSystem.MainModule main;

	private bool started;

	private Material cmaterial;

	public string[] colorTypes;

	public Color[] colors;

	/// <summary>
	/// True only when there is paint and the hit object has a condition whose CanPaint allows it.
	/// </summary>
	public bool Equipped_CanPaint(Transform head)
	{
		if (hasPaint && Physics.Raycast(head.position, head.forward, out hit, distance, lm))
		{
			condition = ((Component)hit.collider).GetComponentInParent<partconditionscript>();
			if (null == condition)
			{
				pickup = ((Component)hit.collider).GetComponentInParent<pickupable>();
				if (null != pickup)
				{
					condition = pickup.condition;
				}
			}
			if (null != condition)
			{
				return condition.CanPaint();
			}
		}
		return false;
	}

	public void Fire(Transform head)
	{
		firing = true;
		// The valve eases exponentially towards 1 at valveSpeed, even when the can is empty.
		valve = Mathf.Lerp(valve, 1f, Time.deltaTime * valveSpeed);
		if (!(ammo.GetAmmo() > 0f))
		{
			return;
		}
		ammo.Decrease(paintLoss * valve * Time.deltaTime, true);
		// Held in the right hand, the spray aims from the head; otherwise it aims from the nozzle.
		if (P.inRightHand)
		{
			dir = head;
		}
		else
		{
			dir = hole;
		}
		if (Physics.Raycast(dir.position, dir.forward, out hit, distance, lm))
		{
			condition = ((Component)hit.collider).GetComponentInParent<partconditionscript>();
			if (null == condition)
			{
				pickup = ((Component)hit.collider).GetComponentInParent<pickupable>();
				if (null != pickup)
				{
					condition = pickup.condition;
				}
			}
			if (null != condition)
			{
				// Blend strength falls with distance: InverseLerp gives 1 at 1 m or closer and 0
				// at max range, e.g. distance 3 and a hit at 2 give 0.5.
				condition.Paint(Color.Lerp(condition.color, color.color, colorLerp * Time.deltaTime * Mathf.InverseLerp(distance, 1f, hit.distance)));
			}
			particle.transform.rotation = Quaternion.LookRotation(hit.point - particle.transform.position, hole.up);
		}
		else
		{
			particle.transform.rotation = hole.rotation;
		}
	}

	private void FStart()
	{
		// The started guard lets UpdColor run before Start and still find the modules cached.
		if (!started)
		{
			started = true;
			em = particle.emission;
			main = particle.main;
			main.customSimulationSpace = mainscript.M.TCustomSpaceMain;
		}
	}

	private void Start()
	{
		FStart();
		if (!color.set && mainscript.M.isServerOrNoMulti())
		{
			SelectRandomColor();
		}
		UpdColor();
	}

	private void OnDestroy()
	{
		if (null != cmaterial)
		{
			Object.Destroy(cmaterial);
		}
	}

	public void UpdColor()
	{
		FStart();
		main.startColor = color.color;
		if (null == cmaterial)
		{
			cmaterial = new Material(R.material);
		}
		R.material.color = color.color;
	}

	public void SelectRandomColor()
	{
		int source = -1;
		int colorIndex = -1;
		int typeIndex = -1;
		int materialColorIndex = -1;
		if (colorTypes.Length != 0)
		{
			if (colors.Length != 0)
			{
				// Random.Range(0, 10) yields 0..9; values 0 and 1 pick the explicit colors array,
				// 2 in 10 times.
				source = ((Random.Range(0, 10) <= 1) ? 1 : 0);
			}
			else
			{
				source = 0;
			}
			typeIndex = Random.Range(0, colorTypes.Length);
			for (int i = 0; i < mainscript.M.conditionmaterials.Count; i++)
			{
				if (mainscript.M.conditionmaterials[i].tipus == colorTypes[typeIndex])
				{
					// typeIndex changes meaning here, from a colorTypes index to a conditionmaterials
					// index. If no tipus matches, materialColorIndex stays -1.
					typeIndex = i;
					materialColorIndex = Random.Range(0, mainscript.M.conditionmaterials[i].colors.Count);
					break;
				}
			}
		}
		if (colors.Length != 0)
		{
			if (colorTypes.Length == 0)
			{
				// When only colors is filled, it is always the source.
				source = 1;
			}
			colorIndex = Random.Range(0, colors.Length);
		}
		if (source == 0)
		{
			// If no condition material matched, the colour stays unchanged.
			if (materialColorIndex != -1)
			{
				color.color = mainscript.M.conditionmaterials[typeIndex].colors[materialColorIndex];
			}
		}
		else
		{
			color.color = colors[colorIndex];
		}
		// Alpha is forced to 1 whichever source supplied the colour.
		color.color.a = 1f;
		if (mainscript.M.multi)
		{
			// In multiplayer the chosen colour is sent through SColor.
			color.SColor();
		}
	}

	private void Update()
	{
		hasPaint = ammo.GetAmmo() > 0f;
		if (hasPaint)
		{
			if (valve > 0f)
			{
				em.enabled = true;
				em.rateOverTime = valve * rate;
				if (!Saudio.isPlaying)
				{
					Saudio.Play();
				}
				Saudio.volume = valve * maxVolume;
			}
			else
			{
				em.enabled = false;
				Saudio.Stop();
			}
		}
		else
		{
			em.enabled = false;
			Saudio.Stop();
		}
		// firing is cleared every Update, so Fire must be called each frame to keep the valve
		// open.
		if (!firing)
		{
			valve = Mathf.Lerp(valve, 0f, Time.deltaTime * valveSpeed);
		}
		firing = false;
	}
}
