/*
 * Part of the player controller that covers taking items out of storage, bodily sound effects, VR
 * recentering, the player's life cycle, start-up setup and ladder and look input. At Start, and
 * again on each Revive, RagdolReset spawns a hidden, collision-free ragdoll under the player, and
 * SpawnRagdol later frees and shows it when Death2 runs, so a fresh ragdoll always waits for the
 * next death. Start captures the rigidbody constraints and collider materials that Revive later
 * restores. Respawn chains Revive, the drop methods and a ground raycast to put the player
 * somewhere new.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Vector3 = UnityEngine.Vector3;
using System;
using UnityEngine.XR;
using Object = UnityEngine.Object;
using Unity.Collections;
using System.Linq;

public partial class fpscontroller : MonoBehaviour
{
	/// <summary>
	/// Moves the item in slot i into the right hand when it can be held there and the hand is
	/// empty; otherwise it becomes the carried pickup, posed at TpickedUpParent. After
	/// RefreshInventory an empty slot returns at once. In both branches pickedUpPoint ends up
	/// parented to TpickedUpParent with its pose.
	/// </summary>
	public void InvUnStore(int i)
    {
        M.RefreshInventory();
        if (inventory[i] == null) return;
        if (inventory[i].canHoldRightHand && inHandP == null)
		{
			inventory[i].transform.parent = RH;
			inHandP = inventory[i];
			inHandP.inRightHand = true;
			inHandP.RB.isKinematic = true;
			inHandP.changeLayer(M.RHLayer);
			inHandP.transform.position = RH.TransformPoint(inHandP.disableRHFix? Vector3.zero : inHandP.RHP);
			inHandP.transform.localEulerAngles = inHandP.disableRHFix ? Vector3.zero : inHandP.RHR;
		} 
		else
        {
			inventory[i].transform.parent = null;
			pickedUp = inventory[i];
			Bpickedup = true;
			TpickedUp = inventory[i].transform;
			// t = recenterDist + 1 measures from the head outward: t = 1 lands exactly on
			// TpickedUpPos, and recenterDist 0.5 gives t = 1.5, half the head-to-TpickedUpPos
			// distance past it. Both parent transforms get the same pose.
			TpickedUpParent.position = TpickedUpParent2.position = Vector3.LerpUnclamped(Th.position, TpickedUpPos.position, pickedUp.recenterDist + 1);			
			TpickedUpParent.rotation = TpickedUpParent2.rotation = TpickedUpPos.rotation;
			if (pickedUp.useRecenterRot) {
				TpickedUpParent.Rotate(pickedUp.recenterRot);
				TpickedUpParent2.Rotate(pickedUp.recenterRot);
			}
			TpickedUp.position = TpickedUpParent.position;
			TpickedUp.rotation = TpickedUpParent.rotation;
        }
		// Creates the helper transform if it is missing, before its position is written below.
		PickedUpPointCheck();
        pickedUpPoint.position = TpickedUpParent.position;
        pickedUpPoint.rotation = TpickedUpParent.rotation;
        pickedUpPoint.parent = TpickedUpParent;

        // Turns back on the object that was switched off while the item sat in storage, then lets
        // the item run its own unstore logic.
        inventory[i].disableThisWhenStored.gameObject.SetActive(true);
        inventory[i].UnStored();
    }
	void PickedUpPointCheck() {
		if (pickedUpPoint == null) {
			pickedUpPoint = new GameObject().transform;
			pickedUpPoint.gameObject.name = "pickedUpPoint";
		}
	}
	/// <summary>
	/// Returns early while SFart is playing, so nothing is consumed and no turd spawns. Otherwise
	/// it lowers survival.shit by 30% of maxShit (maxShit 100 lowers it by 30), spawns GTurd at the
	/// piss transform and plays a random shit clip.
	/// </summary>
	public void Shit() {
		if (SFart.isPlaying) return;
		survival.shit -= survival.maxShit * 0.3f;
		// The int overload of Random.Range excludes its max, so the index runs from 0 to length -
		// 1. In multiplayer the same index, volume and pitch are sent so other players hear the
		// same sound.
		int chosenSoundIndex = UnityEngine.Random.Range(0, soundMainScript.s.GetLength(soundenum.shit));
		float volume = UnityEngine.Random.Range(minFartVolume, maxFartVolume);
		float pitch1 = UnityEngine.Random.Range(minFartPitch, maxFartPitch);
		GameObject turd = Instantiate(GTurd, piss.transform.position, Quaternion.identity);
		turd.GetComponent<tosaveitemscript>().FStart();
		SFart.volume = volume;
		SFart.pitch = pitch1;
		SFart.clip = soundMainScript.s.GetClip(soundenum.shit, chosenSoundIndex);
		SFart.Play();
		if (mainscript.M.multi) {
			sns.s.SSound(SFart.transform.position, soundenum.shit, chosenSoundIndex, volume, pitch1, SFart.priority);
		}
    }
	/// <summary>
	/// Same as Shit without the survival cost or spawned object, and it is also blocked while SFart
	/// is playing.
	/// </summary>
	public void Fart() {
		if (SFart.isPlaying) return;
		int chosenSoundIndex = UnityEngine.Random.Range(0, soundMainScript.s.GetLength(soundenum.fart));
		float volume = UnityEngine.Random.Range(minFartVolume, maxFartVolume);
		float pitch1 = UnityEngine.Random.Range(minFartPitch, maxFartPitch);
		SFart.volume = volume;
		SFart.pitch = pitch1;
		SFart.clip = soundMainScript.s.GetClip(soundenum.fart, chosenSoundIndex);
		SFart.Play();
		if (mainscript.M.multi) {
			sns.s.SSound(SFart.transform.position, soundenum.fart, chosenSoundIndex, volume, pitch1, SFart.priority);
		}
    }
	/// <summary>
	/// Uses its own SBurp source and ranges, so a burp can overlap a fart.
	/// </summary>
	public void Burp() {
		if (SBurp.isPlaying) return;
		int chosenSoundIndex = UnityEngine.Random.Range(0, soundMainScript.s.GetLength(soundenum.burp));
		float volume = UnityEngine.Random.Range(minBurpVolume, maxBurpVolume);
		float pitch1 = UnityEngine.Random.Range(minBurpPitch, maxBurpPitch);
		SBurp.volume = volume;
		SBurp.pitch = pitch1;
		SBurp.clip = soundMainScript.s.GetClip(soundenum.burp, chosenSoundIndex);
		SBurp.Play();
		if (mainscript.M.multi) {
			sns.s.SSound(SBurp.transform.position, soundenum.burp, chosenSoundIndex, volume, pitch1, SBurp.priority);
		}
    }
	/// <summary>
	/// Returns whichever of T's six signed local axes has the smallest angle to pV. Axes are
	/// checked in the order right, up, forward, -right, -up, -forward with a strict &lt;, so on a
	/// tie the earlier axis wins. If T is world-aligned and pV is (0.2, -1, 0.1), the result is
	/// -T.up.
	/// </summary>
	public Vector3 GetClosestAxis(Transform T, Vector3 pV) {
		Vector3 r = pV;
		float m = float.MaxValue;
		float rp = Vector3.Angle(r, T.right);
		float up = Vector3.Angle(r, T.up);
		float bp = Vector3.Angle(r, T.forward);
		float r2 = Vector3.Angle(r, -T.right);
		float u2 = Vector3.Angle(r, -T.up);
		float b2 = Vector3.Angle(r, -T.forward);
		if (rp < m) {
			m = rp;
			r = T.right;
		}
		if (up < m) {
			m = up;
			r = T.up;
		}
		if (bp < m) {
			m = bp;
			r = T.forward;
		}
		if (r2 < m) {
			m = r2;
			r = -T.right;
		}
		if (u2 < m) {
			m = u2;
			r = -T.up;
		}
		if (b2 < m) {
			m = b2;
			r = -T.forward;
		}
		return r;
	}
	/// <summary>
	/// Recenters onto the head-lean transform's own position and yaw.
	/// </summary>
	public void VRRecenter() {
		VRRecenterTo(THeadLean.position, THeadLean.eulerAngles.y);
	}
	public void VRRecenterTo(Vector3 _pos, float _eulerAnglesY) {
		// Adds the gap between the target yaw and the camera's current yaw to CamParent. With
		// CamParent yaw 0, camera yaw 30 and target 90, CamParent becomes 60. Pitch and roll are
		// copied from THeadLean.
		CamParent.rotation = Quaternion.Euler(THeadLean.eulerAngles.x, CamParent.eulerAngles.y + _eulerAnglesY - mainCam.transform.eulerAngles.y, THeadLean.eulerAngles.z);
		// Runs after the rotation because rotating CamParent moves the camera. The offset is
		// measured from the camera's new position so that it lands on _pos.
		CamParent.position += _pos - mainCam.transform.position;
	}
	/// <summary>
	/// Retires the old ragdoll: its eye control is disabled, its outfit distance is reset and it is
	/// removed from playercamsub. It is not destroyed here. A new ragdoll is then spawned 10 units
	/// below, parented to the player, with all its colliders off, bodies kinematic and renderers
	/// hidden until SpawnRagdol.
	/// </summary>
	void RagdolReset() {
		if (spawnedRagdol != null) {
			bulgingeyesScript[] BEs = spawnedRagdol.GetComponentsInChildren<bulgingeyesScript>(true);
			foreach (var b in BEs) {
				b.DisableControl();
			}
			spawnedRagdolro.ReSetDistance();
			playercamsub.RemoveStuff(spawnedRagdolro);
		}
		spawnedRagdol = Instantiate(prefabRagdol, transform.position + Vector3.down * 10, transform.rotation, this.transform);
		spawnedRagdolrp = spawnedRagdol.GetComponent<ragdolPosScript>();
		ragdolHeadPos = spawnedRagdolrp.head;
		spawnedRagdolro = spawnedRagdol.GetComponent<playermodeloutfitscript>();
		spawnedRagdolro.AddTo = playercamsub;
		ragdolColliders = spawnedRagdol.GetComponentsInChildren<Collider>();
		ragdolRBs = spawnedRagdol.GetComponentsInChildren<Rigidbody>();
		ragdolRenderers = spawnedRagdol.GetComponentsInChildren<Renderer>();
		for (int i = 0; i < ragdolColliders.Length; i++) {
			ragdolColliders[i].enabled = false;
		}
		for (int i = 0; i < ragdolRBs.Length; i++) {
			ragdolRBs[i].isKinematic = true;
		}
		for (int i = 0; i < ragdolRenderers.Length; i++) {
			ragdolRenderers[i].enabled = false;
		}
		// Player colliders are switched back on, since Death2 turns them off.
		foreach (Collider c in C) {
			c.enabled = true;
		}
	}
    void Start()
    {
		// The ragdoll is built first so SpawnRagdol has one ready. The constraints and collider
		// materials captured next are the defaults that Revive restores.
		if (prefabRagdol != null) RagdolReset();
		defaultRBc = RB.constraints;
		defPhysMats = new PhysicMaterial[C.Length];
		for (int i = 0; i < C.Length; i++) {
			defPhysMats[i] = C[i].sharedMaterial;
		}
		humSource.priority = (int)mainscript.AudioPriorities[3];
		SFart.priority = (int)mainscript.AudioPriorities[3];
		SBurp.priority = (int)mainscript.AudioPriorities[3];
		SleepCamSource.priority = (int)mainscript.AudioPriorities[3];
		SwindSource.priority = (int)mainscript.AudioPriorities[3];
		inputHumVolume = maxHumVolume*0.5f;
		statsShowTime = -10;
		// There is one worn slot per wearable position, and Death2 walks these slots to take each
		// item off.
		weared = new pickupable[TWearablePos.Length];
		if (XRSettings.enabled) {
			CamParent.parent = THeadLean;
			VRCamSkyParent.parent = null;
			VRCamSkyParent.position = Vector3.zero;
			skyCamera.transform.parent = VRCamSkyParent;
		} else {
			skyCamera.transform.parent = null;
			skyCamera.transform.position = Vector3.zero;
		}
		input = inputscript.i;
		gyro.parent = null;
		M = mainscript.M;
		em = grasstrail.emission;
		// PSDist is the prone-head to standing distance. It is handed to each of the sensNum
		// sensor entries, which are indexed 1 to sensNum.
		PSDist = Vector3.Distance(TProneHeadPos.position, TdefStandPos.position);
		for (int i = 1; i <= sensNum; i++) {
			sensList.Add(new sensclass(Instantiate(sensPrefab), PSDist, sensNum, i, TProneHeadPos));
		}
		carcamrotX = defcarcamrotX;
		// Squared in place, so later checks compare it with squared distances. Running this again
		// would square it twice.
		pushGripDistance *= pushGripDistance;
		// The first true flag of startWithItems1, 2 and 3 picks a set that is loaded into slots 0
		// to 3, and then slot 0 is selected. Start items from the other sets are destroyed unless
		// they ended up in the inventory. With no flag set, all twelve are destroyed. An exception
		// is logged and skips the rest of this block, but Start carries on after the catch.
		try {
			if (startWithItems1) {
				if (StartItem11 != null) { InvSwitchTo(0); Pickup(StartItem11); }
				if (StartItem12 != null) { InvSwitchTo(1); Pickup(StartItem12); }
				if (StartItem13 != null) { InvSwitchTo(2); Pickup(StartItem13); }
				if (StartItem14 != null) { InvSwitchTo(3); Pickup(StartItem14); }
				InvSwitchTo(0);
				if (StartItem21 != null && !inventory.Contains(StartItem21)) Destroy(StartItem21.gameObject);
				if (StartItem22 != null && !inventory.Contains(StartItem22)) Destroy(StartItem22.gameObject);
				if (StartItem23 != null && !inventory.Contains(StartItem23)) Destroy(StartItem23.gameObject);
				if (StartItem24 != null && !inventory.Contains(StartItem24)) Destroy(StartItem24.gameObject);
				if (StartItem31 != null && !inventory.Contains(StartItem31)) Destroy(StartItem31.gameObject);
				if (StartItem32 != null && !inventory.Contains(StartItem32)) Destroy(StartItem32.gameObject);
				if (StartItem33 != null && !inventory.Contains(StartItem33)) Destroy(StartItem33.gameObject);
				if (StartItem34 != null && !inventory.Contains(StartItem34)) Destroy(StartItem34.gameObject);
			} else if (startWithItems2) {
				if (StartItem21 != null) { InvSwitchTo(0); Pickup(StartItem21); }
				if (StartItem22 != null) { InvSwitchTo(1); Pickup(StartItem22); }
				if (StartItem23 != null) { InvSwitchTo(2); Pickup(StartItem23); }
				if (StartItem24 != null) { InvSwitchTo(3); Pickup(StartItem24); }
				InvSwitchTo(0);
				if (StartItem11 != null && !inventory.Contains(StartItem11)) Destroy(StartItem11.gameObject);
				if (StartItem12 != null && !inventory.Contains(StartItem12)) Destroy(StartItem12.gameObject);
				if (StartItem13 != null && !inventory.Contains(StartItem13)) Destroy(StartItem13.gameObject);
				if (StartItem14 != null && !inventory.Contains(StartItem14)) Destroy(StartItem14.gameObject);
				if (StartItem31 != null && !inventory.Contains(StartItem31)) Destroy(StartItem31.gameObject);
				if (StartItem32 != null && !inventory.Contains(StartItem32)) Destroy(StartItem32.gameObject);
				if (StartItem33 != null && !inventory.Contains(StartItem33)) Destroy(StartItem33.gameObject);
				if (StartItem34 != null && !inventory.Contains(StartItem34)) Destroy(StartItem34.gameObject);
			} else if (startWithItems3) {
				if (StartItem31 != null) { InvSwitchTo(0); Pickup(StartItem31); }
				if (StartItem32 != null) { InvSwitchTo(1); Pickup(StartItem32); }
				if (StartItem33 != null) { InvSwitchTo(2); Pickup(StartItem33); }
				if (StartItem34 != null) { InvSwitchTo(3); Pickup(StartItem34); }
				InvSwitchTo(0);
				if (StartItem11 != null && !inventory.Contains(StartItem11)) Destroy(StartItem11.gameObject);
				if (StartItem12 != null && !inventory.Contains(StartItem12)) Destroy(StartItem12.gameObject);
				if (StartItem13 != null && !inventory.Contains(StartItem13)) Destroy(StartItem13.gameObject);
				if (StartItem14 != null && !inventory.Contains(StartItem14)) Destroy(StartItem14.gameObject);
				if (StartItem21 != null && !inventory.Contains(StartItem21)) Destroy(StartItem21.gameObject);
				if (StartItem22 != null && !inventory.Contains(StartItem22)) Destroy(StartItem22.gameObject);
				if (StartItem23 != null && !inventory.Contains(StartItem23)) Destroy(StartItem23.gameObject);
				if (StartItem24 != null && !inventory.Contains(StartItem24)) Destroy(StartItem24.gameObject);
			} else {
				if (StartItem11 != null) Destroy(StartItem11.gameObject);
				if (StartItem12 != null) Destroy(StartItem12.gameObject);
				if (StartItem13 != null) Destroy(StartItem13.gameObject);
				if (StartItem14 != null) Destroy(StartItem14.gameObject);
				if (StartItem21 != null) Destroy(StartItem21.gameObject);
				if (StartItem22 != null) Destroy(StartItem22.gameObject);
				if (StartItem23 != null) Destroy(StartItem23.gameObject);
				if (StartItem24 != null) Destroy(StartItem24.gameObject);
				if (StartItem31 != null) Destroy(StartItem31.gameObject);
				if (StartItem32 != null) Destroy(StartItem32.gameObject);
				if (StartItem33 != null) Destroy(StartItem33.gameObject);
				if (StartItem34 != null) Destroy(StartItem34.gameObject);
			}
        } catch {
            Debug.Log("CLOG StartItem Error");
        }
        // Set from FrayRange and then squared. FrayRange 2 gives 3 and then 9.
        doorRelaseDist = FrayRange * 1.5f;
		doorRelaseDist *= doorRelaseDist;
        pointKefe.slide.LM = pointingLayer;
        pointKefe.slide.distance = pointRange;
        BcanRecenter = true;
        smokeParticleEmission = smokeParticle.emission;
    }
    public void AddRB() {
        // Only adds a body when none exists. All rotation axes are frozen so physics cannot tip
        // the player over, and the mass comes from mass.OwnMass().
        if (RB == null) {
            RB = gameObject.AddComponent<Rigidbody>() as Rigidbody;
			RB.mass = mass.OwnMass();
            RB.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
            RB.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
        }
    }
    /// <summary>
    /// Clears the interaction flags, prompts and looked-at references. canSit is set to true, not
    /// false.
    /// </summary>
    public void Boolsfalse() {
		canSit = true;
        canRotate = false;
        rotating = false;
        canDrive = false;
        canPush = false;
        canDrive = false;
        BcanTurn = false;
        BcanTune = false;
        BcanPickup = false;
        BProtating = false;
        // The IPD reset only happens if binoculars were active, so the check must come before the
        // flag is cleared.
        if (Bbinoculars) {
            mainscript.M.s3d.ResetOnlyIPD();
        }
        Bbinoculars = false;
        BcanUse = false;
        BLMB = false;
        canReload = false;
        canR = false;
        canShiftR = false;
        capString = "";
        ammoSelected = -1;
        BcanMount = false;
        canFill = false;
        Mouse = false;
        BAttach = false;
        BCanAttach = false;
        BCanAttachGlue = false;
        BhelpText = false;
        LMB = "";
        ammoInWeapon = -1;
        kWeapon = false;
        lookedUsable = null;
        BCanSit = false;
        lookedCap = null;
        lookedFlashlight = null;
        canFill2 = false;
        scrubbing = false;
        Etuning = false;
        BcanDetach = false;
        BPointing = false;
        mx = false;
        my = false;
    }
    public void LadderMove() {
        // This is the angle between the view direction and the ladder's up axis. Facing the ladder
        // level gives about 90, and looking down along it passes 120.
        float angle = Vector3.Angle(Th.forward, TLadder.T.up);
        // When grounded and turned more than 70 degrees away, or while jump has not been released,
        // the ladder is ignored and normal movement runs.
        if ((angle > 70 && grounded.sensed) || !releasedJump) {
            GetDir();
            GetM();
            Move();
            return;
        }
        Vector3 addForce = Vector3.zero, currentDirection = Vector3.zero;
        if (input.forward > 0) {
            addForce += Th.forward;
            // Forward climbs up, but at 120 degrees or more the direction flips to down. Backward
            // uses the opposite mapping, and only forward also pushes toward Th.forward.
            if (angle < 120) currentDirection = TLadder.T.up;
            else currentDirection = -TLadder.T.up;
        }
        if (input.left > 0) { addForce += -Th.right; }
        if (input.backward > 0) {
            if (angle < 120) currentDirection = -TLadder.T.up;
            else currentDirection = TLadder.T.up;
        }
        if (input.right > 0) { addForce += Th.right; }
        BcanJump = true;
        BduckJumped = false;
        Bwalljump2ed = false;
        // Only the climb direction is normalized. Forward at a 90 degree angle gives Th.forward +
        // ladder up, which has a length of about 1.41 before scaling.
        addForce += currentDirection.normalized;
        // Jumping clears releasedJump, so later frames also take the early branch above until
        // releasedJump is set again.
        if (input.jumpDown) {
            releasedJump = false;
            GetDir();
            GetM();
            Move();
            return;
        }
        // Velocity is set directly, not added as force, and it is scaled by FrunM while running.
        RB.velocity = (addForce * FladderSpeed * TLadder.speed) * ((input.run) ? FrunM : 1);
    }
    public void Death() {
        // God mode, flying and the post-revive godModeTillGrounded window all block death.
        if (M.godmode || M.fly || godModeTillGrounded) return;
        Death2();
    }
    void Death2() {
        // Worn items come off before the ragdoll spawns. The player's colliders are disabled only
        // when a rigidbody exists, and M.Died runs last after the death bell starts at a random
        // pitch between 0.8 and 1.2.
        for (int i = 0; i < weared.Length; i++) {
            if (weared[i] == null) continue;
            TakeOff(i, true);
        }
        SwindSource.Stop();
        SpawnRagdol();
        mainscript.CallModEvent(this, "prePlayerDeath");
        SwitchToCockpitView(otherView());
        MoveCamParent(Th.position);
        if (RB != null) foreach (Collider Q in C) Q.enabled = false;
        mind = false;
        died = true;
        SDeathBellSource.outputAudioMixerGroup = deathbellGroup;
        SDeathBellSource.clip = mainscript.M.SdeathBell;
        SDeathBellSource.volume = 1;
        SDeathBellSource.loop = false;
        SDeathBellSource.pitch = UnityEngine.Random.Range(0.8f, 1.2f);
        SDeathBellSource.enabled = true;
        if (!SDeathBellSource.isPlaying) SDeathBellSource.Play();
        M.Died();
    }
    void SpawnRagdol() {
        // Does nothing if no ragdoll was prepared, such as when prefabRagdol is unset.
        if (spawnedRagdol == null) return;
        spawnedRagdol.GetComponent<tosaveitemscript>().FStart();
        spawnedRagdol.transform.parent = null;
        Vector3 vel = Vector3.zero;
        // The ragdoll inherits the velocity of the first rigidbody found on this object or its
        // parents, so it keeps moving with a falling player or a car.
        if (GetComponentInParent<Rigidbody>() != null) vel = GetComponentInParent<Rigidbody>().velocity;
        for (int i = 0; i < ragdolRBs.Length; i++) {
            ragdolRBs[i].isKinematic = false;
            ragdolRBs[i].velocity = vel;
        }
        for (int i = 0; i < ragdolRenderers.Length; i++) {
            ragdolRenderers[i].enabled = true;
        }
        spawnedRagdolro.CopyFrom(outfit);
        spawnedRagdolrp.Upd(ragdolPos);
        spawnedRagdol.transform.parent = null;
        // The ragdoll was detached above, so this collider list holds only the player's own
        // colliders. Each of them is set to ignore every ragdoll collider.
        foreach (var c in GetComponentsInChildren<Collider>()) {
            for (int i = 0; i < ragdolColliders.Length; i++) {
                ragdolColliders[i].enabled = true;
                Physics.IgnoreCollision(c, ragdolColliders[i]);
            }
        }
    }
    public void Respawn() {
        // Revives first and then empties the hands and the inventory.
        Revive();
        RightHandRelease();
        Drop();
        DropInventory();
        Vector3 pos = transform.position;
        // Picks a random horizontal heading and a distance of 40 to 60 units from where the player
        // stands.
        pos += Quaternion.Euler(0, UnityEngine.Random.Range(0f, 360f), 0) * Vector3.forward * UnityEngine.Random.Range(40f, 60f);
        RaycastHit hit;
        // Casts down from 1000 units above to find the ground. If nothing is hit, the player is
        // raised 20 units instead, and then 1.5 more is added either way.
        if (Physics.Raycast(pos + Vector3.up * 1000, Vector3.down, out hit, Mathf.Infinity)) {
            pos.y = hit.point.y;
        } else {
            pos.y += 20;
        }
        pos.y += 1.5f;
        transform.position = pos;
        if (Car != null) GetOut(transform.position, true);
    }
    public void DropInventory() {
        // Calls DropFromInv for each slot index in turn.
        for (int i = 0; i < inventory.Count; i++) DropFromInv(i);
    }
    public void Revive() {
        earRinging = 0;
        earRingingTarget = 0;
        // Undoes the collision ignores set in SpawnRagdol for the old ragdoll, including inactive
        // colliders, before RagdolReset replaces ragdolColliders.
        if (ragdolColliders != null) {
            foreach (Collider c2 in GetComponentsInChildren<Collider>(true)) {
                for (int i = 0; i < ragdolColliders.Length; i++) {
                    if (c2 != null && ragdolColliders[i] != null) Physics.IgnoreCollision(c2, ragdolColliders[i], false);
                }
            }
        }
        survival.Restart();
        // Makes the player immune to Death until the flag is cleared elsewhere.
        godModeTillGrounded = true;
        if (!Bsitting) {
            transform.position += Vector3.up;
            // Keeps the heading but removes tilt. The forward + up vector is flattened onto the
            // ground plane, so a body lying on its back still ends up upright.
            transform.rotation = Quaternion.LookRotation(Vector3.ProjectOnPlane(transform.forward + transform.up, Vector3.up).normalized);
        }
        SDeathBellSource.Stop();
        mind = true;
        died = false;
        if (RB != null) RB.constraints = defaultRBc;
        for (int i = 0; i < C.Length; i++) {
            C[i].sharedMaterial = defPhysMats[i];
        }
        M.Revive();
        RagdolReset();
    }
    public void GetLook() {
        // Mouse look is scaled by the shared XY sensitivity times the per-axis sensitivity, then
        // optionally inverted.
        LOOKY = input.lookY * settingsscript.s.S.FMouseSensXY * settingsscript.s.S.FMouseSensY;
        if (settingsscript.s.S.BInvertMouseSensY) LOOKY = -LOOKY;
        LOOKX = input.lookX * settingsscript.s.S.FMouseSensXY * settingsscript.s.S.FMouseSensX;
        if (settingsscript.s.S.BInvertMouseSensX) LOOKX = -LOOKX;
        BkeyLook = false;
        // While seated, not leaning and holding key-look, the movement keys replace the mouse
        // deltas and no inversion is applied.
        if (Bsitting && !Bleaning && input.keyLooking) {
            BkeyLook = true;
            LOOKX = (input.right-input.left) * settingsscript.s.S.FKeyLookSens;
            LOOKY = (input.forward-input.backward) * settingsscript.s.S.FKeyLookSens;
        }
        // Looking stays true for 0.1 seconds after the last nonzero input, counted down by dt.
        if (LOOKX != 0 || LOOKY != 0) {
            LookingTime = 0.1f;
            Looking = true;
        } else {
            if (LookingTime > 0) {
                LookingTime -= dt;
            } else {
                Looking = false;
            }
        }
    }
    /// <summary>
    /// True while the camera view or the map view is active. Death2 passes this to
    /// SwitchToCockpitView.
    /// </summary>
    public bool otherView() {
        return camView || mapView;
    }
}
