/*
 * Runs the player's per-frame actions: jumping, wall grip, walking, looking, carrying and holding
 * items, pouring or drinking from tanks, switching camera views and sitting in seats. GetDir turns
 * input into the vector `dir` and the `forward`/`backward` flags, and Move reads them to change
 * `RB` velocity. Pickup, RightHandGrip, RightHandRelease and Drop pass one item between `pickedUp`
 * (carried), `inHandP` (held) and the inventory. They keep the `TpickedUp` anchors and `Bpickedup`
 * in step with that item. GetIn parents the body to a seat and destroys `RB`, so `RB` is null
 * while seated.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR;
using static ls;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Rendering.PostProcessing;

public partial class fpscontroller : MonoBehaviour
{
	public void Reload(ammoscript pA, weaponscript pW)
	{
		pW.Reload(pA);
	}
	/// <summary>
	/// Uses the same weapon call as Reload; the extra `true` argument selects the unload path.
	/// </summary>
	public void Unload(ammoscript pA, weaponscript pW)
	{
		pW.Reload(pA, true);
	}
	public void ADuckJump()
	{
		// A duck jump needs the player at least half crouched; at 0.4 the call does nothing.
		if (duckValue < 0.5f)
		{
			return;
		}
		lastDucked = true;
		Bduck = true;
		BduckJumped = true;
		// Clearing this allows one duck jump per airborne phase; AJump or Grip sets it again.
		BcanDuckJump = false;
		RB.AddForce(Tb.up * FjumpForce * FduckJumpM);
	}
	public void AJump()
	{
		// A normal jump re-arms the duck jump and the wall jump for the coming air time.
		BcanDuckJump = true;
		BcanWallJump = true;
		BduckJumped = false;
		RB.AddForce(Tb.up * FjumpForce);
	}
	public void AWallJump()
	{
		// Grip first limits the downward speed, so the upward force works against a smaller fall
		// speed.
		Grip();
		BcanWallJump = false;
		RB.AddForce(Tb.up * FjumpForce * FwallJumpM);
	}
	public void AWallJump2()
	{
		// Unlike AWallJump, this does not disarm itself; Move clears `Bwalljump2ed` when grounded
		// and uses it to allow hanging while jump is held.
		Bwalljump2ed = true;
		Grip();
		RB.AddForce(Tb.up * FjumpForce * FwallJumpM2);
	}
	public void Grip()
	{
		// Grip applies only while falling and no faster than `FmaxGripFallSpeed`; rising or
		// fast-falling bodies are left alone.
		if (RB.velocity.y < 0f && RB.velocity.magnitude <= FmaxGripFallSpeed)
		{
			// Only the vertical speed is limited, to the range FGripLoose..FmaxFall; horizontal
			// speed is kept.
			RB.velocity = new Vector3(RB.velocity.x, Mathf.Clamp(RB.velocity.y, FGripLoose, FmaxFall), RB.velocity.z);
			BduckJumped = false;
			BcanDuckJump = true;
			griping = true;
		}
	}
	public void RightHandGrip()
	{
		// The carried item moves to the right hand only if it allows that and the hand is empty.
		if (pickedUp != null && pickedUp.canHoldRightHand && inHandP == null)
		{
			inHandP = pickedUp;
			pickedUp.inRightHand = true;
			// From here the item is kinematic and parented to the hand, so physics no longer moves
			// it; RightHandRelease undoes both steps.
			inHandP.changeLayer(M.RHLayer);
			inHandP.RB.isKinematic = true;
			pickedUp = null;
			Bpickedup = false;
			TpickedUp = null;
			inHandP.transform.parent = RH;
			StartCoroutine(RightHandGripAnimation());
			EquippedNow = true;
			inHandP.SyncInventory();
		}
	}
	/// <summary>
	/// Eases the held item toward its hand offset for `rightHandTime` seconds, then snaps it
	/// exactly into place.
	/// </summary>
	public IEnumerator RightHandGripAnimation()
	{
		rightHandStartTime = Time.time;

		// Each frame moves a fraction `dt * rightHandLerp` of the remaining distance. The loop
		// ends early if the item leaves the hand, and the null check below then skips the snap.
		while (inHandP != null && (Time.time - rightHandStartTime) < rightHandTime)
		{
			// With `disableRHFix` the item sits at the hand origin with no rotation instead of its
			// own RHP/RHR offset.
			inHandP.transform.position = Vector3.Lerp(inHandP.transform.position, RH.TransformPoint(inHandP.disableRHFix ? Vector3.zero : inHandP.RHP), dt * rightHandLerp);
			inHandP.transform.localRotation = Quaternion.Lerp(inHandP.transform.localRotation, Quaternion.Euler(inHandP.disableRHFix ? Vector3.zero : inHandP.RHR), dt * rightHandLerp);
			yield return null;
		}

		if (inHandP != null)
		{
			inHandP.transform.position = RH.TransformPoint(inHandP.disableRHFix ? Vector3.zero : inHandP.RHP);
			inHandP.transform.localRotation = Quaternion.Euler(inHandP.disableRHFix ? Vector3.zero : inHandP.RHR);
		}
	}
	public void RightHandRelease()
	{
		// Any carried item is dropped first, because the released hand item becomes the carried
		// item.
		if (pickedUp != null)
		{
			Drop();
		}
		if (inHandP != null)
		{
			inHandP.transform.parent = null;
			inHandP.RB.isKinematic = false;
			pickedUp = inHandP;
			pickedUp.changeLayer(mainscript.pickedUpLayer);
			TpickedUp = pickedUp.transform;
			// The carry anchors are set to the item's current pose, so the item stays where it is
			// at the moment it is handed over.
			TpickedUpParent.position = TpickedUp.position;
			TpickedUpParent2.position = TpickedUp.position;
			TpickedUpParent2.rotation = TpickedUp.rotation;
			TpickedUpParent.rotation = TpickedUp.rotation;
			Bpickedup = true;
			pickedUp.inRightHand = false;
			inHandP.SyncInventory();
			inHandP = null;
			// Blocks an immediate re-grip or recenter right after the release.
			BcanRightHandGrip = false;
			BcanRecenter = false;
		}
	}
	public void Pickup(pickupable p, Vector3 point)
	{
		Pickup(p);
		// The grab point is parented to the item at the camera's rotation, so it moves with the
		// item; Drop returns it to `TpickedUpParent`.
		pickedUpPoint.position = point;
		pickedUpPoint.rotation = Cam.transform.rotation;
		pickedUpPoint.parent = p.transform;
	}
	public void Pickup(pickupable p)
	{
		BnowPickedUp = true;
		// Both hand lock timers restart on pickup, and Drop does the same.
		VMoveLHValue = VMoveLockTime;
		VMoveRHValue = VMoveLockTime;
		// The item goes into the selected slot only if that slot is empty and the item can be
		// stored; it is never placed in another slot.
		if (inventory[selectedInv] == null && p.canInventory)
		{
			inventory[selectedInv] = p;

			M.RefreshInventory();
		}
		releasedF = false;
		Bpickedup = true;
		p.Pickup();
		pickedUp = p;
		TpickedUp = p.transform;
		// The carry anchors start at the item's pose, so the pickup does not make it jump.
		TpickedUpParent.position = TpickedUp.position;
		TpickedUpParent2.position = TpickedUp.position;
		TpickedUpParent2.rotation = TpickedUp.rotation;
		TpickedUpParent.rotation = TpickedUp.rotation;
	}
	public void Drop()
	{
		Drop(false);
	}
	public void Drop(bool isDestroyed)
	{
		if (pickedUp == null)
		{
			return;
		}
		VMoveLHValue = VMoveLockTime;
		VMoveRHValue = VMoveLockTime;
		pickedUpPoint.position = TpickedUpParent.position;
		pickedUpPoint.rotation = TpickedUpParent.rotation;
		pickedUpPoint.parent = TpickedUpParent;
		if (!isDestroyed)
		{
			// When the item still exists, it is detached from any parent before its own Drop runs.
			pickedUp.transform.parent = transform;
			pickedUp.transform.parent = null;
		}
		// Every inventory slot that refers to this item is cleared, even if it appears more than
		// once.
		for (int t = 0; t < inventory.Count; t++)
		{
			if (inventory[t] == pickedUp)
			{
				inventory[t] = null;
			}
		}
		weightM = 1f;
		weightM2 = 1f;
		releasedF = false;
		TpickedUp = null;
		// A throw needs more than `minThrowForce`; otherwise the item is released without an
		// impulse. For example, throwForce 10 and throwForceM 2 push along the head's forward
		// direction with strength 20.
		if (throwForce > minThrowForce)
		{
			pickedUp.Drop(Th.forward * throwForce * throwForceM);
		}
		else
		{
			pickedUp.Drop(false);
		}
		throwForce = 0f;
		pickedUp = null;
		Bpickedup = false;
	}
	public void Move()
	{
		if (input.jump)
		{
			// Holding jump while only the lower wall sensor is touching, after a second wall jump,
			// keeps the player hanging by calling Grip every frame.
			if (!canwalljump2.sensed && canwalljump.sensed && Bwalljump2ed)
			{
				Grip();
			}
			else
			{
				griping = false;
			}
		}
		else
		{
			griping = false;
		}
		// A duck press starts a duck jump either in the air, or on the ground together with jump,
		// as long as one is still allowed.
		if (input.duckDown && ((!BcanJump && BcanDuckJump) || (BcanDuckJump && input.jump)))
		{
			ADuckJump();
		}
		if (BcanJump || griping)
		{
			if (!griping)
			{
				if (dir != Vector3.zero)
				{
					// The platform speed is subtracted so that riding a moving body does not speed
					// up head bob.
					tempRBfloat = RB.velocity.magnitude;
					if (interiorRB != null)
					{
						tempRBfloat -= interiorRB.velocity.magnitude;
					}
					currentAdd = dt * walkBobSpeed + tempRBfloat * walkBobSpeedRB * dt;
					walkBobState += currentAdd;
					if (forward)
					{
						walkAnimationState += currentAdd * walkSpeedModifier;
					}
					else if (backward)
					{
						walkAnimationState -= currentAdd * walkSpeedModifier;
					}
					// `ws` follows a sine of the bob phase; a step sound plays once each time it
					// falls below `-walkbobSoundF`, and `wdown` latches until it rises again.
					ws = Mathf.Sin(walkBobState) * maxWalkBob;
					TStandHeadPos.localPosition = new Vector3(0f, TdefStandPos.localPosition.y + ((settingsscript.s.S.BWalkHeadBob) ? (ws) : (0f)), 0f);
				}
				if (ws <= -walkbobSoundF)
				{
					if (!wdown)
					{
						wdown = true;
						stepScript.Step(duckValue + (input.run ? 0.15f : 0f));
					}
				}
				else
				{
					wdown = false;
				}
				Bwalljump2ed = false;
			}
			if (input.jumpDown)
			{
				AJump();
			}
			// Walk speed scales with crouch depth. At `ctrlDuckValue` or above it blends
			// FduckM..1, and below it blends FProneM..FduckM. For example, ctrlDuckValue 0.5 and
			// duckValue 0.75 give t = 0.5, halfway between FduckM and 1.
			FmaxSpeed = FdefMaxSpeed * weightM * (input.run ? FrunM : 1f) * ((duckValue >= ctrlDuckValue) ? Mathf.Lerp(FduckM, 1f, Mathf.InverseLerp(ctrlDuckValue, 1f, duckValue)) : Mathf.Lerp(FProneM, FduckM, Mathf.InverseLerp(0f, ctrlDuckValue, duckValue))) * ((griping) ? FGripM : 1f);
			if (griping)
			{
				// When gripping, the force steers the current velocity toward the wanted one in
				// the horizontal plane, instead of adding to it.
				forcedir = Vector3.ProjectOnPlane((dir * FspeedM - RB.velocity), Vector3.up);
			}
			else
			{
				forcedir = dir * FspeedM;
			}
			if (pushgripping)
			{
				// While push-gripping, the input pushes the vehicle at the player's position and
				// does not move the player's own body.
				pushgrip.car.RB.AddForceAtPosition(Vector3.ProjectOnPlane(dir, pushgrip.car.transform.up).normalized * FspeedM * pushgripForce, transform.position);
			}
			else if (interiorRB == null)
			{
				RB.velocity += forcedir;
			}
			else
			{
				// On a moving interior the added velocity is divided by the platform speed times
				// angle/180. For example, at 10 m/s and against the motion (180°), n = 10 and one
				// tenth of the force is used. Along the motion, n = 0 and the full force is used.
				float n = interiorRB.velocity.magnitude * Mathf.InverseLerp(0f, 180f, Vector3.Angle(forcedir,interiorRB.velocity));
				if (n > 0f)
				{
					RB.velocity += (forcedir / n);
				}
				else
				{
					RB.velocity += forcedir;
				}
			}
		}
		else
		{
			if (input.duckUp || spaceducked)
			{
				spaceducked = false;
				// Releasing duck in the air after a duck jump pulls the body down by FinverseDuck
				// times the jump force.
				if (BduckJumped)
				{
					BduckJumped = false;
					RB.AddForce(-Tb.up * FjumpForce * FinverseDuck);
				}
			}
			if (input.jumpDown)
			{
				if (canwalljump.sensed)
				{
					if (BcanWallJump)
					{
						if (canwalljump.sensed)
						{
							AWallJump();
						}
						else
						{
							spaceDuck = true;
							ADuckJump();
						}
					}
					else if (!canwalljump2.sensed)
					{
						AWallJump2();
					}
					else if (BcanDuckJump)
					{
						spaceDuck = true;
						ADuckJump();
					}
				}
				else if (BcanDuckJump)
				{
					spaceDuck = true;
					ADuckJump();
				}
			}
			// In the air the steering force is scaled by `FairM`, and the speed cap cannot exceed
			// the speed recorded while last grounded.
			RB.AddForce(dir * FairM * dt);
			FmaxSpeed = Mathf.Clamp(FmaxSpeed, -speedWhenJumped, speedWhenJumped);
		}
		vxy = Vector3.ProjectOnPlane(RB.velocity, Tb.up);
		// The vertical part is taken apart before the horizontal clamp and added back afterwards;
		// its size is limited to FmaxFall.
		vz = Vector3.Project(Vector3.ClampMagnitude(RB.velocity, FmaxFall), Tb.up);
		if (interior && interiorsens.T.transform.root.GetComponent<Rigidbody>() != null)
		{
			Vector3 v2 = interiorsens.T.transform.root.GetComponent<Rigidbody>().velocity;
			// Inside a moving body the horizontal cap grows by the body's speed while moving with
			// it: fully at 0°, not at all from 90° up.
			RB.velocity = Vector3.ClampMagnitude(new Vector3(RB.velocity.x, 0f, RB.velocity.z), v2.magnitude * Mathf.InverseLerp(90f, 0f, Vector3.Angle(RB.velocity, v2)) + FmaxSpeed);
		}
		else
		{
			RB.velocity = Vector3.ClampMagnitude(new Vector3(RB.velocity.x, 0f, RB.velocity.z), FmaxSpeed);
		}
		RB.velocity += vz;
		if (BcanJump)
		{
			// Recorded every grounded frame, so the air cap uses the speed at takeoff.
			speedWhenJumped = RB.velocity.magnitude;
		}
	}
	public float Sight()
	{
		// Returns the look sensitivity factor. It is 1 normally, 0.1 with binoculars and 0.4 when
		// zooming; the right mouse button counts only when nothing is carried.
		if (!Bbinoculars && !input.zoom && (pickedUp != null || !input.rmb))
		{
			return 1f;
		}
		if (Bbinoculars)
		{
			return 0.1f;
		}
		return 0.4f;
	}
	public void Look(bool xlook, bool ylook)
	{
		float v2 = Sight();
		if (ylook)
		{
			FyRot -= LOOKY * v2;
		}
		if (Bsitting)
		{
			if (xlook)
			{
				// While seated, yaw collects in FxRot and is clamped to the seat's limit unless
				// the seat allows unlimited turning.
				FxRot += LOOKX * v2;
			}
			if (!seat.limitLessRot)
			{
				FxRot = Mathf.Clamp(FxRot, -seat.rotLimit, seat.rotLimit);
			}
			FyRot = Mathf.Clamp(FyRot, -89f, 89f);
			if (XRSettings.enabled)
			{
				// In VR only the change since the last frame is applied, as a rotation of the lean
				// pivot about the body's up axis.
				THeadLean.Rotate(Tb.up, FxRot - lastFxRot, Space.World);
				lastFxRot = FxRot;
			}
			else
			{
				Th.localEulerAngles = new Vector3(FyRot, FxRot, 0f);
			}
			return;
		}
		if (xlook)
		{
			// On foot, yaw turns the whole body, and only the pitch goes to the head.
			Tb.Rotate(0f, LOOKX * v2, 0f);
		}
		FyRot = Mathf.Clamp(FyRot, -89f, 89f);
		if (!XRSettings.enabled)
		{
			Th.localEulerAngles = new Vector3(FyRot, 0f, 0f);
		}
	}
	public void GetDir()
	{
		forward = false;
		backward = false;
		dir = Vector3.zero;
		if (pushgripping)
		{
			moveFBAxis = pushgrip.transform.root.forward;
			if (input.forward > 0f)
			{
				forward = true;
				dir += moveFBAxis * input.forward;
			}
			if (input.backward > 0f)
			{
				backward = true;
				dir += -moveFBAxis * input.backward;
			}
			// The push direction follows the vehicle's forward axis, turned by its current
			// steering angle about world up.
			dir = Quaternion.Euler(0f, pushgrip.steerValue * pushgrip.car.steerAngle, 0f) * dir;
		}
		else
		{
			if (XRSettings.enabled)
			{
				// Projecting the camera's forward onto the ground plane gives a zero vector when
				// looking straight up or down, so the camera's up axis is used in those cases.
				if (mainCam.transform.forward == Tb.up)
					moveFBAxis = Vector3.ProjectOnPlane(-mainCam.transform.up, Tb.up).normalized;
				else if (mainCam.transform.forward == -Tb.up)
					moveFBAxis = Vector3.ProjectOnPlane(mainCam.transform.up, Tb.up).normalized;
				else
					moveFBAxis = Vector3.ProjectOnPlane(mainCam.transform.forward, Tb.up).normalized;

				if (mainCam.transform.right == Tb.up)
					moveRLAxis = Vector3.ProjectOnPlane(-mainCam.transform.up, Tb.up).normalized;
				else if (mainCam.transform.right == -Tb.up)
					moveRLAxis = Vector3.ProjectOnPlane(mainCam.transform.up, Tb.up).normalized;
				else
					moveRLAxis = Vector3.ProjectOnPlane(mainCam.transform.right, Tb.up).normalized;
			}
			else
			{
				moveFBAxis = Tb.forward;
				moveRLAxis = Tb.right;
			}

			if (input.left > 0f)
			{
				// Strafing also sets `forward`, so the walk animation runs forward while moving
				// sideways.
				forward = true;
				dir += -moveRLAxis * input.left;
			}
			if (input.right > 0f)
			{
				forward = true;
				dir += moveRLAxis * input.right;
			}
			if (input.forward > 0f)
			{
				forward = true;
				dir += moveFBAxis * input.forward;
			}
			if (input.backward > 0f)
			{
				backward = true;
				dir += -moveFBAxis * input.backward;
			}
		}
		// Diagonal input is limited to unit length. For example, forward 1 plus right 1 has length
		// about 1.41 and is scaled down to 1.
		dir = Vector3.ClampMagnitude(dir, 1f);
	}
	public void GetM()
	{
		// Releasing duck after a duck press asks to stand up; holding duck cancels that request.
		if (input.duckUp && lastDucked)
		{
			getup = true;
		}
		if (input.duckDown)
		{
			lastDucked = true;
		}
		if (input.duck)
		{
			getup = false;
			Bduck = true;
		}
		else if (!spaceDuck)
		{
			Bduck = false;
		}
		// A crouch started by a jump press ends when jump is released, and Move then gets one
		// `spaceducked` frame for its air push-down check.
		if (!input.jump && spaceDuck)
		{
			if (lastDucked)
			{
				getup = true;
			}
			spaceDuck = false;
			spaceducked = true;
		}
	}
	public void DrawRays()
	{
		Debug.DrawRay(Tb.position, forcedir * FrayMf, Color.blue);
		Debug.DrawRay(Tb.position, dir * FrayMd, Color.yellow);
		if (RB != null)
		{
			Debug.DrawRay(Tb.position, RB.velocity * FrayMr, Color.red);
		}
	}
	public bool CanDuck()
	{
		// Crouching needs a locked cursor and no tuning, reloading or humming. While carrying, it
		// also needs lean held without the right mouse button.
		return !BcanTune && M.crsrLocked && !reloading && !humming && ((input.lean && Bpickedup && !input.rmb) || !Bpickedup);
	}
	/// <summary>
	/// Scans the head-room sensors in order and stops at the first blocked one. The result is pF
	/// clamped to the last free sensor's height minus duckValue. For example, pF 0.3, duckValue
	/// 0.5, a free sensor at 0.7 and then a blocked one give 0.2. A blocked first sensor gives 0.
	/// </summary>
	public float CanStandUp(float pF)
	{
		if (!M.crsrLocked)
		{
			return 0f;
		}
		float v = 0f;
		for (int i = 0; i < sensList.Count; i++)
		{
			if (sensList[i].S.sensed)
			{
				break;
			}
			v = Mathf.Clamp(pF, 0f, sensList[i].F - duckValue);
		}
		return Mathf.Clamp(v, 0f, 1f);
	}
	public bool CanPickupSit(pickupable p)
	{
		// Standing players may pick up anything. Seated players may pick up only a non-null item
		// that does not forbid it; for the item that the seat's saved object refers to,
		// `canPickupItself` decides.
		if (Bsitting)
		{
			if (Bsitting)
			{
				if (p != null)
				{
					if (!p.cantPickupWhileSitting)
					{
						if (seat.tosave != null)
						{
							if (seat.tosave.P != null && seat.tosave.P == p)
							{
								return p.canPickupItself;
							}
						}
						return true;
					}
					return false;
				}
				return false;
			}
			return false;
		}
		return true;
	}
	public bool MountFunc(partslotscript p)
	{
		// Each call sets the mount prompt. Only a mountUp press mounts and returns true.
		StringMountDismount = ls.l.g(w.mount);
		BcanMount = true;
		if (input.mountUp)
		{
			nowMounted = true;
			// The carried item is kept here because Drop clears `pickedUp`. It must not be null,
			// since its part is crafted into the slot and then claimed.
			pickupable p2 = pickedUp;
			Drop();
			p.Craft(p2.part);
			p2.part.tosaveitem.Claim(false);
			return true;
		}
		return false;
	}
	public void DrinkFill(tankscript t1, tankcapscript t2, bool _drink)
	{
		canFill2 = (selectedCap != drink);
		// Pouring happens only while the button is held, the cursor is locked, the target tank is
		// not full and the source is not empty.
		if (input.lmb && M.crsrLocked && t2.Tank.F.GetAmount() < t2.Tank.F.maxC && t1.F.GetAmount() > 0f)
		{
			float amount = mainscript.M.pourSpeed * t2.valve * Time.deltaTime * t2.flowA;
			if (_drink)
			{
				amount *= drinkModifier;
				// The filter is filled only with fluids the body still needs: water if thirsty,
				// blood if hurt.
				drinkFilter.Clear();
				if (survival.water < survival.maxWater)
				{
					drinkFilter.Add(mainscript.fluidenum.water);
				}
				if (survival.hp < survival.maxHp)
				{
					drinkFilter.Add(mainscript.fluidenum.blood);
				}
				// Each effect is proportional to that fluid's share of the source. For example,
				// 50% water turns half of the drunk amount into water.
				survival.Drink(amount * t1.F.GetPercent(mainscript.fluidenum.water));
				survival.Heal(amount * t1.F.GetPercent(mainscript.fluidenum.blood) * survival.bloodToHpRatio, false);
				survival.Heal(amount * t1.F.GetPercent(mainscript.fluidenum.alcohol) * survival.alcoholHeal, false);
				survival.ConvWaterToPiss(amount * t1.F.GetPercent(mainscript.fluidenum.alcohol) * survival.alcoholConvertToPiss);
				survival.Damage(amount * t1.F.GetPercent(mainscript.fluidenum.oil) * survival.carFluidsDamage, false);
				survival.Damage(amount * t1.F.GetPercent(mainscript.fluidenum.gas) * survival.carFluidsDamage, false);
				survival.Damage(amount * t1.F.GetPercent(mainscript.fluidenum.diesel) * survival.carFluidsDamage, false);
			}
			// Oily sources (over 25% oil) pour more slowly into slow-oil tanks as they fill, but
			// never slower than 0.0001 per frame and never faster than the normal amount.
			if (t1.F.GetPercent(mainscript.fluidenum.oil) > 0.25f && t2.Tank.slowOil)
			{
				speedAmount = t2.Tank.F.GetAmount();
				if (speedAmount > 0.05f && t2.Tank.F.GetPercent(mainscript.fluidenum.oil) < 1f)
				{
					amount = Mathf.Clamp(amount * speedAmount * M.slowOilModifier, 0.0001f, amount);
				}
			}
			t2.Tank.F.pour(t1.F, amount, true, _drink && (survival.water < survival.maxWater || survival.hp < survival.maxHp), drinkFilter);
			t2.Filling();
			t2.PlayFillSound();
			t2.Tank.Upd(false);
			t1.Upd(false);
		}
	}
	public void CalcUsableAxis(usablescript u, float X, float Y, out float x, out float y)
	{
		if (u.relativeRot)
		{
			// The head-plane mouse motion is projected onto the usable's axis, and both outputs
			// get the same value.
			Vector3 v = u.MouseT.right * u.MouseAxis.x + u.MouseT.up * u.MouseAxis.y + u.MouseT.forward * u.MouseAxis.z;
			Vector3 v2 = Th.forward * Y + Th.right * X;
			x = (y = Vector3.Dot(v2, v));
			return;
		}
		if (u.relativeRot2)
		{
			Vector3 v3 = u.MouseT2.right * u.MouseAxis2X.x + u.MouseT2.up * u.MouseAxis2X.y + u.MouseT2.forward * u.MouseAxis2X.z;
			float n = Vector3.Dot(Th.right, v3);
			// A horizontal axis that is nearly at right angles to the view (|dot| ≤ 0.2) keeps the
			// raw input, so the control does not freeze.
			if (Mathf.Abs(n) > 0.2f)
			{
				x = (n * X);
			}
			else
			{
				x = X;
			}
			Vector3 v4 = u.MouseT2.right * u.MouseAxis2Y.x + u.MouseT2.up * u.MouseAxis2Y.y + u.MouseT2.forward * u.MouseAxis2Y.z;
			float n2 = Vector3.Dot(Th.up, v4);
			float n3 = Vector3.Dot(Th.forward, v4);
			// The vertical input follows whichever head axis, up or forward, lines up more with
			// the usable's axis, and takes that alignment as its sign and scale.
			if (Mathf.Abs(n2) > Mathf.Abs(n3))
			{
				y = n2 * Y;
				return;
			}
			y = n3 * Y;
			return;
		}
		x = X;
		y = Y;
	}
	public void SwitchToCockpitView(bool _VRCamoffset)
	{
		mainscript.M.PPVSunGlasses.enabled = settingsscript.s.S.BEnableSunGlassesEffects;
		wearedRenderer.make = true;
		switchedCam = true;
		camView = false;
		drinkCol.enabled = true;
		for (int i = 0; i < pumpkinhead.Length; i++)
		{
			pumpkinhead[i].layer = 12;
		}
		if (_VRCamoffset && XRSettings.enabled)
		{
			SetCamParent(THeadLean);
			// The VR camera offset saved by SwitchToOutsideView is restored.
			CamParent.localPosition = vrCamOffsetBeforeOutside;
			CamParent.localRotation = vrCamRotOffsetBeforeOutside;
		}
	}
	public void SwitchToOutsideView()
	{
		// The cockpit VR offset is saved only when the outside view is not being restored after a
		// drop camera.
		if (XRSettings.enabled && !camViewBeforeDropCam)
		{
			vrCamOffsetBeforeOutside = CamParent.localPosition;
			vrCamRotOffsetBeforeOutside = CamParent.localRotation;
		}
		for (int i = 0; i < pumpkinhead.Length; i++)
		{
			pumpkinhead[i].layer = 17;
		}
		switchedCam = true;
		if (Bsitting)
		{
			camView = true;
			drinkCol.enabled = false;
		}
		if (seat != null)
		{
			if (seat.rootOrigin)
			{
				// The camera pivot's up axis is turned to match the seat's (or its root's) up
				// axis, keeping its current heading.
				CarCamParent.rotation = Quaternion.FromToRotation(CarCamParent.up, seat.transform.root.up) * CarCamParent.rotation;
			}
			else
			{
				CarCamParent.rotation = Quaternion.FromToRotation(CarCamParent.up, seat.transform.up) * CarCamParent.rotation;
			}
		}
		else
		{
			// With no seat, the head objects are set back to the cockpit layer, so the outside
			// layer applies only while seated.
			for (int j = 0; j < pumpkinhead.Length; j++)
			{
				pumpkinhead[j].layer = 12;
			}
		}
		// The worn overlay and sunglasses effect are shown only when no other view is active.
		wearedRenderer.make = !otherView();
		mainscript.M.PPVSunGlasses.enabled = !otherView() && settingsscript.s.S.BEnableSunGlassesEffects;
	}
	public void SwitchBackFromDropCam()
	{
		dropCamFollow = false;
		dropCam = false;
		if (camViewBeforeDropCam)
		{
			// Returns to whichever view was active before the drop camera.
			SwitchToOutsideView();
			return;
		}
		SwitchToCockpitView(true);
	}
	private void LateUpdate()
	{
		// Runs after updates, so while binoculars are up the camera follows the scope's camera
		// pose after all movement.
		if (Bbinoculars)
		{
			MoveCamParent(currentTavcso.CamR.transform.position);
			RotateCamParent(currentTavcso.CamR.transform.rotation);
		}
	}
	public void SetAllCamFov()
	{
		if (Bbinoculars)
		{
			currentFieldOfView = currentTavcso.currentFov;
		}
		Cam.fieldOfView = currentFieldOfView;
		farCamera.fieldOfView = currentFieldOfView;
		// The far-terrain and sky cameras run only while the main camera is on and their setting
		// is enabled.
		farCamera.enabled = Cam.enabled && settingsscript.s.S.BFarTerrain;
		skyCamera.fieldOfView = currentFieldOfView;
		skyCamera.enabled = Cam.enabled && settingsscript.s.S.BSkyObjs;
		mainCam.fieldOfView = currentFieldOfView;
		saveScreenshotCam.fieldOfView = currentFieldOfView;
		mainCam.enabled = Cam.enabled;
		if (mainscript.M.SettingObj.S.IStereo3D > 0)
		{
			if (mainscript.M.s3d == null)
			{
				// The stereo handler is fetched on first use and reused afterwards.
				mainscript.M.s3d = GetComponent<S3DCamsHandlerScript>();
			}
			mainscript.M.s3d.UpdFov(currentFieldOfView);
		}
	}
	public void SetAllCamFov(float fov)
	{
		currentFieldOfView = fov;
		SetAllCamFov();
	}
	public void GetIn(seatscript _u)
	{
		standLean = false;
		StopPushGripping();
		sat = true;
		if (seat != null)
		{
			// Leaving a previous seat first, so both seats can update their load at the end.
			seat.GetOut();
			lastSeat = seat;
			currentlastSeat = seat;
		}
		seat = _u;
		if (seat.transform.root.GetComponent<Rigidbody>() != null)
		{
			// Pushes the vehicle down with the player's weight, scaled by the vehicle's mass up to
			// 1000. For example, a 500 kg vehicle gets half the force.
			seat.transform.root.GetComponent<Rigidbody>().AddForceAtPosition(Vector3.down * mass.Mass() * FCarSitWeightM * Mathf.InverseLerp(0f, 1000f, seat.transform.root.GetComponent<Rigidbody>().mass), Tb.position);
		}
		Bsitting = true;
		Bduck = false;
		_u.GetIn();
		toSeat = _u.tosave;
		if (_u.Car != null)
		{
			lastCar = (Car = _u.Car);
			currentCar = (M.currentCar = Car.carType);
		}
		else
		{
			lastCar = null;
		}
		THeadLean.position = TStandHeadPos.position;
		Collider[] cList = C;
		foreach (Collider v in cList)
		{
			v.gameObject.layer = 10;
		}
		// The head's world position and rotation are saved around the body move, so the view does
		// not jump when sitting down.
		Vector3 position = Th.position;
		Tb.position = _u.sitPos.position;
		Vector3 eulerAngles = Th.eulerAngles;
		Tb.rotation = _u.sitPos.rotation;
		Th.eulerAngles = eulerAngles;
		if (!XRSettings.enabled)
		{
			// Starting yaw is the head's heading relative to the seat's forward direction,
			// measured about the seat's up axis.
			FxRot = Vector3.SignedAngle(seat.transform.forward, Vector3.ProjectOnPlane(Th.forward, seat.transform.up), seat.transform.up);
		}
		Th.position = position;
		Tb.parent = _u.sitPos.transform;

		if (!XRSettings.enabled)
		{
			MoveCamParent(position);
		}
		else
		{
			if (currentlastSeat == null)
			{
				FxRot = 0f;
			}
			FyRot = seat.defYrot;
		}
		seat.UpdMass();
		// The previous seat is updated too, so it drops the player's weight.
		if (lastSeat != null && seat != lastSeat)
		{
			lastSeat.UpdMass();
		}
		currentlastSeat = null;
		// Seated players have no Rigidbody of their own; DrawRays checks for this null.
		Destroy(RB);
		RB = null;
	}
	public void StopPushGripping()
	{
		pushgripping = false;
		if (pushgrip != null)
		{
			pushgrip.inuse = false;
			pushgrip = null;
		}
		// The joint linking the player to the pushed object is destroyed so the two move on their
		// own again.
		if (pushGripJoint != null)
		{
			Destroy(pushGripJoint);
		}
	}
}
