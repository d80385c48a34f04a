/*
 * Handles using, carrying and aiming a held object, and leaving a seat. PickedUpForceAdd runs for
 * the carried object: it drops the object if it has no Rigidbody or drifts too far, calls
 * usePickedUpStuff for its components, then drives the object's rigidbody towards a target
 * transform that the mouse buttons, look input and scroll move. usePickedUpStuff sets shared
 * prompt state (LMB, E, R, TabText, BLMB, noLMBUse and others) and fires component actions from
 * input; Recenter resets both target transforms. CanGetOut searches ahead for a free
 * capsule-shaped spot, and GetOut moves the body there, unparents it and restores its own physics.
 * LookPointCalc casts the head and camera rays and places the 3D crosshair.
 */
using UnityEngine;
using UnityEngine.XR;

public partial class fpscontroller : MonoBehaviour
{
    /// <summary>
    /// Resets TpickedUpParent and TpickedUpParent2 together to a rest pose for the carried object,
    /// so PickedUpForceAdd starts from the same pose whichever of the two it follows; it does
    /// nothing when nothing is carried.
    /// </summary>
    void Recenter()
    {
        if (pickedUp != null)
        {
            // With IStereo3D at 0 the eye origin is the head transform Th; any other value uses
            // the position of cR[0] instead.
            if (mainscript.M.SettingObj.S.IStereo3D == 0)
            {
                currentRecenterPos = Th.position;
            }
            else
            {
                currentRecenterPos = mainscript.M.s3d.cR[0].transform.position;
            }
            if (pickedUp.ScrollPos != null) // If the object we are holding has a spherescrollpos, we use that as recenter position. Which enables to recenter the object in the middle of the screen, when using the obj wheel it follows the mousehas to move to that point
            {

                TpickedUpParent.position = TpickedUpParent2.position = TpickedUpPos.TransformPoint(pickedUp.recenterPos);
                // The targets face from the eye origin towards the scroll pivot; returning here
                // skips the plain rotation reset and the recenterRot offset below.
                TpickedUpParent.rotation = TpickedUpParent2.rotation = Quaternion.LookRotation(pickedUp.ScrollPos.position - currentRecenterPos, Th.up);
                return;
            }
            if (pickedUp.useRecenter) // Without spherescrollpos, both pos and rot recenters
            {

                TpickedUpParent.position = TpickedUpParent2.position = TpickedUpPos.TransformPoint(pickedUp.recenterPos);
            }
            else
            {
                // LerpUnclamped extrapolates along the eye-to-hold line: recenterDist 0.5 gives t
                // = 1.5, putting the target half the eye-to-hold distance beyond TpickedUpPos,
                // while recenterDist 0 gives exactly TpickedUpPos.
                TpickedUpParent.position = TpickedUpParent2.position = Vector3.LerpUnclamped(currentRecenterPos, TpickedUpPos.position, pickedUp.recenterDist + 1.0f);

            }
            TpickedUpParent.rotation = TpickedUpParent2.rotation = TpickedUpPos.rotation;

            // The euler offset is applied after the rotation reset, so it is always relative to
            // the hold point's rotation.
            if (pickedUp.useRecenterRot)
            {
                TpickedUpParent.Rotate(pickedUp.recenterRot);
                TpickedUpParent2.Rotate(pickedUp.recenterRot);
            }


        }
    }
    public void usePickedUpStuff(pickupable pP, bool hand) // All uses, these will be called in the Pickedupforceadd only if the object is picked up or the object is in hand
    {
        // While the cursor is unlocked no prompt or action below is handled, so none of the shared
        // prompt fields are touched.
        if (!M.crsrLocked)
        {
            return;
        }
        Transform toUse;
        // toUse is the target this object follows; for a rotating object that is the one being
        // carried, TpickedUpParent2 takes TpickedUpParent's rotation so the two stay equal.
        if (pP.noRot)
        {
            toUse = TpickedUpParent2;
        }
        else
        {
            toUse = TpickedUpParent;
            if (pP == pickedUp)
            {
                TpickedUpParent2.rotation = TpickedUpParent.rotation;
            }
        }
        // Because | binds tighter than &&, this reads: tavcso present and (left button not yet
        // claimed this call, or used from the hand).
        if (pP.tavcso != null && !noLMBUse | hand) //Including the hand check so that you can use and deactivate objects without having to pick them up
        {
            // Only outside XR; with XR enabled this component shows no prompt and does nothing.
            if (!XRSettings.enabled)
            {
                // Setting noLMBUse claims the left button, so later components checked with the
                // same condition are skipped.
                noLMBUse = true;
                BLMB = true;
                LMB = ls.l.g(ls.w.use);
                if (input.lmb)
                {
                    pP.tavcso.V = 5;
                    BcanTune = true;
                    MMB = ls.l.g(ls.w.focus);
                    // Scroll scaled by frame time drives focusing while the button is held.
                    pP.tavcso.Focusing(scroll * dt);
                    currentTavcso = pP.tavcso;
                    mainscript.M.s3d.UpdOnlyIPD(currentTavcso.eyeDist);
                    // The Contains check keeps makeInvisible from being added again on every frame
                    // the button stays held.
                    if (!wearedRenderer.parentScript.Contains(currentTavcso.makeInvisible))
                    {
                        wearedRenderer.parentScript.Add(currentTavcso.makeInvisible);
                    }
                    Bbinoculars = true;
                    // Both the target and the held object are aimed at a point 10 units ahead
                    // along the head's forward, starting at CamParent.
                    toUse.LookAt(CamParent.position + Th.forward * 10, Th.up);
                    TpickedUp.LookAt(CamParent.position + Th.forward * 10, Th.up);
                }
            }

        }

        // Same precedence as above; TURN runs on the press frame only, so one click toggles once.
        if (pP.lampa != null && !noLMBUse | hand)
        {
            noLMBUse = true;
            BLMB = true;
            LMB = ls.l.g(ls.w.turnonoff);
            if (input.lmbDown)
            {

                pP.lampa.TURN();
            }
        }
        // A weapon claims the left button whether or not an earlier component already did.
        if (pP.weapon != null)
        {
            if (hand)
            {
                kWeapon = true;
            }
            weaponIcon = pP.weapon.weaponCrossHairIcon;
            noLMBUse = true;
            // The full crosshair colour needs CanShoot, ammo and power together; any missing one
            // shows the empty colour.
            if (pP.weapon.CanShoot())
            {
                BLMB = true;
                LMB = ls.l.g(ls.w.fire);
                if (pP.weapon.HasAmmo() && pP.weapon.HasPower())
                {
                    weaponColor = pP.weapon.weaponCrossHairColor;
                }
                else
                {
                    weaponColor = pP.weapon.weaponCrossHairColorEmpty;
                }
            }
            else
            {
                weaponColor = pP.weapon.weaponCrossHairColorEmpty;
            }
            // PullTrigger is called on every frame the button is held, not only on the press.
            if (input.lmb && M.crsrLocked)
            {
                pP.weapon.PullTrigger();
            }
            if (input.reload)
            {
                // reloading blocks the manual rotate, move and scroll handling in
                // PickedUpForceAdd, so scroll goes to RWheel instead.
                reloading = true;
                pP.weapon.RWheel(input.scroll);
            }


        }
        // The canReload guard lets only the first ammo source that passes act per call; the reload
        // runs when the key is released after a press shorter than holdButtonTime, so a tap
        // reloads and a longer hold does not.
        if (!canReload && pP.ammo != null && pP.ammo.GetAmmo() > 0 && inHandP != null && inHandP.weapon != null && inHandP.weapon.CanReload(pP.ammo))
        {
            canReload = true;
            if (input.reloadUp && Time.time - pressedReload < mainscript.holdButtonTime)
            {
                Reload(pP.ammo, inHandP.weapon);
            }
        }
        if (pP.tank != null)
        {
            if (pP.tank.F.GetAmount() > 0)
            {
                // Filling needs an open valve (valve > 0) on a different tank, and neither side
                // may forbid the transfer.
                if (pointedCap != null && pointedCap.valve > 0 && canFill && pointedCap.Tank != pP.tank && !pP.tank.noFillFrom && !pointedCap.Tank.noFillThis)
                {
                    if(!filled)
                    {
                        LMB = ls.l.g(ls.w.fill);
                        selectedCap = pointedCap;
                        // drank set here, like a non-null selectedCap, keeps the drink branch
                        // below from taking over in the same call.
                        drank = true;
                        noLMBUse = true;
                        BLMB = true;
                    }
                }
            }
            if (selectedCap == null && !pP.tank.noDrink && !drank)
            {
                canDrink = true;
                LMB = ls.l.g(ls.w.drink);
                // Drinking is represented by making the drink cap the selected one.
                selectedCap = drink;
                filled = true;
                noLMBUse = true;
                BLMB = true;
            }
        }
        if (pP.spray != null)
        {
            if (hand)
            {
                // The paint prompt appears only in the hand and when painting is possible, but
                // Fire below runs whenever the button is held.
                if(pP.spray.Equipped_CanPaint(Th))
                {
                    LMB = ls.l.g(pP.spray.text);
                    noLMBUse = true;
                    BLMB = true;
                }
            }

            if (input.lmb && M.crsrLocked)
            {
                pP.spray.Fire(Th);
            }
        }
        // This branch reads inHandP, not pP, and only runs for the hand call.
        if (hand && inHandP.drotkefe != null)
        {

            inHandP.drotkefe.Equipped(ghostHead, Th, gyro);
            if (inHandP.drotkefe.showtext)
            {
                LMB = ls.l.g(inHandP.drotkefe.text);
                BLMB = true;
            }
            noLMBUse = true;
            Mouse = true;
            if (input.lmb && M.crsrLocked)
            {
                inHandP.drotkefe.Use(ghostHead, Th, gyro);
                // pressedScrubbingTime is taken only on the first held frame, when lastScrubbing
                // is still false, so it marks when scrubbing began.
                if (!lastScrubbing)
                {
                    pressedScrubbingTime = t;
                }
                scrubbing = true;
            }
        }
        if (pP.spricni != null)
        {
            if (hand)
            {
                LMB = ls.l.g(pP.spricni.text);
                noLMBUse = true;
                BLMB = true;
            }
            if (input.lmb && M.crsrLocked)
            {
                pP.spricni.Pressing(Th, hand);
            }
        }
        if (pP.computer != null)
        {
            // The E key disconnects a connected computer; otherwise it connects only while a
            // display is looked at.
            if (pP.computer.connected)
            {
                BcanUse = true;
                E = ls.l.g(ls.w.disconnect);
                if (input.useDown)
                {
                    pP.computer.Disconnect();
                }
            }
            else if (lookedAtDisplay != null)
            {
                BcanUse = true;
                E = ls.l.g(ls.w.connect);
                if (input.useDown)
                {
                    pP.computer.Connect(lookedAtDisplay);
                }
            }
        }
        if (pP.wear != null)
        {
            // The wear slot is chosen by casting tipus to int; the put-on prompt appears only
            // while that slot is empty.
            if (weared[(int)pP.wear.tipus] == null)
            {
                canTab = true;
                TabText = ls.l.g(ls.w.puton);
                // Wearing happens on releasing the recenter key after a press no longer than
                // holdButtonTime.
                if (input.recenterUp && Time.time - pressedRecenter <= mainscript.holdButtonTime)
                {
                    pickupable b = pP;
                    // Drop runs before Wear, which is why PickedUpForceAdd checks pickedUp for
                    // null again after this method returns.
                    Drop();

                    Wear(b);
                }
            }
        }
        if (pP.edible != null)
        {
            // Smokes are always allowed; other food needs shit + toShit strictly below maxShit, so
            // with maxShit 100, shit 60 and toShit 40 eating is refused.
            if (pP.edible.isSmoke || survival.shit + survival.toShit < survival.maxShit)
            {
                LMB = ls.l.g(pP.edible.text);
                noLMBUse = true;
                BLMB = true;
                // Continuous edibles are eaten on every held frame; the others once per click.
                if (pP.edible.continous)
                {
                    if (input.lmb)
                    {
                        survival.Eat(pP.edible.Eat(out tempShitValue, out tempHpValue, out tempWaterValue), tempShitValue, tempHpValue, tempWaterValue);
                        if (!pP.edible.dontShowStats)
                        {
                            statsShowTime = Time.time;
                        }

                        if (pP.edible.isSmoke)
                        {
                            if (pP.edible.hp > 0)
                            {
                                isSmoking = true;
                                // While smoking with hp above zero, the charge grows by deltaTime
                                // times smokeParticleChargeSpeed per frame.
                                smokeCharged += (Time.deltaTime * smokeParticleChargeSpeed);
                            }
                        }
                    }
                }
                else
                {
                    if (input.lmbDown)
                    {
                        survival.Eat(pP.edible.Eat(out tempShitValue, out tempHpValue, out tempWaterValue), tempShitValue, tempHpValue, tempWaterValue);
                        if (!pP.edible.dontShowStats)
                        {
                            statsShowTime = Time.time;
                        }
                    }
                }
            }
        }
        if (pP.cigi != null)
        {
            // The pack's ammo count serves as its stock; taking one lowers it by one and spawns
            // the prefab at the pack's pose.
            if (pP.ammo.GetAmmo() > 0)
            {
                BcanUse = true;
                E = ls.l.g(ls.w.takeone);
                if (input.useDown)
                {
                    pP.ammo.SetIntAmmo((int)pP.ammo.GetAmmo() - 1);
                    GameObject cigiGO = Instantiate(pP.cigi.prefab, pP.transform.position, pP.transform.rotation);
                    tosaveitemscript cigi = cigiGO.GetComponent<tosaveitemscript>();
                    // FStart runs before the wear check, and the new item is worn straight away
                    // only if its slot is empty.
                    cigi.FStart();
                    if (cigi.wear != null)
                    {
                        if (weared[(int)cigi.P.wear.tipus] == null)
                        {
                            Wear(cigi.P);
                        }
                    }

                }
            }
        }
        if (pP.usable != null && pP.usable.turnable)
        {
            noLMBUse = true;
            BLMB = true;
            LMB = pP.usable.GetTurnText();
            if (input.lmbDown)
            {
                pP.usable.Turn();
            }
        }
        // Attach controls apply only while carried; input.run tells Shift+R (attach mode) apart
        // from plain R (collision).
        if (!hand && pP.attach != null)
        {


            R = ls.l.g(ls.w.togglecollision) + ": " + (!attachableColliderDisableToggle ? ls.l.g(ls.w.on) : ls.l.g(ls.w.off));
            canR = true;
            if (!input.run && input.reloadDown)
            {
                attachableColliderDisableToggle = !attachableColliderDisableToggle;
            }
            // The collider state is set on every call from the current toggle, not only when it
            // changes.
            pP.attach.SetCollider(!attachableColliderDisableToggle, true);

            if (pP.attach.parentAtAttach || pP.attach.useColliderAttachPoint)
            {
                shiftR = ls.l.g(ls.w.toggleattachmode) + ": " + (attachableOriginToggle ? ls.l.g(ls.w.origin) : ls.l.g(ls.w.closestPoint));
                canShiftR = true;
                if (input.run && input.reloadDown)
                {
                    attachableOriginToggle = !attachableOriginToggle;
                }
            }
        }
    }

    /// <summary>
    /// Tests a vertical capsule whose end centres sit oh above and below the point with radius r;
    /// true if any collider on getOutLayer touches it.
    /// </summary>
    public bool overlap(Vector3 point, float oh, float r)
    {
        return Physics.OverlapCapsule(point + Vector3.up * oh, point + Vector3.down * oh, r, getOutLayer).Length > 0;
    }
    /// <summary>
    /// Finds the first free spot ahead for leaving the seat. The search reaches to the forward hit
    /// (moved 0.35 off the surface along its normal, horizontal part only) or to CanGetOutDist when
    /// nothing is hit. It steps forward by GetOutStepH while below that reach, and at each distance
    /// tries GetOutStepTimesV heights; for example with a reach of 0.5 and a step of 0.2 it tries
    /// 0, 0.2 and 0.4. Each test is a capsule of radius 0.25 with end centres 0.568 above and
    /// below.
    /// </summary>
    public bool CanGetOut(out Vector3 hpoint)
    {
        float l = 0.568f;
        float D = 0.3f;
        float d = D + 0.05f;

        if (seat != null)
        {
            // A nonzero minGetUpAnlge refuses getting out while the camera points within that
            // angle of the seat's forward.
            if (seat.minGetUpAnlge != 0)
            {
                if (Vector3.Angle(mainCam.transform.forward, seat.transform.forward) < seat.minGetUpAnlge)
                {
                    hpoint = Vector3.zero;
                    return false;
                }
            }
        }

        float rh = 0f;
        RaycastHit rayhit;
        if (Physics.Raycast(Th.position, Th.forward, out rayhit, CanGetOutDist, useLayer))
        {
            rh = Vector3.ProjectOnPlane(rayhit.point + rayhit.normal * d - Th.position, Vector3.up).magnitude;
        }
        else
        {
            rh = CanGetOutDist;
        }
        float h = 0f;
        float sh = 0f;
        for (int i = 0; i < GetOutStepTimesH && h < rh; i++)
        {
            sh = 0f;
            for (int j = 0; j < GetOutStepTimesV; j++)
            {
                hpoint = Th.position + Vector3.up * sh + Th.forward * h;
                if (!overlap(hpoint, l, D - 0.05f))
                {
                    return true;
                }
                sh += GetOutStepV;
            }
            h += GetOutStepH;
        }
        // On failure hpoint is still set, to the head position.
        hpoint = Th.position;
        return false;
    }
    /// <summary>
    /// Casts two rays: the head ray sets HlookPoint and the camera ray sets lookPoint and
    /// look3DDist; a miss puts the point FrayRange ahead and hides the 3D crosshair.
    /// </summary>
    public void LookPointCalc()
    {
        RaycastHit rayhit;
        if (Physics.Raycast(new Ray(Th.position, Th.forward), out rayhit, FrayRange, useLayer))
        {
            HlookPoint = rayhit.point;
        }
        else
        {
            HlookPoint = Th.position + Th.forward * FrayRange;
        }

        RaycastHit rayhit3;
        if (Physics.Raycast(new Ray(mainCam.transform.position, mainCam.transform.forward), out rayhit3, FrayRange, useLayer))
        {
            lookPoint = rayhit3.point;
            look3DDist = rayhit3.distance;
            // A camera hit on a layer 23 collider hides the 3D crosshair.
            if (rayhit3.collider.gameObject.layer == 23)
            {
                dontShow3Dcrosshair = true;
            }
            else
            {
                dontShow3Dcrosshair = false;
            }
        }
        else
        {
            // The miss fallback uses CamParent's forward, not the camera's.
            lookPoint = mainCam.transform.position + CamParent.forward * FrayRange;
            look3DDist = FrayRange;
            dontShow3Dcrosshair = true;
        }
        if (mainscript.M.show3Dcrosshair)
        {
            look3DDist += lookObj3Doffset;
            lookObj3D.position = lookPoint;
            lookObj3D.rotation = CamParent.rotation;
            // Crosshair size follows distance: with FrayRange 10 and look3DDist 5 it sits halfway
            // between lookObj3DminSize and lookObj3DmaxSize, times the crosshair scale setting;
            // InverseLerp clamps, so distances past FrayRange after the offset give the maximum.
            lookObj3D.localScale = Vector3.one * mainscript.M.SettingObj.S.FCrosshairScale * Mathf.Lerp(lookObj3DminSize, lookObj3DmaxSize, Mathf.InverseLerp(0, FrayRange, look3DDist));
        }
    }
    public void GetOut(Vector3 pos, bool forced = false)
    {
        // canGetOut is set on every call so the prompt shows; the exit itself needs the use press
        // or forced.
        canGetOut = true;
        if (input.useDown || forced)
        {
            toSeat = null;
            Car = null;
            Bsitting = false;
            if (seat != null)
            {
                seat.GetOut();
            }
            sat = true;
            // The camera position is saved before the body moves and given back to THeadLean, so
            // the view keeps its world position.
            Vector3 bodypos = CamParent.position;
            transform.position = pos;
            // The body keeps only the camera's yaw; Th and CamParent keep their pitch and lose the
            // other axes.
            transform.eulerAngles = new Vector3(0, CamParent.eulerAngles.y, 0);
            Th.localEulerAngles = new Vector3(Th.localEulerAngles.x, 0, 0);
            CamParent.localEulerAngles = new Vector3(CamParent.localEulerAngles.x, 0, 0);
            THeadLean.position = bodypos;
            if (XRSettings.enabled)
            {
                THeadLean.localRotation = Quaternion.Euler(0, 0, 0);
                FxRot = 0;
                lastFxRot = FxRot;
            }
            Vector3 bv = Vector3.zero;
            // 30% of the root rigidbody's velocity is read before Tb is unparented and is then
            // added to the new rigidbody as a velocity change.
            if (transform.root.GetComponent<Rigidbody>() != null)
            {
                bv = 0.3f * transform.root.GetComponent<Rigidbody>().velocity;
            }
            Tb.parent = null;
            foreach (Collider c in C)
            {
                // Every collider in C is moved to layer 12.
                c.gameObject.layer = 12;
            }
            AddRB();
            RB.AddForce(bv, ForceMode.VelocityChange);
            lastVelocity = RB.velocity.magnitude;
            // seat is cleared only after both seat calls, so GetOut and UpdMass still reach the
            // seat being left.
            if (seat != null)
            {
                seat.UpdMass();
            }
            seat = null;
        }
    }
    public void PickedUpForceAdd()
    {
        // The middle button, or recenter when not sitting, releases the right-hand item only when
        // nothing is carried and EquippedNow is false.
        if (input.mmb || (!Bsitting && input.recenterDown))
        {
            if (pickedUp == null && inHandP != null && !EquippedNow)
            {
                RightHandRelease();
            }
        }
        if (pickedUp == null)
        {
            return;
        }
        if (pickedUp.RB == null)
        {
            Drop();
            return;
        }
        // ammoSelected is filled only while it is -1, so the count is taken once.
        if (pickedUp.ammo != null && inHandP == null && ammoSelected == -1 && !pickedUp.ammo.hideLookAtCountInInventory)
        {
            ammoSelected = pickedUp.ammo.GetAmmo();
        }
        Transform toUse;
        if (pickedUp.noRot)
        {
            toUse = TpickedUpParent2;
        }
        else
        {
            toUse = TpickedUpParent;
            TpickedUpParent2.rotation = TpickedUpParent.rotation;
        }
        TpickedUpParent2.position = TpickedUpParent.position;
        // Called with hand false, so hand-only branches such as the equipped prompts are skipped.
        usePickedUpStuff(pickedUp, false);

        if (pickedUp == null)
        {
            return;
        }
        //Move:
        weightM = Mathf.InverseLerp(maxWeight, minWeight, pickedUp.mass.Mass());
        weightM2 = Mathf.InverseLerp(maxWeight * 2, minWeight, pickedUp.mass.Mass());
        pickupDist = Vector3.Distance(toUse.position, TpickedUp.position);
        // Past dropDist from its target the object is dropped.
        if (pickupDist < dropDist)
        {
            pickupDir = (toUse.position - TpickedUp.position).normalized;
            targetRotRot = Quaternion.Lerp(TpickedUp.rotation, toUse.rotation, weightM2 * dt * 10);
            // With deltaTime at 0 the angular velocity is left unchanged.
            if (Time.deltaTime > 0)
            {
                pickedUp.RB.angularVelocity = ang(pickedUp.transform.rotation, targetRotRot) * 2;
            }

            pickedUp.RB.velocity = pickupDir * pickupDist * pickupForceM;
            // Speed is distance times pickupForceM, capped at maxPickupForce times weightM; 0.2 m
            // times 20 gives 4, cut to 3 by a cap of 10 and weightM 0.3. The carrier's velocity is
            // added: the player's RB scaled by weightM, otherwise the root rigidbody unscaled,
            // otherwise zero.
            pickedUp.RB.velocity = Vector3.ClampMagnitude(pickedUp.RB.velocity, maxPickupForce * weightM) + ((RB != null) ? RB.velocity * weightM : ((transform.root.GetComponent<Rigidbody>() != null) ? transform.root.GetComponent<Rigidbody>().velocity : Vector3.zero));

            if (pickedUp.moveWithRot)
            {
                Vector3 screenpos = Cam.WorldToScreenPoint(TpickedUpParent.position);
                // With border 0.9, mx is true when the target is right of 90% of the width while
                // looking right, or left of 10% while looking left; orbiting on that axis then
                // stops.
                mx = screenpos.x < Cam.pixelWidth * (1 - border) && LOOKX < 0 || screenpos.x > Cam.pixelWidth * border && LOOKX > 0;
                my = screenpos.y < Cam.pixelHeight * (1 - border) && LOOKY < 0 || screenpos.y > Cam.pixelHeight * border && LOOKY > 0;

            }
            //We should only work with (toUse) from now:
            if (!otherView())
            {
                if (!reloading)
                {
                    // The middle button turns the target in place: yaw about the head's up, or
                    // with the right button a roll about the forward axis.
                    if (input.mmb) //Rotate holded object
                    {
                        BProtating = true;
                        if (input.rmb)
                        {
                            if (pickedUp.moveWithRot)
                            {
                                if (pickedUp.ScrollPos != null)
                                {
                                    toUse.RotateAround(pickedUp.ScrollPos.position, -(pickedUp.ScrollPos.position - Th.position), LOOKX * dt * 10 * objRotSens * weightM2 * Sight());
                                }
                                else
                                {
                                    toUse.RotateAround(toUse.position, -TpickedUpParent.forward, LOOKX * dt * 10 * objRotSens * weightM2 * Sight());
                                }
                            }

                            else
                            {
                                toUse.RotateAround(toUse.position, -Th.forward, LOOKX * dt * 10 * objRotSens * weightM2 * Sight());
                            }
                        }
                        else
                        {
                            toUse.RotateAround(toUse.position, Th.up, -LOOKX * dt * 10 * objRotSens * weightM2 * Sight());
                        }
                        // Pitch is skipped only when a moveWithRot object is rolled with the right
                        // button.
                        if (!pickedUp.moveWithRot || (pickedUp.moveWithRot && !input.rmb))
                        {
                            toUse.RotateAround(toUse.position, Th.right, LOOKY * dt * 10 * objRotSens* weightM2 * Sight());
                        }
                    }

                    else if (input.rmb)
                    {
                        BProtating = true;
                        if (pickedUp.moveWithRot)
                        {
                            if (!mx)
                            {
                                TpickedUpParent.RotateAround(Th.position, Th.up, LOOKX * dt * 20 * objMoveSens * Sight());
                            }
                            if (!my)
                            {
                                TpickedUpParent.RotateAround(Th.position, Vector3.Cross(Th.position-TpickedUpParent.position, Th.up), -LOOKY * dt * 20 * objMoveSens * Sight());
                            }
                        }
                        else
                        {
                            // Without moveWithRot the target slides in the head's right-up plane
                            // at a quarter of the move speed.
                            TpickedUpParent.position += Th.right * LOOKX * dt * 0.25f * objMoveSens * Sight() + Th.up * LOOKY * dt * 0.25f * objMoveSens * Sight();

                        }
                    }
                    // Scroll moves the target nearer or farther unless binocular tuning or
                    // Blooking takes it, but the right button overrides both.
                    if ((!BcanTune && !Blooking) || input.rmb)
                    {
                        if (M.crsrLocked && !reloading && !input.mmb)
                        {
                            if (pickedUp.moveWithRot)
                            {
                                if (pickedUp.ScrollPos != null)
                                {
                                    TpickedUpParent.position += (pickedUp.ScrollPos.position - Th.position).normalized * scroll * dt * objMoveSens;
                                }
                                else
                                {
                                    TpickedUpParent.position += (TpickedUpParent.position - Th.position).normalized * scroll * dt * objMoveSens;
                                }
                            }
                            else
                            {
                                TpickedUpParent.position += Th.forward * scroll * dt * objMoveSens;
                            }
                        }
                    }
                }
            }
            Quaternion lastRot = TpickedUpParent.rotation; ;
            // The target is kept within maxPickupDist of TpickedUpPos.
            TpickedUpParent.position = TpickedUpPos.position + Vector3.ClampMagnitude(TpickedUpParent.position - TpickedUpPos.position, maxPickupDist);
            if (pickedUp.moveWithRot)
            {
                TpickedUpParent.rotation = lastRot;
            }
        }
        else
        {
            Drop();
        }
    }

    /// <summary>
    /// Rotation and sliding are checked separately, so a usable that allows both gets both from the
    /// same look input in one call.
    /// </summary>
    public void UseUsable()
    {
        if (rotatings.rotateAble)
        {
            float x = 0, y = 0;
            CalcUsableAxis(rotatings, LOOKX, LOOKY, out x, out y);
            rotatings.Rot(x, y);
            Mouse = true;
            MovedUsingHandObj();
        }
        if (rotatings.slideAble)
        {
            float x = 0, y = 0;
            // Sliding gets a third axis from scroll times the Z mouse sensitivity.
            float z = input.scroll * settingsscript.s.S.FMouseSensZ;
            CalcUsableAxis(rotatings, LOOKX, LOOKY, out x, out y);
            rotatings.Slide(x, y, z);
            Mouse = true;
            MovedUsingHandObj();
        }
    }
}
