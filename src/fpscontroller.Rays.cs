/*
 * Runs the player's per-frame look-and-interact pass: rays from the camera along its forward axis
 * are cast against separate attach, use, pickup, push and pointing layers. For each hit it raises
 * prompt flags and text fields (BcanUse, E, LMB, StringPickup and others) and carries out the
 * action when the matching input fires. The stages run in a fixed order, and earlier ones set
 * flags (bl, BAttach, BcanMount, BcanDetach, canusetube, canReload) that later ones test so two
 * actions don't fire on one press. Most prompt flags are only ever set to true here and never
 * cleared. rotatings carries a grabbed usable across frames.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using TMPro;
using System.Linq;

public partial class fpscontroller : MonoBehaviour
{
    /// <summary>
    /// Does nothing but return when its guard fails. Otherwise every stage below reads the same
    /// camera pose, so the order of the stages decides which prompt or action wins.
    /// </summary>
    public void RayStuff()
	{
		// While leaning, in another view, with the cursor unlocked, before movement is loaded or
		// while a computer has input, no ray is cast and no flag is touched.
		if (Bleaning || otherView() || !M.crsrLocked || !loadedmove || input.usingComputer)
			return;

		// A rotatable or slidable usable grabbed on an earlier frame stays held without any new
		// raycast. This lasts while the hand is near enough and use, LMB or scroll keeps it going.
		if (rotatings != null)
		{
			// Compared by sqrMagnitude, so doorRelaseDist is a squared distance: a value of 4
			// releases the grip once the hand is more than 2 units away.
			Vector3 diff = (usingHand.position - transform.position);
			if (diff.sqrMagnitude < doorRelaseDist)
			{
				if (input.use || (input.lmb && !noLMBUse) || ((scroll != 0) && rotatings.slideWithScrollWithoutUse))
				{
					if (!sat)
					{
						canRotate = true;
						UseUsable();
						rotating = true;
						return;
					}
				}
			}
		}

		// Reached only when the grip ended. rotatings is set again only if the use stage below
		// grabs a usable this frame.
		rotatings = null;

		RaycastHit hit;
		RaycastHit hit2;

		// canusetube is set by the tank cap stage and read by the pickup stage. bl marks that a
		// part was dismounted this frame, so the layerScript path can't dismount a second one.
		canusetube = false;
		bool bl = false;

		// RaycastAll gives hits in no set order. Sorting them nearest first lets the loop act on
		// the closest valid target and then break.
		attachHits = Physics.RaycastAll(Cam.transform.position, Cam.transform.forward, FrayRange, attachLayer);
		attachHits = attachHits.OrderBy(x => x.distance).ToArray();


		foreach (RaycastHit hit3 in attachHits)
		{
			// Overwritten on every hit, so after the loop hitslot holds the slot of the last hit
			// examined, or null.
			hitslot = hit3.collider.GetComponent<partslotscript>();

			attachTargetscript attach = hit3.collider.GetComponent<attachTargetscript>();

			// Trigger colliders and part slots are passed over unless they also carry an
			// attachTargetscript.
			if (hit3.collider.isTrigger && attach == null)
				continue;

			if (hitslot != null && attach == null)
				continue;

			// With empty hands, looking at a target that holds attachments offers to detach the
			// first one. mountDown picks it up at the hit point and ends the scan.
			if (!BAttach && pickedUp == null && attach != null && attach.dontRemoveAttachedWhenLookingAtThis == false && attach.attachs!=null && attach.attachs.Count > 0)
			{
				pickupable pattach = attach.attachs[0].GetComponentInChildren<pickupable>();
                if (pattach != null)
                {
                	BcanDetach = true;
                	StringMountDismount = ls.l.g(ls.w.detach);
                	if (input.mountDown)
                	{
                		Pickup(pattach, hit3.point);
                		break;
                	}
                }
            }
			// Colliders belonging to the held item are skipped so the ray sees past what the
			// player holds.
			if (pickedUp != null && hit3.collider.transform.IsChildOf(pickedUp.transform))
				continue;
			// Without a held attachable item, or while it was just picked up or a push grip is
			// active, the scan ends at the first hit that gets this far.
			if (BnowPickedUp || pushgripping || pickedUp == null || pickedUp.attach == null)
				break;

			if (pickedUp != null && pickedUp.attach != null)
			{
				bool CanAttach = hit3.collider.GetComponent<attachTargetscript>() != null && hit3.collider.GetComponent<attachTargetscript>().CanAttach(pickedUp.attach);

				// onlyToPoint items attach only to a target whose CanAttach accepts them; the
				// nearest target that refuses stops the search.
				if (pickedUp.attach.onlyToPoint)
				{
					if (!CanAttach)
						break;

					StringMountDismount = ls.l.g(ls.w.attach);
					BCanAttach = true;
					if (input.mountUp)
					{
						// The item is dropped before Attach runs, so it is no longer held when it
						// is fixed to the target.
						BAttach = true;
						pickupable piu = pickedUp;
						Drop();
						piu.attach.Attach(hit3.collider.GetComponent<attachTargetscript>());
					}
					break;
				}
				else
				{
					attachTargetscript ats = hit3.collider.GetComponent<attachTargetscript>();

					// Attaches at a target's defined point. A new "attachPoint" transform is made
					// as a child of ats.target at the target's exact pose, and either the mount or
					// the glue release confirms it.
					if (!pickedUp.attach.ignorePoints && ats != null)
					{
						StringMountDismount = ls.l.g(ls.w.attach);
						BCanAttach = true;

						G = ls.l.g(ls.w.attach);
						BCanAttachGlue = true;
						if (input.mountUp || input.glueUp)
						{
							pickupable piu = pickedUp;
							Drop();
							BAttach = true;
							GameObject go = new GameObject();
							go.name = "attachPoint";
							Transform t = go.transform;
							t.parent = ats.target;
							t.position = ats.target.position;
							t.rotation = ats.target.rotation;
							piu.attach.Attach(t, hit3, ats);
						}
						break;
					}
					else
					{
						// Glues anywhere on the surface. This branch acts on glueDown, a press,
						// while the point branch above acts on a release.
						G = ls.l.g(ls.w.attach);
						BCanAttachGlue = true;
						if (input.glueDown)
						{
							pickupable piu = pickedUp;
                            Drop();
							BAttach = true;
							GameObject go = new GameObject();
							go.name = "attachPoint";
							Transform t = go.transform;
							t.parent = hit3.collider.transform;
							// The anchor sits offsetback out along the surface normal and faces
							// along it; with offsetback 0.02, it is placed 0.02 units off the
							// surface.
							t.position = hit3.point + hit3.normal * piu.attach.offsetback;
							t.forward = hit3.normal;
							piu.attach.Attach(t, hit3);
						}
						break;
					}
				}
			}
		}

		// The second ray, against useLayer, drives mounting, dismounting, usables, seats, driving,
		// flashlights, tank caps and computers.
		if (Physics.Raycast(Cam.transform.position, Cam.transform.forward, out hit2, FrayRange, useLayer))
		{
			usablescript usehit;
			flashlightscript flasht;

			if (!pushgripping && hit2.collider.GetComponent<partslotscript>() != null && !BAttach)
			{
				partslotscript pt = hit2.collider.GetComponent<partslotscript>();
				// Mounting needs an empty slot that allows crafting and whose own pickupable isn't
				// currently held. The held part must fit and no throw may be charging, meaning
				// throwForce is below minThrowForce.
				if (pt.part == null && !pt.cantCraft && (pt.pick == null || (pt.pick != null && !pt.pick.pickedUp)))
				{
					if (pickedUp != null && pickedUp.part != null && throwForce < minThrowForce && !BnowPickedUp && pt.CanCraft(pickedUp.part))
					{
						bl = MountFunc(pt);
					}
				}
				else if (pt.part != null && !BcanDetach && pickedUp == null && !pt.cantUnCraft && CanPickupSit(pt.part.p))
				{
					if (pt.part.p.CanPickup() && !pt.part.p.cantPickupWhileMount)
					{
						// A part whose covering slot is filled can't be taken out until that cover
						// part is removed.
						if (pt.part.cover_CantCraftIfCovered == null || (pt.part.cover_CantCraftIfCovered != null && pt.part.cover_CantCraftIfCovered.part == null))
						{
							StringMountDismount = ls.l.g(ls.w.dismount);
							BcanMount = true;
							if (input.mountDown)
							{
								partscript p = pt.part;
								// The save item is claimed before UnCraft and the claim is
								// released if UnCraft fails, so it stays claimed only when the
								// part really came out.
								p.tosaveitem.Claim(true);
								if (pt.UnCraft())
								{
									Pickup(p.p, hit2.point);
									bl = true;
								}
								else
								{
									p.tosaveitem.Claim(false);
								}
							}
						}
					}
				}
			}

			// The same dismount path, reached through a layerScript collider that points at the
			// part. It is skipped when the slot path already dismounted one this frame.
			if (!BcanDetach && !pushgripping && hit2.collider.GetComponent<layerScript>() != null && pickedUp == null && !bl && !BAttach && hit2.collider.GetComponent<layerScript>().p != null)
			{
				partscript pt = hit2.collider.GetComponent<layerScript>().p.part;
				if (pt != null)
				{
					if (pt.slot != null && !pt.slot.cantCraft && CanPickupSit(pt.p))
					{
						if (pt.slot.part.p.CanPickup() && !pt.slot.part.p.cantPickupWhileMount)
						{
							if (pt.slot.part.cover_CantCraftIfCovered == null || (pt.slot.part.cover_CantCraftIfCovered != null && pt.slot.part.cover_CantCraftIfCovered.part == null))
							{
								StringMountDismount = ls.l.g(ls.w.dismount);
								BcanMount = true;
								if (input.mountDown)
								{
									pt.tosaveitem.Claim(true);
									if (pt.slot.UnCraft())
									{
										Pickup(pt.p, hit2.point);
										bl = true;
									}
									else
									{
										pt.tosaveitem.Claim(false);
									}
								}
							}
						}
					}
				}
			}

			// The help text comes from the nearest helptextscript on the hit object or its
			// parents.
			chelptext=hit2.collider.GetComponentInParent<helptextscript>();
			if(chelptext!=null && chelptext.enabled)
			{
				BhelpText=true;
				ShelpText=chelptext.Text;
				showhelpTextdisabled=chelptext.showifmenudisabledtoo;
			}

			usehit = hit2.collider.GetComponent<usablescript>();
			// Parent objects are searched for a usable only when the player isn't seated.
			if(!sat && usehit==null)
				usehit = hit2.collider.GetComponentInParent<usablescript>();
			if (usehit != null && !sat && !usehit.disable)
			{
				if (usehit.rotateAble)
				{
					lookedUsable = usehit;
					canRotate = true;
					E = usehit.GetRotateText();
					Mouse = true;
					if (!noLMBUse)
					{
						BLMB = true;
						LMB = usehit.GetRotateText();
					}
					if (input.use || (input.lmb && !noLMBUse))
					{
						used = true;
						// Storing the usable in rotatings lets the early branch at the top keep it
						// held on the following frames.
						rotatings = usehit;
						pressedUseuse = usehit;
						MovedUsingHandObj(hit2.point, -hit2.normal, hit2.collider.transform, usehit);
					}
				}
				else
				if (usehit.slideAble)
				{
					// A slideAble usable is offered only if at least one slide axis is enabled.
					if (usehit.slideX || usehit.slideY || usehit.slideXi || usehit.slideYi)
					{
						lookedUsable = usehit;
						canRotate = true;
						E = usehit.GetSlideText();
						Mouse = true;
						if (!noLMBUse)
						{
							LMB = usehit.GetSlideText();
							BLMB = true;
						}
						if (input.use || (input.lmb && !noLMBUse) || ((scroll != 0f) && usehit.slideWithScrollWithoutUse))
						{
							used = true;
							rotatings = usehit;
							UseUsable();
							pressedUseuse = usehit;
							MovedUsingHandObj(hit2.point, -hit2.normal, hit2.collider.transform, usehit);
						}
					}
				}
				if (usehit.turnable)
				{
					lookedUsable = usehit;
					BcanTurn = true;
					E = usehit.GetTurnText();
					if (!noLMBUse)
					{
						BLMB = true;
						LMB = usehit.GetTurnText();
					}
					// A slideTurnable is turned once per usable while use is held, and
					// alreadySlideTurnedUsables stops a repeat every frame. A plain turnable turns
					// once per press.
					if (usehit.slideTurnable)
					{
						if ((input.use || (input.lmb && !noLMBUse)) && !alreadySlideTurnedUsables.Contains(usehit))
						{
							used = true;
							usehit.Turn();
							alreadySlideTurnedUsables.Add(usehit);
							MovedUsingHandObj(hit2.point, -hit2.normal, hit2.collider.transform, usehit);
						}
					}
					else if (input.useDown || (input.lmbDown && !noLMBUse))
					{
						used = true;
						usehit.Turn();
						MovedUsingHandObj(hit2.point, -hit2.normal, hit2.collider.transform, usehit);
					}
				}

				if (usehit.tuneAble)
				{
					lookedUsable = usehit;
					MMB = usehit.GetTuneText();
					E = MMB;
					BcanTune = true;
					BcanUse = true;
					Mouse = true;
					capString = usehit.tuneValue;
					// Scrolling tunes one step per frame in the scroll's direction, and tunedFloat
					// carries the raw scroll amount.
					if (input.scroll > 0)
					{
						usehit.tunedUp = true;
						MovedUsingHandObj(hit2.point, -hit2.normal, hit2.collider.transform, usehit);
						usehit.tunedFloat = input.scroll;
					}
					else if (input.scroll < 0)
					{
						usehit.tunedDown = true;
						MovedUsingHandObj(hit2.point, -hit2.normal, hit2.collider.transform, usehit);
						usehit.tunedFloat = input.scroll;
					}
					else if (input.use || (!noLMBUse && input.lmb))
					{
						used = true;
						Etuning = true;
						// While use is held, vertical look LOOKY tunes the usable, with repeats
						// spaced by Lerp(0.2, 0, |LOOKY|). At LOOKY 0.5 that is every 0.1 s; at
						// |LOOKY| 1 or more it tunes every frame, and at 0 it never tunes.
						if ((Time.time - lastETuned) >= Mathf.Lerp(0.2f, 0f, Mathf.Abs(LOOKY)) && LOOKY != 0f)
						{
							lastETuned = Time.time;
							if (LOOKY > 0f)
							{
								usehit.tunedUp = true;
							}
							else
							{
								usehit.tunedDown = true;
							}
							usehit.tunedFloat = LOOKY;
						}
						MovedUsingHandObj(hit2.point, -hit2.normal, hit2.collider.transform, usehit);
					}
				}
			}

            // Seats are offered only when nothing was used this frame. A sub-seat is redirected to
            // its main seat.
            if (!used && hit2.collider.GetComponent<seatscript>() != null)
            {
                seatscript st = hit2.collider.GetComponent<seatscript>();
                if (st.mainseat != null)
                {
                    st = st.mainseat;
                }
                // A seat is offered when the held item isn't the seat's own pickupable (unless it
                // can pick itself up), the seat is free and the player isn't seated. With
                // BcantSitAngle set, the seat must also tilt less than FcantSitAngle from
                // vertical.
                if(pickedUp==null || (pickedUp != null && (pickedUp.canPickupItself || pickedUp != st.GetComponentInParent<pickupable>())))
				if(!st.inUse && !sat)
				if (!st.BcantSitAngle || (st.BcantSitAngle && (Vector3.Angle(st.transform.up,Vector3.up)<st.FcantSitAngle)))
                {
                    BCanSit = true;
                    BcanUse = true;
                    E = ls.l.g(ls.w.sit);
                    seatUse = hit2.collider.GetComponentInParent<usablescript>();
                    // The player gets in on releasing use. That needs either a tap shorter than
                    // 0.2 s or no usable on the seat, and the seat's usable must be the one the
                    // press began on (both null counts as a match).
                    if (canSit)
                        if (input.useUp)
                            if (Time.time - usePressedTime < 0.2f || seatUse == null)
                                if (seatUse == pressedUseuse)
                                    GetIn(st);
                }
            }

			if (hit2.collider.GetComponent<drivetriggerscript>() != null)
			{
				drivetriggerscript drv = hit2.collider.GetComponent<drivetriggerscript>();

				if (!Bdriving)
				{
					canDrive = true;

					if (input.useDown)
					{
						// The car is only recorded here, as both Car and lastCar.
						lastCar = Car = drv.Car;
					}
				}
			}


			flasht=	hit2.collider.GetComponentInParent<flashlightscript>();
			if (flasht != null)
			{
				lookedFlashlight = flasht;
				BcanUse = true;
				E = ls.l.g(ls.w.turnonoff);
                if (!noLMBUse)
                {
                	BLMB = true;
                	LMB = ls.l.g(ls.w.turnonoff);
                }
				if (input.useDown || (input.lmbDown && !noLMBUse))
				{
					flasht.TURN();
					MovedUsingHandObj(hit2.point, -hit2.normal, hit2.collider.transform, null);
				}
			}

			if (hit2.collider.GetComponent<tankcapscript>() != null)
			{
				tankcapscript t = lookedCap = hit2.collider.GetComponent<tankcapscript>();
				capString = t.GetCapString();
				// A cap becomes the fill target only when none is selected and the hands are empty
				// or hold a tank that allows filling from it.
				if (selectedCap == null)
				{
					if (pickedUp == null || (pickedUp != null && pickedUp.tank != null && !pickedUp.tank.noFillFrom))
					{
						canFill = true;
						pointedCap = t;
					}
				}

				if (t.canToggle)
				{
					BcanUse = true;
					E = t.valve > 0 ? ls.l.g(ls.w.close) : ls.l.g(ls.w.open);
					if (input.useDown || (input.lmbDown && !noLMBUse))
					{
						t.USE();
						MovedUsingHandObj(hit2.point, -hit2.normal, hit2.collider.transform, null);
					}
				}

				if (t.canTune)
				{
					BcanTune = true;

					MMB = ls.l.g(ls.w.smoothopenclose);
					E = ls.l.g(ls.w.smoothopenclose);
					BcanUse = true;
					Mouse = true;
					// Scroll opens or closes the valve smoothly, scaled by the mouse Z sensitivity
					// and the frame time dt. Holding use instead drives it with LOOKY times dt.
					t.TUNE(input.scroll * settingsscript.s.S.FMouseSensZ * dt);
					if (input.scroll != 0)
                    {
						MovedUsingHandObj(hit2.point, -hit2.normal, hit2.collider.transform, null);
					}
					else
					if (input.use || (!noLMBUse && input.lmb))
					{
						Etuning = true;
						if (LOOKY != 0)
						{
							t.TUNE(LOOKY * dt);
						}
						MovedUsingHandObj(hit2.point, -hit2.normal, hit2.collider.transform, null);
					}
				}

				// A held tube can go on an open cap (valve above 0) that accepts tubes and has
				// none yet. canusetube then keeps the pickup stage from also offering a pickup.
				if (!BnowPickedUp && pickedUp != null && pickedUp.tube != null && !t.canttube && !t.tube && t.valve > 0)
				{
					canusetube = true;
					if (input.mountUp)
					{
						pickupable p = pickedUp;
						Drop();
						p.tube.TryAttach(t);
					}
				}
			}

			// These are overwritten on every use-layer hit and become null when the object has
			// neither script.
			lookedAtDisplay = hit2.transform.GetComponentInParent<displayscript>();

			lookedAtComputer = hit2.transform.GetComponentInParent<computerscript>();
			if (lookedAtComputer != null)
			{
				if (lookedAtComputer.ON)
				{
					R = ls.l.g(ls.w.turnoff);
					LMB = ls.l.g(ls.w.use);
					BLMB = true;
					if (input.lmbDown)
					{
						lookedAtComputer.Use(input);
						// Setting usingComputer hands input to the computer, and RayStuff returns
						// at its first line on later frames.
						input.usingComputer = true;
					}
				}
				else
				{
					R = ls.l.g(ls.w.turnon);
				}

				canR = true;

				if (input.reloadDown)
				{
					lookedAtComputer.Turn();
				}
			}

			// With M.rizseshusi set, X and U act on the looked-at object with cheatedStuff, unless
			// it shares the player's root.
			if (M.rizseshusi)
			{
				chted = hit2.transform.GetComponentInParent<cheatedStuff>();
				if (chted != null)
				{
					if (transform.root != hit2.transform.root)
					{
						if (Input.GetKeyDown(KeyCode.X))
						{
							// Every tosaveitemscript under the object is marked removeFromMemory
							// before it is destroyed.
							foreach (tosaveitemscript ts in chted.transform.GetComponentsInChildren<tosaveitemscript>())
							{
								ts.removeFromMemory = true;
							}
							Destroy(hit2.transform.gameObject);
						}
						if (Input.GetKeyDown(KeyCode.U))
						{
							tosaveitemscript tosave = chted.GetComponent<tosaveitemscript>();
							if (tosave != null)
							{
								// U lowers the save item by 0.25 units and then calls Bury on it.
								tosave.transform.position += Vector3.down * 0.25f;
								tosave.Bury();
							}
						}
					}
				}
			}
		}

		// The third ray, against pickupLayer, handles pickup and ammo. pushgripable colliders are
		// left to the push stage.
		if (!pushgripping && Physics.Raycast(Cam.transform.position, Cam.transform.forward, out hit, FrayRange, pickupLayer) && hit.collider.GetComponent<pushgripable>() == null)
		{
			pickupable p = hit.collider.GetComponentInParent<pickupable>();
			if (p != null && !canusetube && !nowMounted)
			{
				if (!Bpickedup && !BcanMount && !BAttach && CanPickupSit(p))
				{
					// A part still seated in a slot is handled by the dismount paths above, not
					// picked up here.
					if (p.part == null || (p.part != null && p.part.slot == null))
					{
						if (p.CanPickup() && !p.cantPickupWhileMount)
						{
							if (!BcanDetach && p.attach == null || (p.attach != null && !p.attach.attached))
							{
								BcanPickup = true;
								StringPickup = ls.l.g(ls.w.pickup);
								if (input.pickup)
								{
									Pickup(p, hit.point);
								}
							}
							else
							{
								StringMountDismount = ls.l.g(ls.w.detach);
								BcanDetach = true;
								if (input.mountDown)
								{
									Pickup(p, hit.point);
								}
							}
						}
					}
				}

				ammoscript am = p.ammo;

				if (p.cigi != null && am != null && am.GetAmmo() > 0)
				{
					BcanUse = true;
					E = ls.l.g(ls.w.takeone);
					if (input.useDown)
					{
						// Takes one item out of a container such as a pack: the count drops by one
						// (5 becomes 4) and one prefab is spawned at the container's pose. If it
						// has wear and the hands are empty, it goes straight into them.
						am.SetIntAmmo((int)am.GetAmmo() - 1);
						GameObject pre = Instantiate(p.cigi.prefab, p.transform.position, p.transform.rotation);
						tosaveitemscript tosave = pre.GetComponent<tosaveitemscript>();
						tosave.FStart();
						if (tosave.wear != null)
						{
							if (pickedUp == null)
								Pickup(tosave.P);
						}
					}
				}

				if (am != null && !am.hideLookAtCount)
					capString = $"{am.GetAmmo():0}";

				if (pickedUp != null && inHandP == null && am != null)
				{
					if (pickedUp.weapon != null)
					{
						// A null am.w means loose ammo; otherwise the ammo sits inside weapon
						// am.w. Reload fires on releasing reload only after a tap shorter than
						// mainscript.holdButtonTime.
						if (am.w == null)
						{
							if (pickedUp.weapon.CanReload(am))
							{
								canReload = true;

								if (input.reloadUp && (Time.time - pressedReload < mainscript.holdButtonTime))
								{
									Reload(am, pickedUp.weapon);
								}
							}

							if (am.CanReload(pickedUp.weapon.ammo) && pickedUp.weapon.CanUnload(am))
							{
								BcanUse = true;
								E = ls.l.g(ls.w.unload);
								if (input.useUp)
								{
									Unload(am, pickedUp.weapon);
								}
							}
						}
						else
						{
							if (pickedUp.weapon.CanReload(am))
							{
								canReload = true;

								if (input.reloadUp && (Time.time - pressedReload < mainscript.holdButtonTime))
								{
									Reload(am, pickedUp.weapon);
									// When the looked-at ammo sits in a weapon, that weapon is
									// also unloaded after the held weapon reloads from it.
									Unload(null, am.w);
								}
							}

							if (am.w.CanReload(pickedUp.weapon.ammo) && pickedUp.weapon.CanUnload(am))
							{
								BcanUse = true;
								E = ls.l.g(ls.w.unload);
								if (input.useUp)
								{
									Unload(am, pickedUp.weapon);
								}
							}
						}
					}
					else
					if (pickedUp.ammo != null)
					{
						if (am.w == null)
						{
							if (am.CanReload(pickedUp.ammo))
							{
								BcanUse = true;
								E = ls.l.g(ls.w.unload);
								// Pourable ammo refills while use is held, one Reload each
								// pourTime seconds (pourTime 0.1 gives about ten per second).
								// Other ammo refills once on release.
								if (am.canPour)
								{
									if (input.use && Time.time - lastReloadTime >= am.pourTime)
                                    {
										lastReloadTime = Time.time;
										am.Reload(pickedUp.ammo);
									}
								}
								else
								if (input.useUp)
								{
									am.Reload(pickedUp.ammo);
								}
							}
						}
						else
						{
							if (am.w.CanReload(pickedUp.ammo))
							{
								BcanUse = true;
								E = ls.l.g(ls.w.unload);
								if (input.useUp)
								{
									am.w.Reload(pickedUp.ammo, false);
								}
							}
						}
					}
				}
				// A weapon in the other hand, with nothing picked up, gets the same reload and
				// unload choices as a held weapon.
				if (inHandP != null && inHandP.weapon != null && pickedUp == null && am != null)
				{
					if (am.w != null)
					{
						if (inHandP.weapon.CanReload(am))
						{
							canReload = true;

							if (input.reloadUp && (Time.time - pressedReload < mainscript.holdButtonTime))
							{
								Reload(am, inHandP.weapon);
								Unload(null, am.w);
							}
						}

						if (am.w.CanReload(inHandP.weapon.ammo) && inHandP.weapon.CanUnload(am))
						{
							BcanUse = true;
							E = ls.l.g(ls.w.unload);
							if (input.useUp)
							{
								Unload(am, inHandP.weapon);
							}
						}
					}
					else
					{
						if (inHandP.weapon.CanReload(am))
						{
							canReload = true;

							if (input.reloadUp && (Time.time - pressedReload < mainscript.holdButtonTime))
							{
								Reload(am, inHandP.weapon);
							}
						}

						if (am.CanReload(inHandP.weapon.ammo) && inHandP.weapon.CanUnload(am))
						{
							BcanUse = true;
							E = ls.l.g(ls.w.unload);
							if (input.useUp)
							{
								Unload(am, inHandP.weapon);
							}
						}
					}
				}

				// The ammo source ta prefers in-hand ammo over picked-up ammo. It is used only
				// when no weapon reload was offered above.
				ammoscript ta = null;

				if (inHandP != null && inHandP.weapon == null && inHandP.ammo != null)
				{
					ta = inHandP.ammo;
				}
				if (ta == null && pickedUp != null && pickedUp.weapon == null && pickedUp.ammo != null)
				{
					ta = pickedUp.ammo;
				}

				if (am != null && !canReload && ta != null)
				{
					if (am.w == null)
					{
						if (ta.CanReload(am))
						{
							canReload = true;

							if (ta.canPour)
							{
								if (input.reload && (Time.time - lastReloadTime >= ta.pourTime))
								{
									lastReloadTime = Time.time;
									ta.Reload(am);
								}
							}
							else
							{
								if (input.reloadUp)
								{
									ta.Reload(am);
								}
							}
						}
					}
					else
					{
						// For ammo inside a weapon, ta must fit the weapon's own ammo, and the
						// weapon is reloaded from ta.
						if (ta.CanReload(am.w.ammo))
						{
							canReload = true;

							if (ta.canPour)
							{
								if (input.reload && (Time.time - lastReloadTime >= ta.pourTime))
								{
									lastReloadTime = Time.time;
									am.w.Reload(ta, true);
								}
							}
							else
							{
								if (input.reloadUp)
								{
									am.w.Reload(ta, true);
								}
							}
						}
					}
				}
			}
		}
		// Pushing is offered only when no other prompt or held item claimed this frame.
		if (!BcanUse && !BcanTurn && pickedUp == null && !canFill && !BCanSit && !Bpickedup && !BcanPickup && !nowMounted)
		{
			if (Bsitting && !seat.cantPushFromSeat)
			{
				if (Physics.Raycast(Cam.transform.position, Cam.transform.forward, out hit, FrayRange, pushLayer) && hit.transform.root != transform.root)
				{
					canPush = true;

					StringPush = ls.l.g(ls.w.push);
					if (input.push)
					{
						MoveNearestLegHand(hit.point);

						seatPushedRB = hit.transform.root.GetComponent<Rigidbody>();
						if (seat.RB == null)
						{
							// The seat's rigidbody is looked up once and cached on the seat.
							seat.RB = seat.GetComponentInParent<Rigidbody>();
						}
						if (seatPushedRB != null)
						{
							// While seated, the push force is split: half pushes the hit body at
							// the hit point and half pushes the seat's body back at the camera. If
							// the hit has no rigidbody, the seat takes the whole reaction.
							seatPushedRB.AddForceAtPosition(Cam.transform.forward * Time.deltaTime * seatPushForce * 0.5f * (seat.usePushForceModifier ? seat.pushForce : 1), hit.point);
							if (seat.RB != null)
							{
								seat.RB.AddForceAtPosition(-Cam.transform.forward * Time.deltaTime * seatPushForce * 0.5f * (seat.usePushForceModifier ? seat.pushForce : 1), Cam.transform.position);
							}
						}
						else
						{
							if (seat.RB != null)
							{
								seat.RB.AddForceAtPosition(-Cam.transform.forward * Time.deltaTime * seatPushForce * (seat.usePushForceModifier ? seat.pushForce : 1), Cam.transform.position);
							}
						}
					}
				}
			}

			if (Car == null && !nowMounted && Physics.Raycast(Cam.transform.position, Cam.transform.forward, out hit, FrayRange, pushLayer))
            {
                pushgripable pg = hit.collider.GetComponent<pushgripable>();
                if (pg == null)
                {
					if (!pushgripping && hit.collider.GetComponent<attachTargetscript>() == null)
					{
						pushablescript pb = hit.collider.GetComponentInParent<pushablescript>();
						// A pushable isn't offered while the player stands on the same root
						// object, unless pushEvenIfSameParent is set.
						if (pb != null && (pb.pushEvenIfSameParent || !grounded.sensed || (grounded.sensed && grounded.T.root != pb.transform.root)))
						{
							canPush = true;
							StringPush = ls.l.g(ls.w.push);
							if (input.push)
							{
								MoveNearestLegHand(hit.point);
								carscript cs = hit.transform.gameObject.GetComponent<carscript>();

								pb.Push(Cam.transform.forward, hit.point);
								if (!grounded.sensed && RB != null)
								{
									// Pushing while airborne shoves the player backwards by
									// selfNotGroundedPushForce.
									RB.AddForce(-Cam.transform.forward * mainscript.M.selfNotGroundedPushForce);
								}
							}
						}
					}
				}
                else
                if(!pg.inuse && pushgrip == null && grounded.sensed && grounded.T.root != pg.transform.root)
                {
                    canPush = true;
                    StringPush = ls.l.g(ls.w.pushadnsteer);
                    if (input.pushDown)
                    {
                        MoveNearestHand(hit.point,true);

                        pushgripping = true;
                        pushgripnow = true;

                        pushgrip = pg;
                        pushgrip.GetRot();
                        pushgrip.inuse = true;

						// The joint on the player locks sideways and forward movement against the
						// handle's root body. Vertical movement and all rotation stay free, and
						// pushgripping bars other stages while it holds.
						pushGripJoint = gameObject.AddComponent<ConfigurableJoint>();

						pushGripJoint.xMotion = ConfigurableJointMotion.Locked;
						pushGripJoint.yMotion = ConfigurableJointMotion.Free;
						pushGripJoint.zMotion = ConfigurableJointMotion.Locked;

						pushGripJoint.angularXMotion = ConfigurableJointMotion.Free;
						pushGripJoint.angularYMotion = ConfigurableJointMotion.Free;
						pushGripJoint.angularZMotion = ConfigurableJointMotion.Free;

						pushGripJoint.connectedBody = pushgrip.transform.root.GetComponent<Rigidbody>();
					}
                }
            }
		}

		if (input.point)
		{
			// pointingValue rises at 15 per second, reaching 1 in about 0.07 s, and falls at 10
			// per second when pointing stops.
			pointingValue = Mathf.Clamp(pointingValue + Time.deltaTime * 15f, 0f, 1f);
			BPointing = true;

			// pressedScrubbingTime records when pointing began, using lastScrubbing to catch the
			// first frame of a press.
			if (!lastScrubbing)
			{
				pressedScrubbingTime = t;
			}
			scrubbing = true;
			Vector3 cpos = pointAt.position;
			Quaternion crot;

			if (Physics.Raycast(ghostHead.position, ghostHead.forward, out hit, pointRange, pointingLayer))
			{
				// On a hit, pointRange3 eases toward pointRange, and the marker moves toward a
				// spot 0.025 units off the surface. How far it moves is set by where pointRange3
				// falls between pointRange2 and pointRange.
				pointRange3 = Mathf.Lerp(pointRange3, pointRange, Time.deltaTime * 15f);

				cpos = Vector3.Lerp(cpos, hit.point + hit.normal * 0.025f, Mathf.InverseLerp(pointRange2, pointRange, pointRange3));
				// The marker's up is the surface normal, and its forward is the camera's forward
				// plus up, laid flat on the surface.
				crot = Quaternion.LookRotation(Vector3.ProjectOnPlane(Cam.transform.forward + Cam.transform.up, hit.normal), hit.normal);
			}
			else
			{
				// On a miss, pointRange3 eases toward pointRange2 and the marker hangs that far
				// along the head's forward axis, taking its parent's rotation.
				pointRange3 = Mathf.Lerp(pointRange3, pointRange2, Time.deltaTime * 15f);

				cpos = ghostHead.position + ghostHead.forward * pointRange3;
				crot = pointAt.parent.rotation;

			}
			pointAt.position = cpos;
			pointAt.rotation = Quaternion.Lerp(pointAt.rotation, crot, Time.deltaTime * 8.5f);

			pointKefe.Use(ghostHead, Th, gyro);
		}
		else
		{
			pointingValue = Mathf.Clamp(pointingValue - Time.deltaTime * 10f, 0f, 1f);
		}
	}
}
