/*
 * Plays a random ambient clip at random intervals of minTime to maxTime seconds. The clip list is
 * chosen by the day-phase flags and lerp value of a napszakvaltakozas component, each phase gated
 * by its own enable flag and lerp window. PlaySound(List) resets the timer, then plays with
 * probability chance. It plays either one-shot at this position or through SSource when one is set
 * and idle.
 */
using System.Collections.Generic;
using UnityEngine;

public class soundplayscript : MonoBehaviour
{
	public AudioSource SSource;

	public float minVolume;

	public float maxVolume;

	public float minPitch;

	public float maxPitch;

	public bool findNap;

	public napszakvaltakozas nap;

	public List<AudioClip> clipsReggel;

	public List<AudioClip> clipsNappal;

	public List<AudioClip> clipsEsteledik;

	public List<AudioClip> clipsEste;

	public bool same;

	public float minTime;

	public float maxTime;

	public float chance;

	public bool reggeledik;

	public bool nappal;

	public bool esteledik;

	public bool este;

	public float minLerpReggel;

	public float maxLerpReggel;

	public float minLerpNappal;

	public float maxLerpNappal;

	public float minLerpEsteledik;

	public float maxLerpEsteledik;

	public float minLerpEste;

	public float maxLerpEste;

	public float randomTime;

	public float lastTime;

	private void Start()
	{
		if (findNap)
		{
			nap = mainscript.M.GetComponent<napszakvaltakozas>();
		}
	}

	private void Update()
	{
		// Nothing happens until randomTime seconds have passed since the last attempt.
		if (!(Time.time - lastTime > randomTime))
		{
			return;
		}
		if (null != nap)
		{
			// Lerp windows are exclusive at both ends; if several phase checks pass in one frame,
			// each one attempts a sound.
			if (nap.reggeledik && reggeledik && nap.lerp > minLerpReggel && nap.lerp < maxLerpReggel)
			{
				PlaySound(0);
			}
			if (nap.nappal && nappal && nap.lerp > minLerpNappal && nap.lerp < maxLerpNappal)
			{
				PlaySound(1);
			}
			if (nap.esteledik && esteledik && nap.lerp > minLerpEsteledik && nap.lerp < maxLerpEsteledik)
			{
				PlaySound(2);
			}
			if (nap.este && este && nap.lerp > minLerpEste && nap.lerp < maxLerpEste)
			{
				PlaySound(3);
			}
		}
		else
		{
			// Without a nap component, the morning list is always used.
			PlaySound(clipsReggel);
		}
	}

	public void PlaySound(int n)
	{
		// With same set, every phase uses the morning list.
		if (same)
		{
			PlaySound(clipsReggel);
			return;
		}
		switch (n)
		{
		case 0:
			PlaySound(clipsReggel);
			break;
		case 1:
			PlaySound(clipsNappal);
			break;
		case 2:
			PlaySound(clipsEsteledik);
			break;
		case 3:
			PlaySound(clipsEste);
			break;
		}
	}

	public void PlaySound(List<AudioClip> clip)
	{
		// The timer resets even when the chance roll fails or the source is busy, so a skipped
		// attempt waits a full new interval.
		lastTime = Time.time;
		randomTime = Random.Range(minTime, maxTime);
		// Plays when the roll is at most chance, e.g. chance 0.3 plays about 30% of attempts.
		if (!(Random.Range(0f, 1f) > chance))
		{
			if (null == SSource)
			{
				// The one-shot path applies a random volume but no pitch.
				mainscript.PlayClipAtPoint(clip[Random.Range(0, clip.Count)], base.transform.position, Random.Range(minVolume, maxVolume), mainscript.AudioPriorities[7]);
			}
			else if (!SSource.isPlaying)
			{
				SSource.clip = clip[Random.Range(0, clip.Count)];
				SSource.volume = Random.Range(minVolume, maxVolume);
				SSource.pitch = Random.Range(minPitch, maxPitch);
				SSource.Play();
			}
		}
	}
}
