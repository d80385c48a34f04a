/*
 * Keeps one remote-player entry per Steam ID, and each entry owns a spawned model (T) and a
 * separate tracking transform (fT). Network updates arrive through AddOrUpdOne. It either passes
 * the sample to GotPos on an existing entry, or builds a new entry and registers that entry's fT
 * in TerrainGenerationSettings importantObjs. Update moves every entry each frame through UpdPos
 * using unscaled time. It also drops an entry once its newest sample is older than syncTime * 10,
 * which is 1.5 s at the default 0.15. Animation, outfit, voice and name-visibility calls look
 * entries up by ID and do nothing for unknown IDs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Steamworks;
using TMPro;
using UnityEngine;

public class snTempPlayerSync : MonoBehaviour
{
	/// <summary>
	/// Per-player state: three timed samples (old, last, next) used for extrapolation, plus the
	/// seat the player sits in.
	/// </summary>
	[Serializable]
	public class player
	{
		public Vector3 sitrot;

		public bool sitting;

		public int seatId;

		public int seatId2;

		public CSteamID ID;

		public Vector3 oldPos;

		public Quaternion oldRot;

		public Vector3 lastPos;

		public Quaternion lastRot;

		public Vector3 nextPos;

		public Quaternion nextRot;

		public Vector3 previousNextPos;

		public Quaternion previousNextRot;

		public float lastTime;

		public float oldTime;

		public float nextTime;

		public Transform T;

		public Transform fT;

		public GameObject playerPrefab;

		public mpplayerscript mpscript;

		public player(CSteamID _id, Vector3 _pos, Vector3 _rot, float _time, GameObject _prefab, bool _sitting, float _duckValue)
		{
			fT = new GameObject().transform;
			fT.gameObject.name = "MPplayerTf";
			fT.gameObject.AddComponent<visszarako>();
			ID = _id;
			// Seeds both old and last with the first sample, so the first difference between them
			// is zero.
			oldPos = (lastPos = _pos);
			oldRot = (lastRot = Quaternion.Euler(_rot));
			oldTime = (lastTime = (nextTime = _time));
			playerPrefab = _prefab;
			T = UnityEngine.Object.Instantiate(_prefab, Vector3.zero, Quaternion.Euler(0f, -90f, 0f)).transform;
			T.GetComponent<playermodeloutfitscript>().isMultiplayer = true;
			mpscript = T.GetComponent<mpplayerscript>();
			// With T just created, UpdPos skips movement and goes to the readiness branch,
			// recording startTime when it is still 0.
			UpdPos(_time, 1f);
			mpscript.nameText = T.GetComponentInChildren<helptextscript>();
			mpscript.nameText.Text = new string[1] { "Unknown" };
			// If the persona name lookup throws, the label keeps "Unknown".
			try
			{
				mpscript.nameText.Text[0] = SteamFriends.GetFriendPersonaName(_id);
			}
			catch
			{
			}
			mpscript.nameText.enabled = sns.s.lobby.settings.BShowNames;
			mpscript.UpdCollider(_duckValue, sitting);
		}

		public void GotPos(Vector3 _pos, Vector3 _rot, float _time, bool _sitting, int _seatId, int _seatId2, float _duckValue)
		{
			// flag keeps the sitting state from before this packet, to detect standing up.
			bool flag = sitting;
			sitting = _sitting;
			seatId = _seatId;
			seatId2 = _seatId2;
			oldPos = lastPos;
			oldRot = lastRot;
			lastPos = _pos;
			lastRot = Quaternion.Euler(_rot);
			oldTime = lastTime;
			sitrot = _rot;
			if (!_sitting)
			{
				fT.position = _pos;
				if (flag)
				{
					// On standing up, every sample collapses onto the new position, so
					// interpolation does not start from the seat-relative coordinates stored while
					// sitting.
					T.position = (previousNextPos = (nextPos = (oldPos = lastPos)));
					T.rotation = (previousNextRot = (nextRot = (oldRot = lastRot)));
				}
				else
				{
					previousNextPos = nextPos;
					previousNextRot = nextRot;
					// LerpUnclamped with t = 2 extrapolates one more step at the same velocity,
					// e.g. old (0,0,0) and last (1,0,0) give next (2,0,0).
					nextPos = Vector3.LerpUnclamped(oldPos, lastPos, 2f);
					nextRot = Quaternion.LerpUnclamped(oldRot, lastRot, 2f);
				}
			}
			else if (savedatascript.d.toSaveStuff.ContainsKey(seatId))
			{
				fT.position = savedatascript.d.toSaveStuff[seatId].transform.position;
			}
			lastTime = _time;
			// Projects the same packet interval forward, e.g. oldTime 10.0 and lastTime 10.2 give
			// nextTime 10.4.
			nextTime = _time + (lastTime - oldTime);
			mpscript.UpdCollider(_duckValue, _sitting);
		}

		public void UpdPos(float _time, float _dt)
		{
			// If the model was destroyed, it is recreated and the method returns; movement resumes
			// on the next call.
			if (T == null)
			{
				if (playerPrefab != null)
				{
					T = UnityEngine.Object.Instantiate(playerPrefab, Vector3.zero, Quaternion.Euler(0f, -90f, 0f)).transform;
					T.GetComponent<playermodeloutfitscript>().isMultiplayer = true;
					mpscript = T.GetComponent<mpplayerscript>();
					mpscript.nameText = T.GetComponentInChildren<helptextscript>();
					mpscript.nameText.Text = new string[1] { "Unknown" };
					try
					{
						mpscript.nameText.Text[0] = SteamFriends.GetFriendPersonaName(ID);
					}
					catch
					{
					}
					mpscript.nameText.enabled = sns.s.lobby.settings.BShowNames;
				}
				return;
			}
			// Movement starts only once readyToMove is set, one second of game time after
			// startTime is recorded.
			if (mpscript.readyToMove)
			{
				if (sitting)
				{
					// An unknown seat object or an out-of-range seat index leaves T where it is.
					if (savedatascript.d.toSaveStuff.ContainsKey(seatId) && seatId2 >= 0 && seatId2 < savedatascript.d.toSaveStuff[seatId].seats.Length)
					{
						T.parent = savedatascript.d.toSaveStuff[seatId].transform;
						// lastPos is treated as local to the seat object, and sitrot is added to
						// the seat's Euler angles.
						T.position = savedatascript.d.toSaveStuff[seatId].transform.TransformPoint(lastPos);
						T.eulerAngles = savedatascript.d.toSaveStuff[seatId].transform.eulerAngles + sitrot;
						// Marks the seat as occupied by a remote player and stamps the time of
						// marking.
						savedatascript.d.toSaveStuff[seatId].seats[seatId2].inUseMulti = true;
						savedatascript.d.toSaveStuff[seatId].seats[seatId2].inUseMultiTime = Time.time;
					}
					return;
				}
				T.parent = null;
				// t is the clamped 0..1 progress from lastTime towards nextTime.
				float t = Mathf.InverseLerp(lastTime, nextTime, _time);
				// The target slides from the midpoint of the previous extrapolation and the
				// received position towards the new extrapolation.
				Vector3 vector = Vector3.Lerp((previousNextPos + lastPos) * 0.5f, nextPos, t);
				Quaternion quaternion = Quaternion.Lerp(Quaternion.Lerp(previousNextRot, lastRot, 0.5f), nextRot, t);
				// Smoothing factor is syncTime * 100 * dt, i.e. 15 * dt at the default, about 0.25
				// per frame at 60 fps.
				T.position = Vector3.Lerp(T.position, vector, syncTime * 100f * _dt);
				T.rotation = Quaternion.Lerp(T.rotation, quaternion, syncTime * 100f * _dt);
			}
			else if (mpscript.startTime != 0f)
			{
				if (Time.time - mpscript.startTime > 1f)
				{
					mpscript.readyToMove = true;
				}
			}
			else
			{
				mpscript.startTime = Time.time;
			}
		}
	}

	public List<player> players = new List<player>();

	public GameObject playerPrefab;

	/// <summary>
	/// Shared by all entries: it sets both the timeout (×10) and the smoothing rate (×100).
	/// </summary>
	public static float syncTime = 0.15f;

	/// <summary>
	/// Scans the whole list and returns the last match, or null when none.
	/// </summary>
	public player GetPlayerBySteamID(CSteamID _sid)
	{
		player result = null;
		int num = 0;
		while (num < players.Count)
		{
			if (players[num].ID == _sid)
			{
				result = players[num];
			}
			num++;
		}
		return result;
	}

	/// <summary>
	/// Returns the first entry whose mpscript matches; otherwise sets 0 and returns false.
	/// </summary>
	public bool GetSteamIDByPlayer(mpplayerscript _mp, out ulong _steamID)
	{
		for (int i = 0; i < players.Count; i++)
		{
			if (players[i].mpscript == _mp)
			{
				_steamID = players[i].ID.m_SteamID;
				return true;
			}
		}
		_steamID = 0uL;
		return false;
	}

	private void Update()
	{
		for (int i = 0; i < players.Count; i++)
		{
			// Compares against unscaledTime, the same clock AddOrUpdOne stamps samples with.
			if (Time.unscaledTime - players[i].lastTime > syncTime * 10f)
			{
				if (players[i].fT != null)
				{
					UnityEngine.Object.Destroy(players[i].fT.gameObject);
				}
				if (players[i].T != null)
				{
					UnityEngine.Object.Destroy(players[i].T.gameObject);
				}
				players.RemoveAt(i);
				// Breaking after RemoveAt avoids the index shift, so at most one stale entry is
				// removed per frame and later entries skip UpdPos that frame.
				break;
			}
			players[i].UpdPos(Time.unscaledTime, Time.unscaledDeltaTime);
		}
	}

	public void RefreshNameState()
	{
		for (int i = 0; i < players.Count; i++)
		{
			players[i].mpscript.nameText.enabled = sns.s.lobby.settings.BShowNames;
		}
	}

	public void AddOrUpdOne(CSteamID _id, Vector3 _pos, Vector3 _rot, bool _sitting, int _seatId, int _seatId2, float _duckValue)
	{
		int i;
		// Linear search; i equals Count when the ID is not present.
		for (i = 0; i < players.Count && players[i].ID != _id; i++)
		{
		}
		if (i < players.Count)
		{
			players[i].GotPos(_pos, _rot, Time.unscaledTime, _sitting, _seatId, _seatId2, _duckValue);
			return;
		}
		// The first packet creates the entry with the current unscaled time as its timestamp.
		players.Add(new player(_id, _pos, _rot, Time.unscaledTime, playerPrefab, _sitting, _duckValue));
		ImportantObj importantObj = new ImportantObj();
		importantObj.T = players[players.Count - 1].fT;
		importantObj.lastRoadPos.x = 10000f;
		importantObj.lastRoadPos.y = 10000f;
		TerrainGenerationSettings.staticReference.importantObjs.Add(importantObj);
	}

	public void UpdAnim(CSteamID _id, Vector3 hh, Vector3 lh, Vector3 rh, Vector3 ll, Vector3 rl, Vector3 pp, Vector3 rhh, Vector3 rlh, Vector3 rrh, Vector3 rll, Vector3 rrl, Vector3 rp, bool _zooming)
	{
		int i;
		for (i = 0; i < players.Count && players[i].ID != _id; i++)
		{
		}
		if (i < players.Count)
		{
			players[i].mpscript.zooming = _zooming;
			players[i].mpscript.anim.setPose(hh, lh, rh, ll, rl, pp, rhh, rlh, rrh, rll, rrl, rp);
		}
	}

	public playermodeloutfitscript PlayerOutfit(CSteamID _id)
	{
		int i;
		for (i = 0; i < players.Count && players[i].ID != _id; i++)
		{
		}
		if (i < players.Count)
		{
			return players[i].mpscript.outfit;
		}
		return null;
	}

	/// <summary>
	/// True when the local player is at least as close to _pos as every remote lastPos; ties go to
	/// the local player, and squared distances avoid square roots.
	/// </summary>
	public bool IsNearestTo(Vector3 _pos)
	{
		float sqrMagnitude = (_pos - mainscript.M.player.transform.position).sqrMagnitude;
		for (int i = 0; i < players.Count; i++)
		{
			if ((_pos - players[i].lastPos).sqrMagnitude < sqrMagnitude)
			{
				return false;
			}
		}
		return true;
	}

	public void Voice(CSteamID _id, byte[] _voiceBytes, uint _written)
	{
		for (int i = 0; i < players.Count; i++)
		{
			if (players[i].ID == _id)
			{
				sns.s.lobby.AudioFromBytes(players[i].mpscript.SVoice, _voiceBytes, _written);
				players[i].mpscript.GTestVoice.SetActive(true);
				// Each packet turns the indicator on and schedules its own hide one realtime
				// second later.
				StartCoroutine(DoHide(players[i].mpscript.GTestVoice));
				break;
			}
		}
	}

	private IEnumerator DoHide(GameObject g)
	{
		// Realtime wait, so timeScale does not stretch the delay.
		yield return new WaitForSecondsRealtime(1f);
		g.SetActive(false);
	}
}
