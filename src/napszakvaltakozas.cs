/*
 * Drives a day–night cycle from FixedUpdate. A clock t is built from level time plus an offset,
 * tekeres, which the arrow keys or sleeping push forward or back, and t wraps over the
 * day-plus-night length. t picks one of four phase methods (Reggeledik, Nappal, Esteledik, Este),
 * each of which sets the phase flags, the 0–1 progress value lerp, and the sun's angle, intensity
 * and colour. FixedUpdate then uses those flags and lerp to drive ambient light, skybox, flares,
 * fog, temperature, sound and clouds. Terrain colour sampled each second by SetBiome weights the
 * per-biome arrays, and SandStormSet must run before the phase methods so the strongest storm's
 * values blend in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class napszakvaltakozas : MonoBehaviour
{
	/// <summary>
	/// Rebuilt every FixedUpdate while sky objects are enabled, then pushed to the low cloud
	/// material's _CloudColor.
	/// </summary>
	public Color CloudLowCurrentColor;
	public Color CloudHighCurrentColor;
	public float CloudPerlinSpread;
	public float CloudPerlinSpeed;
	/// <summary>
	/// Noise offset of roughly ±CloudPerlinSpread, added to the temperature-based density fraction
	/// before it maps onto the density range.
	/// </summary>
	public float CloudPerlinCurrent;
	/// <summary>
	/// Noise sample position; FixedUpdate keeps it in (-1, 0] by subtracting whole units.
	/// </summary>
	float CloudPerlin;

	public float CloudLowMinSpeed, CloudLowMaxSpeed, CloudLowMidSpeed;
	public Color CloudLowDayColor, CloudLowTransitionColor, CloudLowNightColor;
	public float CloudLowDensityMin, CloudLowDensityMax, CloudLowDensityCurrent;

	public float CloudHighMinSpeed, CloudHighMaxSpeed, CloudHighMidSpeed;
	public Color CloudHighDayColor, CloudHighTransitionColor, CloudHighNightColor;
	public float CloudHighDensityMin, CloudHighDensityMax, CloudHighDensityCurrent;

	/// <summary>
	/// With _lerp at 0 the speed is Mid and rises toward Max below 0.5; from 0.5 it rises from Min
	/// back to Mid at 1. Start and the end of a sleep pass 1, so outside sleep clouds move at Mid.
	/// </summary>
	public void Felho(float _lerp)
	{
		// Example: _lerp 0.25 gives InverseLerp 0.5, so speed is halfway from Mid to Max; at
		// exactly 0.5 the other branch starts at Min.
		materialCloudLow.SetFloat("_Speed", _lerp < 0.5f ? Mathf.Lerp(CloudLowMidSpeed, CloudLowMaxSpeed, Mathf.InverseLerp(0f, 0.5f, _lerp)) : Mathf.Lerp(CloudLowMinSpeed, CloudLowMidSpeed, Mathf.InverseLerp(0.5f, 1f, _lerp)));
		materialCloudHigh.SetFloat("_Speed", _lerp < 0.5f ? Mathf.Lerp(CloudHighMidSpeed, CloudHighMaxSpeed, Mathf.InverseLerp(0f, 0.5f, _lerp)) : Mathf.Lerp(CloudHighMinSpeed, CloudHighMidSpeed, Mathf.InverseLerp(0.5f, 1f, _lerp)));
	}



	public Material materialCloudLow, materialCloudHigh;

	/// <summary>
	/// Multiplies both ambient volumes and climbs back toward 1 each step by Time.deltaTime times
	/// mainscript.jamDecrease, clamped to [0, 1].
	/// </summary>
	public float ambientSoundModifier;
	public float onlyAmbientSoundModifier;
	/// <summary>
	/// FixedUpdate writes indexes 0 to 2 of this array and of NightAmbientSound directly, so each
	/// needs at least three sources.
	/// </summary>
	public AudioSource[] DayAmbientSound;
	public AudioSource[] NightAmbientSound;
	public float[] dayAmbientSoundVolumeDay;
	public float[] dayAmbientSoundVolumeNight;
	public float[] nightAmbientSoundVolumeDay;
	public float[] nightAmbientSoundVolumeNight;

	public float temp;
	public float heatHazeTempMax;
	public float heatHazeTempMin;
	public float heathaze;
	public Material Mheathaze;

	public Light Sun;
	/// <summary>
	/// This and the other per-biome arrays need at least three entries, read by LerpColor or
	/// LerpFloat as a base [2], a red-weighted [0] and a blue-weighted [1].
	/// </summary>
	public Color[] skyColors;
	public Color[] daySkyGroundColors;
	public Color[] nightSkyGroundColors;
	public float[] fogDensityDays;
	public float[] fogDensityNights;
	public Color[] dayFogColors;
	public Color[] nightFogColors;
	public float[] tempDays;
	public float[] tempNights;
	public float[] tempAddNoons;
	public float[] sunFlareReggel;
	public float[] sunFlareDay;
	public float[] sunFlareEsteledik;
	public float[] sunFlareNight;

	public Gradient color;
	public Color dayColor;
	public Color nightColor;
	public Color dawnColor;
	public Color duskColor;
	public float colorDelay;

	/// <summary>
	/// Time added to tekeres in the current step; it is also added to the star rotation, so
	/// scrubbing or sleeping spins the stars along.
	/// </summary>
	public float tekerve;
	/// <summary>
	/// Seconds added to level time to form t. Start sets it to 20% of the lit part for a new game;
	/// SetStartTime overwrites it.
	/// </summary>
	public float tekeres;
	public float tekeresSpeed;
	public float tekeresHelp;

	private mainscript m;

	/// <summary>
	/// When true, the four durations are entered in minutes and Start multiplies them by 60.
	/// </summary>
	public bool minute;

	public void SetStartTime(float _time)
	{
		tekeres = _time;
	}

	public float daytime;
	public float nighttime;
	public float reggelTime;
	public float esteTime;
	public float dayIntensity;
	public float nightIntensity;
	public float noonIntensity;
	public float dayAmbient;
	public float nightAmbient;
	public float minReflection;
	public float maxReflection;
	public float maxExposure;
	public float minExposure;
	/// <summary>
	/// Seconds since the start of morning, normally kept within [0, dt+nt]: morning below rt, day
	/// up to dt-et, evening up to dt, then night.
	/// </summary>
	public float t;
	public float dayAngleMin;
	public float dayAngleMax;
	public float midnightAngleR;
	public float midnightAngleE;
	public float ambient;
	public float angle;
	public float angle2;
	public float minMoonAngle;
	public float maxMoonAngle;
	public float moonAngle;
	/// <summary>
	/// Reference subtracted from time+tekeres; it is shifted by a whole cycle when t leaves its
	/// range.
	/// </summary>
	public float startTime;
	public float currentTime;
	public float dt;
	public float nt;
	public float rt;
	public float et;

	public bool reggeledik;
	public bool nappal;
	public bool esteledik;
	public bool este;
	public float time;
	/// <summary>
	/// 0–1 progress inside the current phase, left unchanged by the phase methods while stop is
	/// true.
	/// </summary>
	public float lerp;

	public float exposure;

	public float starSpeed;

	public Transform cloudTransform;
	public Transform starTransform;

	public ParticleSystem stars;
	public ParticleSystem.MainModule sm;
	public ParticleSystem stars2;
	public ParticleSystem.MainModule sm2;
	public Material starMaterial;
	public Color starColorDay;
	public Color starColorNight;

	public bool stop;

	/// <summary>
	/// Scanned each step by SandStormSet; every phase method also hands each storm a colour lerp.
	/// </summary>
	public List<sandstormscript> sandStorms = new List<sandstormscript>();

	public Gradient atmosphereThickness;

	void Start()
	{
		m = mainscript.M;

		if (minute)
		{
			// Example: daytime 10 gives dt 600 seconds.
			dt = daytime * 60f;
			nt = nighttime * 60f;
			rt = reggelTime * 60f;
			et = esteTime * 60f;
		}
		else
		{
			dt = daytime;
			nt = nighttime;
			rt = reggelTime;
			et = esteTime;
		}

		if (!m.load)
		{
			// With startTime 0 and dt 600, tekeres becomes 120, so t starts at 120 seconds into
			// the cycle.
			tekeres = dt * .2f;
		}

		// Cached so FixedUpdate can change the first star system's simulationSpeed.
		sm = stars.main;

		// An argument of 1 takes the second branch at its end, so both layers start at their Mid
		// speeds.
		Felho(1f);

		StartCoroutine(SetBiome());
	}

	public GameObject sunFlare;
	public LensFlare[] sunFlareFlare;
	public float currentSunFlareBrightness;
	public float currentSunFlareLerp;
	public float sunFlareLerpMStart;
	public float sunFlareLerpMEnd;

	public Material planeTrailMaterial;
	public Color planeTrailColorDay;
	public Color planeTrailColorNight;

	/// <summary>
	/// Strength from 0 to 1 of the strongest nearby sandstorm; the fields below copy that storm's
	/// values.
	/// </summary>
	float inSandStorm;
	int selectedSandStorm;
	Color sandStormSkyGroundColor;
	Color sandStormFogColor;
	float sandStormFogDensity;
	float sandStormAtmosphereThickness;
	float sandStormIntensityMultiplier;
	Color sandStormCloudColor;
	float sandStormAmbientMultiplier;
	float sandStormSound;
	float sandStormAmbientDecrease;

	public AudioSource sandStormSource;

	/// <summary>
	/// Picks the storm with the largest distanceLerp strictly above 0, and the earlier one on a
	/// tie. With none, inSandStorm is 0 and the multipliers are 1, so every storm Lerp returns its
	/// base value even though stale copied fields remain.
	/// </summary>
	void SandStormSet()
	{
		inSandStorm = 0f;
		selectedSandStorm = -1;
		sandStormIntensityMultiplier = 1f;
		sandStormAmbientMultiplier = 1f;

		for (int i = 0; i < sandStorms.Count; i++)
		{
			if (sandStorms[i].distanceLerp > inSandStorm)
			{
				inSandStorm = sandStorms[i].distanceLerp;
				selectedSandStorm = i;
				sandStormSkyGroundColor = sandStorms[i].skyGroundColor;
				sandStormFogDensity = sandStorms[i].fogDensity;
				sandStormFogColor = sandStorms[i].fogColor;
				sandStormAtmosphereThickness = sandStorms[i].atmosphereThickness;
				// Example: intensityMultipler 0.4 at strength 0.5 gives 0.7.
				sandStormIntensityMultiplier = Mathf.Lerp(1f, sandStorms[i].intensityMultipler, inSandStorm);
				sandStormCloudColor = sandStorms[i].CloudColor;
				sandStormAmbientMultiplier = Mathf.Lerp(1f, sandStorms[i].ambientMultipler, inSandStorm);
				sandStormSound = sandStorms[i].volume;
				sandStormAmbientDecrease = sandStorms[i].ambientDecrease;
			}
		}
	}

	public int CurrentBiome;
	public Color CurrentColor;

	/// <summary>
	/// Wakes once per second and ends the first time it wakes with the component disabled. Until
	/// the first wake CurrentColor is all zero, so the Lerp helpers return index 2.
	/// </summary>
	IEnumerator SetBiome()
	{
		while (enabled)
		{
			yield return new WaitForSeconds(1f);

			CurrentBiome = TerrainGenerator.TG.GetBiome(m.player.transform.position, true);
			CurrentColor = TerrainGenerator.TG.GetTerrainColor(m.player.transform.position, true);

			if (selectedSandStorm >= 0)
			{
				// Blends the biome sky tint toward the selected storm's own sky colour by storm
				// strength.
				RenderSettings.skybox.SetColor("_SkyTint", Color.Lerp(LerpColor(skyColors), sandStorms[selectedSandStorm].skyColor, inSandStorm));
			}
			else
			{
				RenderSettings.skybox.SetColor("_SkyTint", LerpColor(skyColors));
			}
		}
	}

	/// <summary>
	/// Lerps from cols[2] to cols[0] by the red channel, then toward cols[1] by the blue channel.
	/// Example: r 1, b 0 gives cols[0]; any r with b 1 gives cols[1]; r 0, b 0 gives cols[2].
	/// </summary>
	public Color LerpColor(Color[] cols)
	{
		return Color.Lerp(Color.Lerp(cols[2], cols[0], CurrentColor.r), cols[1], CurrentColor.b);
	}

	/// <summary>
	/// Same weighting as LerpColor, applied to floats.
	/// </summary>
	public float LerpFloat(float[] floats)
	{
		return Mathf.Lerp(Mathf.Lerp(floats[2], floats[0], CurrentColor.r), floats[1], CurrentColor.b);
	}

	/// <summary>
	/// Passes A at 0, B at 0.5 and C at 1. Example: V 0.75 gives the midpoint of B and C.
	/// </summary>
	public float Lerp3(float A, float B, float C, float V)
	{
		if (V < 0.5f)
		{
			return Mathf.Lerp(A, B, Mathf.InverseLerp(0f, 0.5f, V));
		}
		else
		{
			return Mathf.Lerp(B, C, Mathf.InverseLerp(0.5f, 1f, V));
		}
	}

	bool syncRunning;

	float dayVolume;
	float nightVolume;
	float biomeVolumeLerp;

	/// <summary>
	/// syncRunning keeps FixedUpdate from starting a second copy, and it clears when the loop exits
	/// so the coroutine can start again later.
	/// </summary>
	IEnumerator multiSyncTime()
	{
		syncRunning = true;

		while (mainscript.M.multi && sns.s.lobby.isServer)
		{
			sns.s.SendTime(t);

			yield return new WaitForSeconds(10f);
		}

		syncRunning = false;
	}

	void FixedUpdate()
	{
		if (mainscript.M.multi && !syncRunning)
		{
			StartCoroutine(multiSyncTime());
		}

		// Once particles exist their simulation is frozen, so the stars stay put and only the
		// transform rotations move them.
		if (stars.particleCount > 0)
		{
			sm.simulationSpeed = 0f;
		}
		else
		{
			sm.simulationSpeed = 1f;
		}

		starTransform.Rotate(new Vector3(starSpeed * Time.fixedDeltaTime + tekerve, 0f, 0f), Space.World);
		stars2.transform.Rotate(new Vector3(starSpeed * Time.fixedDeltaTime + tekerve, 0f, 0f), Space.World);

		time = Time.timeSinceLevelLoad;

		// Scrub speed is scaled by the length of the phase from the previous step, so each phase
		// takes about the same real time to scrub through.
		tekeresHelp = reggeledik ? rt : nappal ? dt : este ? nt : et;

		tekerve = 0f;

		if (m.rizseshusi)
		{
			// Left arrow moves time back and right arrow moves it forward.
			tekerve = Input.GetKey(KeyCode.LeftArrow) ? -tekeresSpeed * Time.fixedDeltaTime * tekeresHelp : Input.GetKey(KeyCode.RightArrow) ? tekeresSpeed * Time.fixedDeltaTime * tekeresHelp : 0f;
			tekeres += tekerve;
		}

		if (m.sleeping)
		{
			// Advances by the sleep ratio of in-game to real time, halved. If scrubbing also ran
			// in this step, both amounts go into tekeres, but only this one stays in tekerve.
			tekerve = (m.sleepTimeInGame / m.sleepRealTime) * Time.fixedDeltaTime * .5f;
			tekeres += tekerve;
		}

		t = time + tekeres - startTime;

		// Past the cycle end, resetting startTime makes the next step's t start near 0. This step
		// keeps the large t, which falls into Este with lerp clamped to 1.
		if (t > dt + nt)
		{
			startTime = time + tekeres;
		}
		// Scrubbing back past 0 shifts startTime so that t becomes dt+nt, the end of night.
		if (t < 0f)
		{
			startTime = time + tekeres - (dt + nt);
		}

		currentTime = Mathf.InverseLerp(0f, dt + nt, t);

		// Must run before the phase methods, which read the storm intensity multiplier and
		// colours.
		SandStormSet();

		// Checked from the latest phase down, so each branch only needs a lower bound.
		if (t > dt)
		{
			Este();
			m.TurnLamps(true);
		}
		else if (t > dt - et)
		{
			Esteledik();
			// Lamps turn on in the second half of evening; the morning branch keeps them on during
			// its first half.
			m.TurnLamps(lerp > 0.5f ? true : false);
		}
		else if (t > rt)
		{
			Nappal();
			m.TurnLamps(false);
		}
		else
		{
			Reggeledik();
			m.TurnLamps(lerp < 0.5f ? true : false);
		}

		if (este)
		{
			// At night the same light is placed by moonAngle in local space instead of by the sun
			// angles.
			Sun.transform.localEulerAngles = new Vector3(moonAngle, 0f, 0f);
		}
		else
		{
			Sun.transform.eulerAngles = new Vector3(angle, angle2, 0f);
		}

		RenderSettings.ambientLight = new Color(ambient * sandStormAmbientMultiplier, ambient * sandStormAmbientMultiplier, ambient * sandStormAmbientMultiplier, 1f);
		// Reflection follows ambient as a fraction of dayAmbient, clamped, so full day gives
		// maxReflection.
		RenderSettings.reflectionIntensity = Mathf.Lerp(minReflection, maxReflection, Mathf.InverseLerp(0f, dayAmbient, ambient));

		RenderSettings.skybox.SetFloat("_Exposure", exposure);
		// 0 at night. By day it moves toward the storm's value by the cube of strength (strength
		// 0.5 weighs only 0.125). At dawn and dusk a gradient's red channel times 255 is used,
		// mirrored by using 1-lerp in the morning.
		RenderSettings.skybox.SetFloat("_AtmosphereThickness", este ? 0f :
			nappal ? 
			Mathf.Lerp(1f, sandStormAtmosphereThickness, inSandStorm * inSandStorm * inSandStorm) : 
			Mathf.Lerp(sandStormAtmosphereThickness, atmosphereThickness.Evaluate(esteledik ? lerp : 1f - lerp).r * 255f, Mathf.Max(1f - inSandStorm * inSandStorm * inSandStorm, lerp)));

		sunFlare.SetActive(!m.disableSunFlare);

		if (!m.disableSunFlare)
		{
			// Copy of lerp that is remapped in the morning and evening branches below.
			currentSunFlareLerp = lerp;

			if (nappal)
			{
				currentSunFlareBrightness = Mathf.Lerp(LerpFloat(sunFlareDay), 0f, inSandStorm);
			}
			else if (este)
			{
				currentSunFlareBrightness = LerpFloat(sunFlareNight);
			}
			else if (reggeledik)
			{
				// With MStart below MEnd, the clamped InverseLerp gives 0 here, so the morning
				// flare stays at the night value until lerp reaches MStart.
				if (currentSunFlareLerp < sunFlareLerpMStart)
				{
					currentSunFlareLerp = Mathf.Lerp(0f, sunFlareLerpMEnd, Mathf.InverseLerp(sunFlareLerpMStart, sunFlareLerpMEnd, currentSunFlareLerp));
				}

				// Passes night at 0, morning at 0.5 and day at 1; a storm fades the morning and
				// day values toward 0.
				currentSunFlareBrightness = Lerp3(LerpFloat(sunFlareNight), Mathf.Lerp(LerpFloat(sunFlareReggel), 0f, inSandStorm), Mathf.Lerp(LerpFloat(sunFlareDay), 0f, inSandStorm), currentSunFlareLerp);
			}
			else
			{
				if (currentSunFlareLerp > sunFlareLerpMStart)
				{
					// Example: MStart 0.3, MEnd 0.6, lerp 0.45 gives InverseLerp 0.5, so the
					// remapped value is 0.65.
					currentSunFlareLerp = Mathf.Lerp(sunFlareLerpMStart, 1f, Mathf.InverseLerp(sunFlareLerpMStart, sunFlareLerpMEnd, currentSunFlareLerp));
				}

				currentSunFlareBrightness = Lerp3(Mathf.Lerp(LerpFloat(sunFlareDay), 0f, inSandStorm), Mathf.Lerp(LerpFloat(sunFlareEsteledik), 0f, inSandStorm), LerpFloat(sunFlareNight), currentSunFlareLerp);
			}

			foreach (LensFlare lf in sunFlareFlare)
			{
				lf.brightness = currentSunFlareBrightness;
			}
		}

		// Morning reaches day density by lerp 0.5, and evening leaves it from lerp 0.5; storm
		// density weighs by cubed strength, and the result is scaled by the DDS fogModifier.
		RenderSettings.fogDensity = (nappal ? Mathf.Lerp(LerpFloat(fogDensityDays), sandStormFogDensity, inSandStorm * inSandStorm * inSandStorm) : este ? LerpFloat(fogDensityNights) : reggeledik ? Mathf.Lerp(LerpFloat(fogDensityNights), Mathf.Lerp(LerpFloat(fogDensityDays), sandStormFogDensity, inSandStorm * inSandStorm * inSandStorm), Mathf.InverseLerp(0f, .5f, lerp)) : Mathf.Lerp(Mathf.Lerp(LerpFloat(fogDensityDays), sandStormFogDensity, inSandStorm * inSandStorm * inSandStorm), LerpFloat(fogDensityNights), Mathf.InverseLerp(.5f, 1f, lerp))) * mainscript.M.DDS.fogModifier ;
		// Unlike density, the fog colour changes over the second half of morning and the first
		// half of evening, and the storm weight is not cubed.
		RenderSettings.fogColor = nappal ? Color.Lerp(LerpColor(dayFogColors), sandStormFogColor, inSandStorm) : este ? LerpColor(nightFogColors) : reggeledik ? Color.Lerp(LerpColor(nightFogColors), Color.Lerp(LerpColor(dayFogColors), sandStormFogColor, inSandStorm), Mathf.InverseLerp(.5f, 1f, lerp)) : Color.Lerp(Color.Lerp(LerpColor(dayFogColors), sandStormFogColor, inSandStorm), LerpColor(nightFogColors), Mathf.InverseLerp(0f, .5f, lerp));

		// By day a noon bump rises over lerp 0.3–0.55 and falls over 0.7–0.9. Example: tempDays
		// 30, tempAddNoons 10, lerp 0.8 gives 30 + 10 + (5 − 10) = 35.
		temp = nappal ? LerpFloat(tempDays) + Mathf.Lerp(0f, LerpFloat(tempAddNoons), Mathf.InverseLerp(0.3f, 0.55f, lerp)) + (Mathf.Lerp(LerpFloat(tempAddNoons), 0f, Mathf.InverseLerp(0.7f, 0.9f, lerp)) - LerpFloat(tempAddNoons)) : este ? LerpFloat(tempNights) : reggeledik ? Mathf.Lerp(LerpFloat(tempNights), LerpFloat(tempDays), lerp) : Mathf.Lerp(LerpFloat(tempDays), LerpFloat(tempNights), lerp);
		heathaze = Mathf.InverseLerp(heatHazeTempMin, heatHazeTempMax, temp);
		Mheathaze.SetFloat("_Weight", heathaze);

		dayVolume = (nappal ? LerpFloat(dayAmbientSoundVolumeDay) : este ? LerpFloat(dayAmbientSoundVolumeNight) : reggeledik ? Mathf.Lerp(LerpFloat(dayAmbientSoundVolumeNight), LerpFloat(dayAmbientSoundVolumeDay), lerp) : Mathf.Lerp(LerpFloat(dayAmbientSoundVolumeDay), LerpFloat(dayAmbientSoundVolumeNight), lerp)) * ambientSoundModifier * onlyAmbientSoundModifier;
		nightVolume = (nappal ? LerpFloat(nightAmbientSoundVolumeDay) : este ? LerpFloat(nightAmbientSoundVolumeNight) : reggeledik ? Mathf.Lerp(LerpFloat(nightAmbientSoundVolumeNight), LerpFloat(nightAmbientSoundVolumeDay), lerp) : Mathf.Lerp(LerpFloat(nightAmbientSoundVolumeDay), LerpFloat(nightAmbientSoundVolumeNight), lerp)) * ambientSoundModifier * onlyAmbientSoundModifier;

		// Biome weights: [0] by red minus blue, [1] by blue, [2] by whichever of 1-r and 1-b is
		// smaller.
		DayAmbientSound[0].volume = dayVolume * (CurrentColor.r - CurrentColor.b);
		DayAmbientSound[1].volume = dayVolume * CurrentColor.b;
		DayAmbientSound[2].volume = dayVolume * Mathf.Min(1f - CurrentColor.r, 1f - CurrentColor.b);


		NightAmbientSound[0].volume = nightVolume * (CurrentColor.r - CurrentColor.b);
		NightAmbientSound[1].volume = nightVolume * CurrentColor.b;
		NightAmbientSound[2].volume = nightVolume * Mathf.Min(1f - CurrentColor.r, 1f - CurrentColor.b);

		for (int i = 0; i < DayAmbientSound.Length; i++)
		{
			// Equivalent to subtracting sandStormAmbientDecrease times storm strength from each
			// volume.
			DayAmbientSound[i].volume = Mathf.Lerp(DayAmbientSound[i].volume, DayAmbientSound[i].volume - sandStormAmbientDecrease, inSandStorm);
		}
		for (int i = 0; i < NightAmbientSound.Length; i++)
		{
			NightAmbientSound[i].volume = Mathf.Lerp(NightAmbientSound[i].volume, NightAmbientSound[i].volume - sandStormAmbientDecrease, inSandStorm);
		}

		sandStormSource.volume = sandStormSound * inSandStorm;

		ambientSoundModifier = Mathf.Clamp(ambientSoundModifier + Time.deltaTime * mainscript.jamDecrease, 0f, 1f);
		onlyAmbientSoundModifier = Mathf.Clamp(onlyAmbientSoundModifier + Time.deltaTime * mainscript.jamDecrease, 0f, 1f);

		// Cloud colour, density and noise are only updated while this setting is on.
		if(settingsscript.s.S.BSkyObjs)
        {
			// Morning moves from night to the transition colour over lerp 0.3–0.5, then to day
			// colour. Evening moves from day to transition over 0–0.5, then to night by 0.7. The
			// storm tints every colour except night.
			CloudLowCurrentColor = nappal
				? Color.Lerp(CloudLowDayColor, sandStormCloudColor, inSandStorm)
				: este
					? CloudLowNightColor
					: reggeledik
						? lerp < 0.5f
							? Color.Lerp(
								CloudLowNightColor,
								Color.Lerp(CloudLowTransitionColor, sandStormCloudColor, inSandStorm),
								Mathf.InverseLerp(0.3f, 0.5f, lerp)
							)
							: Color.Lerp(
								Color.Lerp(CloudLowTransitionColor, sandStormCloudColor, inSandStorm),
								Color.Lerp(CloudLowDayColor, sandStormCloudColor, inSandStorm),
								(lerp - 0.5f) * 2f
							)
						: lerp < 0.5f
							? Color.Lerp(
								Color.Lerp(CloudLowDayColor, sandStormCloudColor, inSandStorm),
								Color.Lerp(CloudLowTransitionColor, sandStormCloudColor, inSandStorm),
								lerp * 2f
							)
							: Color.Lerp(
								Color.Lerp(CloudLowTransitionColor, sandStormCloudColor, inSandStorm),
								CloudLowNightColor,
								Mathf.InverseLerp(0.5f, 0.7f, lerp)
							);

			CloudHighCurrentColor = nappal
				? Color.Lerp(CloudHighDayColor, sandStormCloudColor, inSandStorm)
				: este
					? CloudHighNightColor
					: reggeledik
						? lerp < 0.5f
							? Color.Lerp(
								CloudHighNightColor,
								Color.Lerp(CloudHighTransitionColor, sandStormCloudColor, inSandStorm),
								Mathf.InverseLerp(0.3f, 0.5f, lerp)
							)
							: Color.Lerp(
								Color.Lerp(CloudHighTransitionColor, sandStormCloudColor, inSandStorm),
								Color.Lerp(CloudHighDayColor, sandStormCloudColor, inSandStorm),
								(lerp - 0.5f) * 2f
							)
						: lerp < 0.5f
							? Color.Lerp(
								Color.Lerp(CloudHighDayColor, sandStormCloudColor, inSandStorm),
								Color.Lerp(CloudHighTransitionColor, sandStormCloudColor, inSandStorm),
								lerp * 2f
							)
							: Color.Lerp(
								Color.Lerp(CloudHighTransitionColor, sandStormCloudColor, inSandStorm),
								CloudHighNightColor,
								Mathf.InverseLerp(0.5f, 0.7f, lerp)
							);

			materialCloudLow.SetColor("_CloudColor", CloudLowCurrentColor);
			materialCloudHigh.SetColor("_CloudColor", CloudHighCurrentColor);

			// The density fraction runs from 0 at the hottest day temperature to 1 at night
			// temperature, read from index 0 rather than biome-weighted, so cooler air means
			// denser cloud.
			CloudLowDensityCurrent = Mathf.InverseLerp(tempDays[0] + tempAddNoons[0], tempNights[0], temp);
			CloudHighDensityCurrent = Mathf.InverseLerp(tempDays[0] + tempAddNoons[0], tempNights[0], temp);

			// The sleep modifier speeds the drift while sleeping.
			CloudPerlin += Time.deltaTime * CloudPerlinSpeed * mainscript.M.sleepModifier;

			while (CloudPerlin > 0f)
			{
				CloudPerlin--;
			}

			CloudPerlinCurrent = (Mathf.PerlinNoise(CloudPerlin, 0f) - 0.5f) * 2f * CloudPerlinSpread;

			// Mathf.Lerp clamps its fraction, so density stays within [Min, Max] even when the
			// noise pushes past 0 or 1.
			CloudLowDensityCurrent = Mathf.Lerp(CloudLowDensityMin, CloudLowDensityMax, CloudLowDensityCurrent + CloudPerlinCurrent);
			CloudHighDensityCurrent = Mathf.Lerp(CloudHighDensityMin, CloudHighDensityMax, CloudHighDensityCurrent + CloudPerlinCurrent);

			materialCloudLow.SetFloat("_Density", CloudLowDensityCurrent);
			materialCloudHigh.SetFloat("_Density", CloudHighDensityCurrent);
		}
	}
	/// <summary>
	/// Lerp spans the night length and moves the moon from minMoonAngle to maxMoonAngle; angle is
	/// still set to midnightAngleE for the dawn and dusk methods that follow.
	/// </summary>
	public void Este()
	{
		reggeledik = false;
		nappal = false;
		esteledik = false;
		este = true;

		if (!stop)
		{
			lerp = Mathf.InverseLerp(dt, dt + nt, t);
		}

		angle = midnightAngleE;
		angle2 = 0f;
		Sun.intensity = nightIntensity * sandStormIntensityMultiplier;
		Sun.color = color.Evaluate(1f);
		ambient = nightAmbient;

		moonAngle = Mathf.Lerp(minMoonAngle, maxMoonAngle, lerp);

		exposure = minExposure;
		starMaterial.color = starColorNight;
		RenderSettings.skybox.SetColor("_GroundColor", LerpColor(nightSkyGroundColors));

		planeTrailMaterial.color = planeTrailColorNight;

		for (int i = 0; i < sandStorms.Count; i++)
		{
			// Storms get colour lerp 1 at night, 0 by day, lerp in the evening and 1-lerp in the
			// morning.
			sandStorms[i].SetColorLerp(1f);
		}
	}

	/// <summary>
	/// Lerp spans from the end of morning to the start of evening, and the sun sweeps from
	/// dayAngleMin to dayAngleMax.
	/// </summary>
	public void Nappal()
	{
		reggeledik = false;
		nappal = true;
		esteledik = false;
		este = false;

		if (!stop)
		{
			lerp = Mathf.InverseLerp(rt, dt - et, t);
		}
		angle = Mathf.Lerp(dayAngleMin, dayAngleMax, lerp);
		angle2 = 60f;
		Sun.color = color.Evaluate(0f);
		ambient = dayAmbient;
		exposure = maxExposure;

		// Intensity is noonIntensity for lerp 0.45–0.55 and dayIntensity below 0.35 and above 0.7.
		// Example: lerp 0.4 gives a weight of 0.5, halfway between the two.
		Sun.intensity = Mathf.Lerp(noonIntensity, dayIntensity, Mathf.Max(Mathf.InverseLerp(.45f, .35f, lerp), Mathf.InverseLerp(.55f, .7f, lerp))) * sandStormIntensityMultiplier;
		starMaterial.color = starColorDay;
		RenderSettings.skybox.SetColor("_GroundColor", Color.Lerp(LerpColor(daySkyGroundColors), sandStormSkyGroundColor, inSandStorm));

		planeTrailMaterial.color = planeTrailColorDay;

		for (int i = 0; i < sandStorms.Count; i++)
		{
			sandStorms[i].SetColorLerp(0f);
		}
	}

	/// <summary>
	/// Each value runs from its day end to its night end, so lerp 1 matches Este: angle
	/// midnightAngleE, intensity 0 and minExposure.
	/// </summary>
	public void Esteledik()
	{
		reggeledik = false;
		nappal = false;
		esteledik = true;
		este = false;

		if (!stop)
		{
			lerp = Mathf.InverseLerp(dt - et, dt, t);
		}

		ambient = Mathf.Lerp(dayAmbient, nightAmbient, lerp);
		angle = Mathf.Lerp(dayAngleMax, midnightAngleE, lerp);

		moonAngle = minMoonAngle;

		Sun.intensity = Mathf.Lerp(dayIntensity, 0f, lerp) * sandStormIntensityMultiplier;
		angle2 = Mathf.Lerp(60f, 0f, lerp);
		Sun.color = color.Evaluate(lerp);
		exposure = Mathf.Lerp(maxExposure, minExposure, lerp);
		starMaterial.color = Color.Lerp(starColorDay, starColorNight, lerp);
		RenderSettings.skybox.SetColor("_GroundColor", Color.Lerp(Color.Lerp(LerpColor(daySkyGroundColors), sandStormSkyGroundColor, inSandStorm), LerpColor(nightSkyGroundColors), lerp));

		planeTrailMaterial.color = Color.Lerp(planeTrailColorDay, planeTrailColorNight, lerp);

		for (int i = 0; i < sandStorms.Count; i++)
		{
			sandStorms[i].SetColorLerp(lerp);
		}
	}

	/// <summary>
	/// Mirrors Esteledik, from the night values at lerp 0 to the start of day at lerp 1, where
	/// angle reaches dayAngleMin.
	/// </summary>
	public void Reggeledik()
	{
		reggeledik = true;
		nappal = false;
		esteledik = false;
		este = false;

		if (!stop)
		{
			lerp = Mathf.InverseLerp(0f, rt, t);
		}

		ambient = Mathf.Lerp(nightAmbient, dayAmbient, lerp);
		angle = Mathf.Lerp(midnightAngleR, dayAngleMin, lerp);

		moonAngle = maxMoonAngle;

		Sun.intensity = Mathf.Lerp(0f, dayIntensity, lerp) * sandStormIntensityMultiplier;
		angle2 = Mathf.Lerp(0f, 60f, lerp);
		Sun.color = color.Evaluate(1f - lerp);
		exposure = Mathf.Lerp(minExposure, maxExposure, lerp);
		starMaterial.color = Color.Lerp(starColorNight, starColorDay, lerp);
		RenderSettings.skybox.SetColor("_GroundColor", Color.Lerp(LerpColor(nightSkyGroundColors), Color.Lerp(LerpColor(daySkyGroundColors), sandStormSkyGroundColor, inSandStorm), lerp));

		planeTrailMaterial.color = Color.Lerp(planeTrailColorNight, planeTrailColorDay, lerp);

		for (int i = 0; i < sandStorms.Count; i++)
		{
			sandStorms[i].SetColorLerp(1f - lerp);
		}
	}


	public Texture cloudShadowCookie;

	/// <summary>
	/// True puts the cloud shadow texture on the sun light as its cookie; false removes it.
	/// </summary>
	public void SetCloudShadow(bool _set)
	{
		if (_set)
		{
			Sun.cookie = cloudShadowCookie;
		}
		else
		{
			Sun.cookie = null;
		}
	}
}
