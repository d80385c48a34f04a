/*
 * Singleton, assigned in Awake, that holds clip arrays indexed first by soundenum value and then
 * by clip index. PlaySound resolves a clip and passes it to mainscript.PlayClipAtPoint with the
 * priority cast to byte.
 */
using System;
using UnityEngine;

public class soundMainScript : MonoBehaviour
{
	[Serializable]
	public class audios
	{
		public AudioClip[] clips;
	}

	public static soundMainScript s;

	public audios[] clips;

	private void Awake()
	{
		s = this;
	}

	public void PlaySound(Vector3 _pos, soundenum _soundenum, int _clip, float _volume, float _pitch, int _priority)
	{
		mainscript.PlayClipAtPoint(GetClip(_soundenum, _clip), _pos, _volume, _pitch, (byte)_priority);
	}

	public AudioClip GetClip(soundenum _soundenum, int _clip)
	{
		return clips[(int)_soundenum].clips[_clip];
	}

	public int GetLength(soundenum _soundenum)
	{
		return clips[(int)_soundenum].clips.Length;
	}
}
