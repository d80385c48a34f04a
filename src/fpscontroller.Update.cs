/*
 * Runs the player's whole per-frame control pass. The first part runs on every frame: it reads
 * sensitivities from settings, handles smoking, humming and the recenter-hold timer, sends the
 * position in multiplayer, and keeps the hidden camera in step. After that, the method returns
 * early unless the cursor is locked. With the cursor locked, it updates hearing and ear ringing,
 * head placement, the character body layers, and then the large branch that runs only while `mind`
 * is set and the player is not sleeping. That branch covers camera modes (first person, outside
 * car orbit, drop camera, map view), leaning, ducking, movement, pickup, throwing, mounting,
 * filling and weapon unloading. The fields `t` and `dt` are only refreshed inside that branch, so
 * anything read before it uses the values from the previous frame.
 */
using UnityEngine;
using UnityEngine.XR;

public partial class fpscontroller : MonoBehaviour {
    void Update() {
        // `zooming` is cleared on every frame and set again further down only while zoom or RMB
        // (with nothing picked up) is held, so zoom lasts only as long as the input.
        zooming = false;
        // The scaled and possibly negated `scroll` drives car camera distance, map height, ducking
        // and leaning below; hum selection reads the raw `input.scroll` instead.
        scroll = input.scroll * settingsscript.s.S.FMouseSensZ;
        if (settingsscript.s.S.BInvertMouseSensZ) {
            scroll = -scroll;
        }
        // `objMoveSens` and `objRotSens` get the same sign flip as `scroll` when their invert
        // setting is on; they are not read anywhere in this method.
        objMoveSens = settingsscript.s.S.FMouseMove;
        if (settingsscript.s.S.BInvertMouseMove) {
            objMoveSens = -objMoveSens;
        }
        objRotSens = settingsscript.s.S.FMouseRot;
        if (settingsscript.s.S.BInvertMouseRot) {
            objRotSens = -objRotSens;
        }

        isSmoking = false;
        // Only the first worn item that has an edible component is consumed each frame, because
        // the loop breaks there. `Eat` is called for any such item, but charge for the smoke puff
        // builds only when the edible is smoke and still has hp.
        if (input.smoke) {
            for (int i = 0; i < weared.Length; i++) {
                if (weared[i] != null) {
                    if (weared[i].edible != null) {
                        if (weared[i].edible.isSmoke) {
                            if (weared[i].edible.hp > 0) {
                                // The charge grows without limit while smoking and is capped to 1
                                // only when the exhale starts. Example: with a charge speed of 1,
                                // three seconds of smoking give 3, which becomes 1 on release.
                                smokeCharged += Time.deltaTime * smokeParticleChargeSpeed;
                            }
                        }
                        // The three out values filled by the edible are passed straight on to
                        // `survival.Eat` together with its return value.
                        survival.Eat(weared[i].edible.Eat(out tempShitValue, out tempHpValue, out tempWaterValue, true, false), tempShitValue, tempHpValue, tempWaterValue);
                        if (!weared[i].edible.dontShowStats) {
                            statsShowTime = Time.time;
                        }
                        isSmoking = true;
                        break;
                    }
                }
            }
        }
        // Humming is blocked while smoking. On the first humming frame, or right after a melody
        // change, the start clip is loaded and `humStartTime` is set to 75% of its length ahead.
        // Example: a 2 s start clip hands over to the looping clip from `humClips` after 1.5 s.
        if (input.hum && !isSmoking) {
            if (!humming || humSwitched) {
                humSwitched = false;
                humSource.clip = humStartClips[selectedHum];
                humStart = true;
                humStartTime = Time.time + humSource.clip.length * 0.75f;
            } else {
                if (humStart && Time.time >= humStartTime) {
                    humStart = false;
                    humSource.clip = humClips[selectedHum];
                }
            }
            humming = true;
            // `Play` is called only when the source is idle, so a running clip is not restarted on
            // every frame.
            if (!humSource.isPlaying) {
                humSource.Play();
            }
            // Scrolling steps the melody index up or down, stopping at the ends of `humClips`
            // without wrapping. `humSwitched` makes the next frame reload the start clip for the
            // new melody.
            if (input.scroll > 0) {
                if (selectedHum < humClips.Length - 1) {
                    selectedHum++;
                    humSwitched = true;
                }
            }
            if (input.scroll < 0) {
                if (selectedHum > 0) {
                    selectedHum--;
                    humSwitched = true;
                }
            }
            // Unless LMB is held, mouse X sets the target volume, clamped to 0..`maxHumVolume`,
            // and mouse Y moves `humNote`, measured in semitones. When LMB is held, the mouse is
            // freed for looking instead (see `BCanLook`).
            if (!input.lmb) {
                inputHumVolume = Mathf.Clamp(inputHumVolume + input.lookX * humVolumeSens, 0f, maxHumVolume);
                // The Lerp target is `humNote` plus the clamped mouse step, so each frame applies
                // only a fraction `Time.deltaTime * humLerp` of the movement, which smooths the
                // pitch glide.
                humNote = Mathf.Lerp(humNote, Mathf.Clamp(humNote + input.lookY * humPitchSens, minHumNote, maxHumNote), Time.deltaTime * humLerp);
                // Converts semitones to a pitch ratio. For example, `humNote` 12 gives 2.0 (one
                // octave up), -12 gives 0.5, and 0 gives 1.
                humPitch = Mathf.Pow(2f, humNote / 12f);
            }
            // Volume eases towards the input volume instead of jumping to it, which avoids clicks
            // when the mouse moves quickly.
            humVolume = Mathf.Lerp(humVolume, inputHumVolume, Time.deltaTime * humLerp);
            humSource.volume = humVolume;
            humSource.pitch = humPitch;
        } else {
            // When humming ends, the volume fades at the same rate, and the source is stopped only
            // once it drops below 0.01. This keeps the tail audible instead of cutting it off.
            humVolume = Mathf.Lerp(humVolume, 0f, Time.deltaTime * humLerp);
            humSource.volume = humVolume;
            humming = false;
            if (humVolume < 0.01f) {
                humSource.Stop();
            }
        }
        // The stimulus level is the current volume scaled by a per-melody weight. It is set on
        // every frame, so it follows the fade-out to zero as well.
        humStimul.SetAudioValue(humSource.volume * humStimulValues[selectedHum]);

        // Both prompt flags are cleared here and raised again later only when their conditions
        // hold: the equip prompt for the right-hand grip, and the unload prompt for weapons.
        canTab = false;
        BcanE = false;

        // Pressing recenter starts a hold timer and disables recenter until the hold exceeds
        // `mainscript.holdButtonTime`. A short tap therefore counts as a right-hand grip when
        // released (checked further down), and a long hold counts as recentering.
        if (input.recenterDown) {
            pressedRecenter = Time.time;
            BcanRecenter = false;
        }
        if (input.recenter) {
            if (Time.time - pressedRecenter > mainscript.holdButtonTime) {
                BcanRecenter = true;
            }
        } else {
            // While recenter is not held and the last press is older than the hold time, the
            // right-hand grip is allowed again.
            if (Time.time - pressedRecenter > mainscript.holdButtonTime) {
                BcanRightHandGrip = true;
            }
        }

        if (XRSettings.enabled) {
            // In VR, the sky camera parent copies the camera parent's rotation so the sky turns
            // with the view.
            VRCamSkyParent.rotation = CamParent.rotation;
        }

        if (M.multi) {
            // Runs before the cursor-lock return below, so the position is sent even while the
            // cursor is free.
            SendPos();
        }

        // Free mouse look is allowed only with a locked cursor and when no other mode uses the
        // mouse: rotating, leaning, looking, other views, rotating a picked item, reloading or
        // tuning. While humming it also needs LMB held, because the mouse otherwise controls hum
        // volume and pitch.
        BCanLook = M.crsrLocked && !rotating && !Bleaning && !Blooking && !otherView() && !BProtating && !reloading && !Etuning && (!humming || input.lmb);

        // The helper transforms are created lazily and created again if destroyed. Unity's null
        // check on a destroyed object returns true, so a destroyed helper is replaced.
        if (usingHand == null) {
            usingHand = new GameObject().transform;
            usingHand.gameObject.name = "usingHand";
        }
        if (nearestHand == null) {
            nearestHand = new GameObject().transform;
            nearestHand.gameObject.name = "nearestHand";
        }
        if (nearestLeg == null) {
            nearestLeg = new GameObject().transform;
            nearestLeg.gameObject.name = "nearestLeg";
        }

        PickedUpPointCheck();
        // Toggling the hidden camera: when turned on, it takes the camera's field of view and
        // moves under the player's parent so it stays where it was left. When turned off, it goes
        // back under the main camera. In both cases it is snapped to the camera's current pose.
        if (inputscript.i.GetKeyDown(inputscript.IN.smalldropcam)) {
            hiddenCamEnabled = !hiddenCamEnabled;
            hiddenCam.SetActive(hiddenCamEnabled);
            if (hiddenCamEnabled) {
                hiddenCam.GetComponent<Camera>().fieldOfView = Cam.fieldOfView;
                hiddenCam.transform.parent = transform.parent;
            } else {
                hiddenCam.transform.parent = Cam.transform;
            }
            hiddenCam.transform.position = Cam.transform.position;
            hiddenCam.transform.rotation = Cam.transform.rotation;
        }
        if (hiddenCamEnabled) {
            Vector3 v = transform.position - hiddenCam.transform.position;
            // 2500 is the squared distance, so the hidden camera is shut off and returned to the
            // main camera once the player is more than 50 units away from it.
            if (v.sqrMagnitude > 2500f) {
                hiddenCam.SetActive(false);
                hiddenCam.transform.parent = Cam.transform;
                hiddenCam.transform.position = Cam.transform.position;
                hiddenCam.transform.rotation = Cam.transform.rotation;
            }
        }
        gyro.transform.position = transform.position;

        // Everything after this needs the locked cursor. While it is free, movement, camera
        // control and all interaction stop for the frame.
        if (!M.crsrLocked) {
            return;
        }

        if (hearing < 1f) {
            // The lower clamp bound is `hearing` itself, so regeneration can only raise it towards
            // 1. `dt` here still holds the previous frame's delta, because it is assigned later in
            // this method.
            hearing = Mathf.Clamp(hearing + dt * hearRegen, hearing, 1f);
        }
        // Ringing rises towards its target at `earRingingGain` per second. Once it reaches the
        // target, the target itself decays at `earRingingRegen`, and the clamp below pulls the
        // ringing down with it. Example: target 1 and gain 2 reach full ringing in 0.5 s; a regen
        // of 0.5 then fades it out over 2 s.
        if (earRinging < earRingingTarget) {
            earRinging += dt * earRingingGain;
        } else {
            if (earRingingTarget > 0f) {
                earRingingTarget -= dt * earRingingRegen;
            }
        }
        if (earRinging > earRingingTarget) {
            earRinging = earRingingTarget;
        }
        // The ringing sound plays only while the value is above zero. Its volume is clamped to
        // 0..1, and it is panned by `earRingDir` on Unity's -1 (left) to 1 (right) stereo scale.
        if (earRinging > 0) {
            if (!EarRingSource.isPlaying) {
                EarRingSource.Play();
            }
            EarRingSource.volume = Mathf.Clamp(earRinging, 0f, 1f);
            EarRingSource.panStereo = earRingDir;
        } else {
            if (EarRingSource.isPlaying) {
                EarRingSource.Stop();
            }
        }

        showSleepText = false;
        // `showSleepText` is recomputed on every frame from the current seat, so it turns off as
        // soon as the player is out of a seat that shows it.
        if (seat != null) {
            if (seat.showSleepText) {
                showSleepText = true;
            }
        }

        GetLook();

        // The player's rigidbody is held kinematic in three cases: while a save is loading, while
        // a multiplayer client has no spawn position yet, or while terrain generation is on but no
        // terrain exists. Since `&&` binds tighter than `||`, the terrain test forms its own
        // alternative. `loadedmove` becomes true on the first frame none of these hold, and it is
        // not cleared here.
        if ((M.load && !M.loaded) || (!mainscript.M.isServerOrNoMulti() && !sns.s.gotSpawnPos) || TerrainManager.staticReference.generator.allterrains.Count < 1 && TerrainManager.staticReference.settings.GenerateTerrain) {
            if (RB != null)
                RB.isKinematic = true;
        } else {
            loadedmove = true;
            if (RB != null) RB.isKinematic = false;
        }
        SetOutSideAudio();
        // When seated, the default stand head position is restored and the head (`Th`) eases
        // towards `THeadDir`, except in VR where the headset places the head. `duckValue` is
        // forced to 1 so the seated body uses full height.
        if (Bsitting) {
            TStandHeadPos.position = TdefStandPos.position;
            lastTh = Th.position;
            if (!XRSettings.enabled) {
                Th.position = Vector3.Lerp(Th.position, THeadDir.position, FHeadLerp * dt);
            }
            duckValue = 1f;
            // The root rigidbody, normally the vehicle, is looked up once and cached, skipping the
            // player's own body. Its velocity in `PRBV` feeds the car head bob.
            if (parentRigidbody == null) {
                if (transform.root.GetComponent<Rigidbody>() != null && RB != transform.root.GetComponent<Rigidbody>()) {
                    parentRigidbody = transform.root.GetComponent<Rigidbody>();
                }
            }
            PRBV = parentRigidbody == null ? Vector3.zero : parentRigidbody.velocity;
            if (mainscript.M.crsrLocked) {
                if (settingsscript.s.S.BDriveHeadBob) {
                    THeadBob.position = THeadLean.position + anim.CarHeadBob(dt, PRBV, died, THeadBob.right, THeadBob.up, THeadBob.forward);
                } else {
                    THeadBob.position = THeadLean.position;
                }
            }
        } else {
            // When on foot, the head eases to the lean target, and the cached parent rigidbody is
            // dropped so the next seat finds its own.
            if (!XRSettings.enabled) {
                Th.position = Vector3.Lerp(Th.position, THeadLean.position, FHeadLerp * dt);
            }
            PRBV = Vector3.zero;
            parentRigidbody = null;
        }

        if (died) {
            if (ragdolHeadPos != null) {
                // After death, the player transform is shifted by the head offset so the logical
                // head sits on the ragdoll's head.
                transform.position += ragdolHeadPos.position - Th.position;
            }
            DeathLook();
        }
        if (M.rizseshusi) {
            // With `M.rizseshusi` set, F9 kills a living player and brings a dead one back:
            // `Respawn` in multiplayer, `Revive` otherwise.
            if (Input.GetKeyDown(KeyCode.F9)) {
                if (died) {
                    if (mainscript.M.multi) {
                        Respawn();
                    } else {
                        Revive();
                    }
                } else {
                    Death();
                }
            }
        }


        // `enabledCharacter` 0, or being dead, hides the body. Value 2 keeps every body mesh on
        // layer 0. Any other value uses layer 12 in first person and layer 0 in other views, while
        // sleeping or with binoculars. The head target always attaches to `Th` in those views and
        // to the camera in first person.
        if (settingsscript.s.playerOutfitSettings.outfitToSave.enabledCharacter == 0 || died) {
            CharacterRoot.gameObject.SetActive(false);
            if (otherView() || mainscript.M.sleeping || Bbinoculars) {
                anim.HHTarget.parent = Th;
                anim.HHTarget.position = Th.position;
                anim.HHTarget.rotation = Th.rotation;
            } else {
                anim.HHTarget.parent = Cam.transform;
                anim.HHTarget.position = Cam.transform.position;
                anim.HHTarget.rotation = Cam.transform.rotation;
            }
        } else {
            CharacterRoot.gameObject.SetActive(true);
            if (settingsscript.s.playerOutfitSettings.outfitToSave.enabledCharacter == 2) {
                for (int i = 0; i < CharacterMesh.Length; i++) {
                    CharacterMesh[i].layer = 0;
                }
                if (otherView() || mainscript.M.sleeping || Bbinoculars) {
                    anim.HHTarget.parent = Th;
                    anim.HHTarget.position = Th.position;
                    anim.HHTarget.rotation = Th.rotation;
                } else {
                    anim.HHTarget.parent = Cam.transform;
                    anim.HHTarget.position = Cam.transform.position;
                    anim.HHTarget.rotation = Cam.transform.rotation;
                }
            } else {
                if (otherView() || mainscript.M.sleeping || Bbinoculars) {
                    for (int i = 0; i < CharacterMesh.Length; i++) {
                        CharacterMesh[i].layer = 0;
                    }
                    anim.HHTarget.parent = Th;
                    anim.HHTarget.position = Th.position;
                    anim.HHTarget.rotation = Th.rotation;
                } else {
                    for (int i = 0; i < CharacterMesh.Length; i++) {
                        CharacterMesh[i].layer = 12;
                    }
                    anim.HHTarget.parent = Cam.transform;
                    anim.HHTarget.position = Cam.transform.position;
                    anim.HHTarget.rotation = Cam.transform.rotation;
                }
            }


            // Hand positions are updated only while the body is shown.
            UpdHandPos();
        }
        // Full control runs only when `mind` is set and the player is not sleeping; otherwise the
        // final else branch keeps only head placement and zoom.
        if (mind && !M.sleeping) {
            Bdriving = false;
            FallDamage();
            EquippedNow = false;
            if (input.zoom || (pickedUp == null && input.rmb)) {
                zooming = true;
            }
            // The FOV multiplier eases to 0.4 while zooming and back to 1 at twice that rate.
            // Example: a 90° foot FOV narrows towards 36°.
            FmFovZoom = zooming ? Mathf.Lerp(FmFovZoom, 0.4f, dt * 10f) : Mathf.Lerp(FmFovZoom, 1f, dt * 20f);

            pissing = input.piss;
            // The piss valve eases open only while the input is held and the bladder is not yet
            // marked empty. Once the tank reads 0.01 or less, `emptiedBladder` latches until the
            // input is released, so holding the input cannot reopen the valve.
            piss.valve = Mathf.Lerp(piss.valve, pissing && !emptiedBladder ? 1f : 0f, dt * 3f);
            if (pissing) {
                if (piss.Tank.F.GetAmount() <= 0.01f) {
                    emptiedBladder = true;
                }
            } else {
                emptiedBladder = false;
            }
            // The stream is aimed at the look point, raised by 0.25 units.
            piss.transform.forward = HlookPoint - piss.transform.position + Vector3.up * 0.25f;

            // Holding the target input for more than 0.5 s removes the marker. A press within 0.5
            // s of the last release, while not already following, attaches the marker to the head
            // (double tap). Any other press places it by raycast on `targetLayer`: at the hit
            // point, parented to the hit collider, or 15 units ahead when nothing is hit.
            if (input.target) {
                targetHeldValue += dt;
                if (targetHeldValue > 0.5f) {
                    if (currentTarget != null) {
                        Destroy(currentTarget);
                    }
                }
            }
            if (input.targetDown) {
                Vector3 p = Vector3.zero;
                targetParent = null;
                if ((Time.time - targetReleasedTime) < 0.5f && !targetFollow) {
                    targetFollow = true;
                    targetParent = Th;
                    p = Th.position;
                } else {
                    targetFollow = false;
                    RaycastHit hit;
                    if (Physics.Raycast(Cam.transform.position, Cam.transform.forward, out hit, Mathf.Infinity, (int)targetLayer)) {
                        p = hit.point;
                        targetParent = hit.collider.transform;
                    } else {
                        p = Cam.transform.position + Cam.transform.forward * 15f;
                    }
                }
                if (currentTarget == null) {
                    currentTarget = Instantiate(targetPrefab);
                }
                currentTarget.transform.position = p;
                if (targetParent != null) {
                    currentTarget.transform.parent = targetParent;
                }
            }
            if (input.targetUp) {
                targetHeldValue = 0f;
                targetReleasedTime = Time.time;
            }

            if (input.useDown) {
                usePressedTime = Time.time;
            }

            // `pressedUse` is the time the unload tap below is measured from.
            if (input.useDown) {
                pressedUse = Time.time;
            }

            // `releasedJump` is set whenever jump is up; this method never clears it.
            if (!input.jump) {
                releasedJump = true;
            }
            // Drink and fill stay latched until LMB is released, so one press does only one drink
            // or fill.
            if (!input.lmb) {
                drank = false;
                filled = false;
            }

            if (!Bsitting) {
                // `ladderV` works as a frame countdown. Each positive frame keeps ladder mode and
                // decrements it; at zero, ladder mode ends and `TLadder` is cleared. It is not
                // counted while seated.
                if (ladderV > 0) {
                    ladder = true;
                    ladderV--;
                } else {
                    ladder = false;
                    TLadder = null;
                }
            }

            if (RB != null) {
                // Gravity is turned off only when on a ladder with `releasedJump` true; the
                // expression is equal to `!ladder || !releasedJump`.
                RB.useGravity = (!releasedJump && ladder) || !ladder;
            }

            heatHaze.SetActive(settingsscript.s.S.BOldHeatHaze);
            // The grass trail emits only on foot, outdoors and grounded. `BcanJump` here still
            // holds the previous frame's grounded state, because it is refreshed further down.
            em.enabled = !Bsitting && !interior && BcanJump && settingsscript.s.S.BGrass;
            if (settingsscript.s.S.BGrass) {
                if (!grasstrail.IsAlive()) {
                    grasstrail.Play();
                }
            } else {
                grasstrail.Clear();
                grasstrail.Stop();
            }
            t = Time.time;
            // From here on, `t` and `dt` hold this frame's values; earlier code in this method
            // read last frame's values.
            dt = Time.deltaTime;

            if (input.burp) {
                statsShowTime = Time.time;
            }
            if (input.burpDown) {
                // On a burp press, `fartBurpRatio` is the chance of a fart or shit instead of a
                // burp. Within that case, a shit needs `survival.shit` at 30% of max or more and a
                // second roll above `fartShitRatio`. Example: both ratios 0.5 with enough shit
                // gives 25% shit, 25% fart and 50% burp.
                if (Random.Range(0f, 1f) < fartBurpRatio) {
                    if (survival.shit >= survival.maxShit * 0.3f && Random.Range(0f, 1f) > fartShitRatio) {
                        Shit();
                    } else {
                        Fart();
                    }
                } else {
                    Burp();
                }
            }

            // Pressing map inside map view starts the way out: time runs from 1 down at
            // `mapCamViewTimeAdd`, and map view ends when it reaches 0. Entering is possible only
            // when seated and in first person.
            if (input.mapDown) {
                if (mapView) {
                    mapViewTime = 1f;
                    mapViewTimeAdd = -mainscript.M.mapCamViewTimeAdd;
                } else {
                    if (!otherView()) {
                        if (Bsitting) {
                            mapView = true;
                            mapViewTime = 0f;
                            mapViewTimeAdd = mainscript.M.mapCamViewTimeAdd;
                        }
                    }
                }
            }

            // Camera key outside map view: each press resets the hold timer, and `switchedCam`
            // blocks further toggles until the key is released.
            if (!mapView) {
                if (input.camDown) {
                    dropCamTime = 0f;
                }
                if (!switchedCam) {
                    if (dropCam) {
                        // In drop cam, a release shorter than 0.3 s switches back, and a hold of
                        // 0.4 s flips between following the seat and free aiming.
                        if (input.camUp && dropCamTime < 0.3f) {
                            SwitchBackFromDropCam();
                        }
                        if (input.cam) {
                            dropCamTime += dt;
                            if (dropCamTime >= 0.4f) {
                                dropCamFollow = !dropCamFollow;
                                switchedCam = true;
                            }
                        }
                    } else {
                        // Outside drop cam, a release toggles between cockpit and outside view. A
                        // 0.4 s hold instead enters drop cam, remembering the previous view so it
                        // can be restored.
                        if (input.camUp) {
                            //nem volt megnyomva a dropcam bin
                            if (camView) {
                                SwitchToCockpitView(true);
                            } else {
                                SwitchToOutsideView();
                            }
                        }
                        if (input.cam) { //ha nyomvatartod a dropcam vast ami mar nem biztos hogy drop es nem dropcam es nem is viewswitch akkor atkapcsolunk drop cambe

                            dropCamTime += dt;
                            if (dropCamTime >= 0.4f) {
                                dropCamTime = 0f;
                                dropCam = true;
                                dropCamFollow = false;
                                camViewBeforeDropCam = camView;
                                if (!camView) {
                                    // Signed angle between the camera's forward and its horizontal
                                    // projection around the camera's right axis, which is the
                                    // current pitch. This lets the drop camera start at the same
                                    // elevation as the first-person view.
                                    cardropcamrotX = Vector3.SignedAngle(Cam.transform.forward, Vector3.ProjectOnPlane(Cam.transform.forward, Vector3.up), Cam.transform.right);
                                }
                                SwitchToOutsideView();
                            }
                        }
                    }
                }
                if (!input.cam) {
                    switchedCam = false;
                }

            }

            if (M.crsrLocked) {
                if (camView) {
                    // Camera placement for each mode follows. The car camera pivot is detached
                    // from the player while an outside view is active.
                    CarCamParent.parent = null;
                    SetCamParent(null);
                    if (dropCam) {
                        // A following drop camera aims at the seat each frame and records its
                        // pitch, so switching to free aim continues from the same angle.
                        if (dropCamFollow) {
                            RotateCamParent(seat.transform.position - CamParent.position);
                            cardropcamrotX = Vector3.SignedAngle(CamParent.forward, Vector3.ProjectOnPlane(CamParent.forward, Vector3.up), CamParent.right);
                        } else {
                            cardropcamrotX += LOOKY;
                            // Pitch is clamped to ±89° so the view never reaches straight up or
                            // down, where yaw flips. In VR, the rig instead rotates around the
                            // headset position so the head stays put.
                            cardropcamrotX = Mathf.Clamp(cardropcamrotX, -89f, 89f);
                            if (XRSettings.enabled) {
                                CamParent.RotateAround(mainCam.transform.position, Vector3.ProjectOnPlane(CamParent.right, Vector3.up).normalized, -LOOKY);
                                CamParent.RotateAround(mainCam.transform.position, Vector3.up, LOOKX);
                            } else {
                                RotateCamParent(Quaternion.Euler(-cardropcamrotX, CamParent.eulerAngles.y + LOOKX, 0f));
                            }
                        }
                    } else {
                        // In the outside car orbit, the pitch is read back on every frame. Holding
                        // lean pans the camera offset: mouse X moves the X offset, and mouse Y
                        // moves Z when running or Y otherwise. Otherwise the mouse orbits.
                        // `BkeyLook` flips the signs.
                        cardropcamrotX = Vector3.SignedAngle(CamParent.forward, Vector3.ProjectOnPlane(CamParent.forward, Vector3.up), CamParent.right);
                        if (input.lean) {
                            carcamposX += (BkeyLook ? -LOOKX : LOOKX) * CarCamPosSens;
                            if (input.run) {
                                carcamposZ += (BkeyLook ? -LOOKY : LOOKY) * CarCamPosSens;
                            } else {
                                carcamposY += (BkeyLook ? -LOOKY : LOOKY) * CarCamPosSens;
                            }
                            carcamposX = Mathf.Clamp(carcamposX, -CarCamLimitX, CarCamLimitX);
                            carcamposY = Mathf.Clamp(carcamposY, -CarCamLimitY, CarCamLimitY);
                            carcamposZ = Mathf.Clamp(carcamposZ, -CarCamLimitZ, CarCamLimitZ);
                        } else {
                            carcamrotX += (BkeyLook ? LOOKY : -LOOKY);
                            carcamrotY += (BkeyLook ? -LOOKX : LOOKX);
                        }
                        CarCamMov.localPosition = new Vector3(carcamposX, carcamposY, carcamposZ);
                        carcamrotX = Mathf.Clamp(carcamrotX, -89f, 89f);
                        CarCamRot.localRotation = Quaternion.Euler(carcamrotX, carcamrotY, 0f);
                        // Scroll moves the camera along the pivot's local Z, and the clamp keeps
                        // it between 1 and 30 units behind.
                        CarCam.localPosition = new Vector3(0f, 0f, CarCam.localPosition.z + scroll * dt * 3f);
                        CarCam.localPosition = new Vector3(0f, 0f, Mathf.Clamp(CarCam.localPosition.z, -30f, -1f));

                        // Holding recenter eases the distance back to 5 units, the offsets to zero
                        // and the angles to their defaults. `LerpAngle` makes yaw take the short
                        // way around the circle.
                        if (input.recenter) {
                            CarCam.localPosition = new Vector3(0f, 0f, Mathf.Lerp(CarCam.localPosition.z, -5f, FduckLerp * dt));
                            carcamposX = Mathf.Lerp(carcamposX, 0, FduckLerp * dt);
                            carcamposY = Mathf.Lerp(carcamposY, 0, FduckLerp * dt);
                            carcamposZ = Mathf.Lerp(carcamposZ, 0, FduckLerp * dt);

                            carcamrotX = Mathf.Lerp(carcamrotX, defcarcamrotX, FduckLerp * dt);
                            carcamrotY = Mathf.LerpAngle(carcamrotY, 0f, FduckLerp * dt);
                        }
                        // The orbit pivot sits one unit above the seat, or above the vehicle root
                        // when `rootOrigin` is set, measured along that object's up.
                        if (seat.rootOrigin) {
                            CarCamParent.position = seat.transform.root.position + seat.transform.root.up;
                        } else {
                            CarCamParent.position = seat.transform.position + seat.transform.up;
                        }
                        // The pivot's up axis is gradually turned to world up, keeping the orbit
                        // level when the vehicle tilts.
                        CarCamParent.rotation = Quaternion.Lerp(CarCamParent.rotation, Quaternion.FromToRotation(CarCamParent.up, Vector3.up) * CarCamParent.rotation, Time.deltaTime * 20f);
                        if (seat.RB != null) {
                            // Speed is converted from m/s to km/h by the factor 3.6. The follow
                            // rate is the larger of two factors: one rises with speed between
                            // `carCamLerpCarSpeedMin` and `carCamLerpCarSpeedMax`, the other with
                            // the angle between camera and velocity (10° to 90°). The angle factor
                            // is zero at 5 km/h or below, so a crawling car does not swing the
                            // camera. Example: 20 m/s is 72 km/h.
                            float mag = seat.RB.velocity.magnitude * 3.6f;
                            CarCamLerpValue = dt * carCamLerpCarSpeed * Mathf.Max(Mathf.InverseLerp(carCamLerpCarSpeedMin, carCamLerpCarSpeedMax, mag), Mathf.InverseLerp(10f, 90f, (Vector3.Angle(CarCamParent.forward, seat.RB.velocity)) * (mag > 5f ? 1f : 0f) * Mathf.InverseLerp(carCamLerpCarAngleSpeedMin, carCamLerpCarAngleSpeedMax, mag)));
                            CarCamParent.forward = Vector3.Lerp(CarCamParent.forward, seat.RB.velocity.normalized, CarCamLerpValue);
                        }
                        // The camera parent is placed at the zoomed camera point and turned to
                        // face the panned target.
                        MoveCamParent(CarCam.position);
                        if (XRSettings.enabled) {
                            CamParent.forward = CarCamMov.position - CamParent.position;
                        } else {
                            CamParent.forward = CarCamMov.position - CamParent.position;
                        }
                    }
                    TAudioListener.position = CamParent.position;
                } else {
                    // Map view: lean pans the map at a speed set by the current height, recenter
                    // pulls the pan back, and the pan is clamped to a border that also grows with
                    // height.
                    if (mapView) {
                        if (input.lean) {
                            mapViewSpeed = Mathf.Lerp(mainscript.M.mapCamViewMinLeanSpeed, mainscript.M.mapCamViewMaxLeanSpeed, mapViewHeightLerp);
                            mapViewX += LOOKX * Time.deltaTime * mapViewSpeed;
                            mapViewY += LOOKY * Time.deltaTime * mapViewSpeed;
                        }
                        if (input.recenter) {
                            mapViewX = Mathf.Lerp(mapViewX, 0f, Time.deltaTime * 20f);
                            mapViewY = Mathf.Lerp(mapViewY, 0f, Time.deltaTime * 20f);
                        }

                        mapViewBorder = Mathf.Lerp(mainscript.M.mapCamViewMinLean, mainscript.M.mapCamViewMaxLean, mapViewHeightLerp);
                        mapViewX = Mathf.Clamp(mapViewX, -mapViewBorder, mapViewBorder);
                        mapViewY = Mathf.Clamp(mapViewY, -mapViewBorder, mapViewBorder);
                        mapViewTime += mapViewTimeAdd * Time.deltaTime;

                        if (mapViewTime <= 0f) {
                            mapView = false;
                        }

                        SetCamParent(null);
                        // The scroll is negated, so scrolling up lowers the map camera. The height
                        // fraction stays within 0..1.
                        mapViewHeightLerp += -scroll * dt * mainscript.M.mapCamViewChange;
                        mapViewHeightLerp = Mathf.Clamp(mapViewHeightLerp, 0f, 1f);

                        mapViewTargetPos = transform.position + Vector3.up * Mathf.Lerp(mainscript.M.mapCamViewMinHeight, mainscript.M.mapCamViewMaxHeight, mapViewHeightLerp) + transform.forward * mapViewY + transform.right * mapViewX;

                        // `mapViewTime` blends the camera from the head to the map position. For
                        // example, 0.5 puts it halfway, so entering and leaving are animated.
                        MoveCamParent(Vector3.Lerp(Th.position, mapViewTargetPos, mapViewTime));
                        mapViewTargetRot = Quaternion.LookRotation(Vector3.down, Vector3.ProjectOnPlane(transform.forward, Vector3.up));

                        // The look fraction reaches 1 once `mapViewTime` reaches
                        // `mapCamViewLookLerp`. Example: with that setting at 0.5, a time of 0.25
                        // blends half-way from the head rotation, while a time of 1.2 makes the
                        // view smoothly chase the straight-down rotation.
                        mapViewLookLerp = Mathf.InverseLerp(0f, mainscript.M.mapCamViewLookLerp, mapViewTime);
                        if (mapViewTime < mapViewLookLerp) {
                            RotateCamParent(Quaternion.Lerp(Th.rotation, mapViewTargetRot, mapViewLookLerp));
                        } else {
                            RotateCamParent(Quaternion.Lerp(CamParent.rotation, mapViewTargetRot, Time.deltaTime * mainscript.M.mapCamViewRotLerp));
                        }
                        TAudioListener.position = CamParent.position;
                    } else {
                        // In first person, the camera parent sits under the head, the car pivot
                        // goes back under the player, and the audio listener follows the head.
                        if (Bbinoculars) {
                            SetCamParent(Th);
                            CarCamParent.parent = transform;
                            TAudioListener.position = Th.position;
                        } else {
                            SetCamParent(Th);
                            CarCamParent.parent = transform;
                            TAudioListener.position = Th.position;
                        }
                    }
                }
            }

            interior = interiorsens.sensed;

            // The camera parent is handed to `ppc` in first person, or when there is no last car.
            if (lastCar == null || !otherView()) {
                ppc.h = CamParent;
            }


            // While seated with no drive or use prompt, not just sat down, loaded, in first person
            // and not rotating or turning anything, the player gets out at the position
            // `CanGetOut` reports.
            canGetOut = false;
            if (Bsitting) {
                if (!canDrive && !BcanUse) {
                    if (!sat && loadedmove && !otherView()) {
                        Vector3 sitPos = Vector3.zero;
                        if (!canRotate && !BcanTurn && CanGetOut(out sitPos)) {
                            GetOut(sitPos, false);
                        }
                    }
                }
            }
            // Touching ground restores wall-jump and duck-jump and ends `godModeTillGrounded`. In
            // the air, the stand head position is reset to its default.
            BcanJump = grounded.sensed;
            if (BcanJump) {
                BcanWallJump = true;
                BduckJumped = false;
                BcanDuckJump = true;
                godModeTillGrounded = false;
            }
            else {
                TStandHeadPos.position = TdefStandPos.position;
            }

            // With an item held: if the right hand is free and may grip, the equip prompt shows. A
            // tap on recenter shorter than the hold time grips with the right hand, while a long
            // hold, or an item that cannot be held in the right hand, recenters it.
            if (Bpickedup) {
                if (pickedUp != null && pickedUp.canHoldRightHand && inHandP == null && BcanRightHandGrip) {
                    canTab = true;
                    TabText = ls.l.g(ls.w.equip);
                    if ((Time.time - pressedRecenter) < mainscript.holdButtonTime && input.recenterUp) {
                        RightHandGrip();
                    } else if (input.recenter && (BcanRecenter || !pickedUp.canHoldRightHand)) {
                        Recenter();
                    }
                } else if (input.recenter && (BcanRecenter || !pickedUp.canHoldRightHand)) {
                    Recenter();
                }
            }
            else {
                // Empty-handed in a seat that uses leaning, recenter snaps the lean back and eases
                // pitch to 0 and yaw to the seat's default.
                if (input.recenter && !otherView()) {
                    if (Bsitting) {
                        if (!seat.lookInsteadOfLean) {
                            THeadLean.position = TStandHeadPos.position;
                            FxRot = Mathf.Lerp(FxRot, 0f, FduckLerp * dt);
                            FyRot = Mathf.Lerp(FyRot, seat.defYrot, FduckLerp * dt);
                        }
                    }
                }
            }

            if (transform.root.GetComponent<Rigidbody>() != null) {
                // Target wind volume = view factor × speed factor × ambient modifier. The view
                // factor is 0 in drop cam, `CamViewWindVolumeModifier` in other views and 1 in
                // first person. The speed factor is 0 inside a car with doors nearly shut,
                // otherwise km/h over `FwindVolumeMaxSpeed`. Example: 25 m/s is 90 km/h, which
                // gives 0.5 for a maximum of 180.
                SwindSource.volume = Mathf.Lerp(SwindSource.volume, (otherView() ? (dropCam ? 0f : CamViewWindVolumeModifier) : 1f) * ((Car != null) && interiorDoorsValue <= 0.01f ? 0f : Mathf.InverseLerp(0f, FwindVolumeMaxSpeed, transform.root.GetComponent<Rigidbody>().velocity.magnitude * 3.6f)) * mainscript.M.napszak.ambientSoundModifier, FwindVolumeLerp * dt);
            } else {
                SwindSource.volume = Mathf.Lerp(SwindSource.volume, 0f, FwindVolumeLerp * dt);
            }
            // The source is disabled below 0.05 so a near-silent wind loop does not keep playing.
            if (SwindSource.volume < 0.05f) {
                SwindSource.enabled = false;
            } else {
                if (!SwindSource.enabled) {
                    SwindSource.enabled = true;
                }
            }
            DrawRays();
            // Both flags are set again below by whichever lean or look mode is active this frame.
            Bleaning = false;
            Blooking = false;
            if (Bdriving || Bsitting) {
                // In a seat, the car FOV applies. In first person without VR, the camera parent is
                // reset to the head's origin before look offsets are applied.
                currentFieldOfView = settingsscript.s.S.FFieldOfViewCar * FmFovZoom;
                if (!otherView()) {
                    if (!XRSettings.enabled) {
                        CamParent.localEulerAngles = Vector3.zero;
                        CamParent.localPosition = Vector3.zero;
                    }
                }
                if (!otherView()) {
                    // In a seat that looks instead of leaning, holding lean turns the view within
                    // ±90° on each axis, and releasing eases it back.
                    if (seat.lookInsteadOfLean) {
                        if (input.lean) {
                            leancharge += dt;
                            Blooking = true;
                            if (rotatings == null && !BProtating && !Etuning) {
                                FLookXRot = Mathf.Clamp(FLookXRot - LOOKY, -90f, 90f);
                                FLookYRot = Mathf.Clamp(FLookYRot + LOOKX, -90f, 90f);
                            }
                            lookTime = t;
                        } else {
                            FLookXRot = Mathf.Lerp(FLookXRot, 0f, dt * 10f);
                            FLookYRot = Mathf.Lerp(FLookYRot, 0f, dt * 10f);
                        }
                        CamParent.localEulerAngles = new Vector3(FLookXRot, FLookYRot, 0f);
                    } else {
                        FLookXRot = 0f;
                        FLookYRot = 0f;
                        FLookPos = 0f;
                        if (input.lean) {
                            Bleaning = true;
                            // In a seat that leans, the head moves instead: mouse Y moves it up
                            // when running or forward along the body plane otherwise, mouse X
                            // moves it sideways, and scroll (×5) moves it vertically.
                            THeadLean.position += dt * FsensLean * ((input.run ? Tb.transform.up : Vector3.ProjectOnPlane(Th.transform.forward, Tb.transform.up).normalized) * LOOKY + Th.transform.right * LOOKX + Tb.transform.up * scroll * 5f);
                        }
                    }
                }
            } else {
                currentFieldOfView = settingsscript.s.S.FFieldOfViewFoot * FmFovZoom;
                // On foot, scrolling up while almost fully standing (above 0.95) raises the look
                // height, within `-FminLook`..`FmaxLook`.
                if (CanDuck() && scroll > 0) {
                    if (duckValue > 0.95f) {
                        FLookPos = Mathf.Clamp(FLookPos + scroll * 0.05f, -FminLook, FmaxLook);
                    }
                }
                // A lean tap shorter than 0.2 s toggles the hands-free stand lean; a longer hold
                // is free look.
                if (input.leanUp && leancharge < 0.2f) {
                    standLean = !standLean;
                }
                if (input.lean) {
                    leancharge += dt;
                    Blooking = true;
                    if (rotatings == null && !BProtating && !Etuning) {
                        // While reloading, the look angles freeze but the camera still applies the
                        // last ones.
                        if (!reloading) {
                            FLookXRot = Mathf.Clamp(FLookXRot - LOOKY, -90f, 90f);
                            FLookYRot = Mathf.Clamp(FLookYRot + LOOKX, -90f, 90f);
                        }
                        if (!XRSettings.enabled) {
                            CamParent.localEulerAngles = new Vector3(FLookXRot, FLookYRot, 0f);
                        }
                    }
                    if (!standLean) {
                        THeadLean.position = Vector3.Lerp(THeadLean.position, THeadDir.position + Vector3.up * FLookPos, dt * 10f);
                    }
                    lookTime = t;
                } else {
                    if (standLean) {
                        Blooking = true;
                        THeadLean.position += dt * FsensLean * ((input.run ? Tb.transform.up : Vector3.ProjectOnPlane(Th.transform.forward, Tb.transform.up).normalized) * LOOKY + Th.transform.right * LOOKX + Tb.transform.up * scroll * 5f);
                    } else {
                        THeadLean.position = Vector3.Lerp(THeadLean.position, THeadDir.position, dt * 10f);
                    }
                    leancharge = 0f;
                    // For 0.5 s after free look ends, the camera eases back to the head at rate
                    // 10. After that, it is snapped to the head's local origin.
                    if (Time.time - lookTime < 0.5f) {
                        if (!XRSettings.enabled) {
                            RotateCamParent(Quaternion.Lerp(CamParent.rotation, Th.rotation, 10 * dt));
                            MoveCamParent(Vector3.Lerp(CamParent.position, Th.position, 10 * dt));
                        }
                        FLookXRot = 0f;
                        FLookYRot = 0f;
                        FLookPos = 0f;
                    } else {
                        if (!XRSettings.enabled) {
                            CamParent.localEulerAngles = Vector3.zero;
                            CamParent.localPosition = Vector3.zero;
                        }

                        FLookXRot = 0f;
                        FLookYRot = 0f;
                        FLookPos = 0f;
                    }
                }
                // On a ladder, `GetDir` is skipped and `LadderMove` replaces normal movement.
                if (ladder) {
                    GetM();
                    LadderMove();
                } else {
                    GetDir();
                    GetM();
                    Move();
                }
            }
            if (standLean) {
                // Stand lean limits the head to `FleanDist` around the average of the stand, prone
                // and current head positions (×0.3333 ≈ ÷3). Seated lean limits it around the
                // stand position instead. Example: `FleanDist` 0.3 keeps the head within 0.3 units
                // of that center.
                Vector3 leanCenter = (TStandHeadPos.position + TProneHeadPos.position + THeadDir.position) * 0.3333f;
                THeadLean.position = leanCenter + Vector3.ClampMagnitude(THeadLean.position - leanCenter, FleanDist);
            } else {
                if (Bsitting) {
                    THeadLean.position = TStandHeadPos.position + Vector3.ClampMagnitude(THeadLean.position - TStandHeadPos.position, FleanDist);
                }
            }
            SetAllCamFov();

            Boolsfalse();
            InventoryStuff();
            LookPointCalc();

            // `mountSlot` stays null unless a held part finds a slot this frame; it is used by the
            // mount step below.
            partslotscript mountSlot = null;
            if (pickedUp) {
                if (pickedUp.part != null) {
                    mountSlot = pickedUp.part.Scan();
                }
                if (pickedUp.tank != null) {
                    if (!pickedUp.tank.noFillThis) {
                        // Caps are searched in a sphere around the look point on the tank layer,
                        // then bubble-sorted so the cap nearest the player comes first.
                        Collider[] c = Physics.OverlapSphere(lookPoint, mainscript.M.defTankRadius, (int)mainscript.M.tankLayer);
                        for (int i = 0; i < c.Length; i++) {
                            for (int j = 1; j < c.Length - i; j++) {
                                if ((c[j].transform.position - transform.position).sqrMagnitude < (c[j - 1].transform.position - transform.position).sqrMagnitude) {
                                    Collider temp = c[j];
                                    c[j] = c[j - 1];
                                    c[j - 1] = temp;
                                }
                            }
                        }
                        // The first cap with an open valve on a different fillable tank is
                        // selected. It sets the fill prompt and marks LMB as used, so the fill has
                        // priority over other LMB actions.
                        foreach (Collider col in c) {
                            tankcapscript cap = col.GetComponent<tankcapscript>();
                            if (cap != null) {
                                if (!cap.Tank.noFillThis) {
                                    if (cap.valve > 0f) {
                                        if (cap.Tank != pickedUp.tank) {
                                            LMB = ls.l.g(ls.w.fill);
                                            selectedCap = cap;
                                            drank = true;
                                            noLMBUse = true;
                                            BLMB = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            } else {
                // With empty hands, releasing the remove key takes off the first worn edible item
                // if there is one, otherwise the first worn item.
                if (input.removesunglassesUp) {
                    bool breakAtHead = false;
                    for (int i = 0; i < weared.Length; i++) {
                        if (weared[i] != null) {
                            if (weared[i].edible != null) {
                                TakeOff(i);
                                breakAtHead = true;
                                break;
                            }
                        }
                    }
                    if (!breakAtHead) {
                        for (int i = 0; i < weared.Length; i++) {
                            if (weared[i] != null) {
                                TakeOff(i);
                                break;
                            }
                        }
                    }
                }
            }

            RayStuff();

            // `pressedUseuse` is dropped as soon as nothing is being rotated.
            if (rotatings == null) {
                pressedUseuse = null;
            }

            if (pushgripping) {
                // While push-gripping, the nearest hand follows the grip point (`HT` when set),
                // and the joint is connected to the car's rigidbody if it has none yet.
                if (pushgrip != null) {
                    if (pushgrip.HT == null) {
                        MoveNearestHand(pushgrip.transform);
                    } else {
                        MoveNearestHand(pushgrip.HT);
                    }
                    if (pushGripJoint.connectedBody == null) {
                        if (pushgrip.car.RB != null) {
                            pushGripJoint.connectedBody = pushgrip.car.RB;
                        }
                    }
                    // `pushGripDistance` is compared with a squared distance, so it is a squared
                    // length. Beyond it, gripping stops; within it, steering is forwarded and the
                    // player turns with the car.
                    if ((transform.position - pushgrip.transform.position).sqrMagnitude > pushGripDistance) {
                        StopPushGripping();
                    } else {
                        pushgrip.steerValue = input.steer;
                        transform.Rotate(transform.up, pushgrip.GetRot(), Space.World);
                        // A push press ends gripping unless `pushgripnow` is set. That flag is
                        // cleared on any frame without a push press.
                        if (input.pushDown) {
                            if (!pushgripnow) {
                                StopPushGripping();
                            }
                        } else {
                            pushgripnow = false;
                        }
                    }

                }

            }

            if (!input.use && !input.lmb) {
                // The list of usables already turned by sliding is emptied once both use and LMB
                // are up, so the next press can turn them again.
                if (alreadySlideTurnedUsables.Count > 0) {
                    alreadySlideTurnedUsables.Clear();
                }
            }

            if (pickedUp != null) {
                if (mountSlot != null) {
                    if (!BnowPickedUp) {
                        // A held part is mounted only if it was not picked up this press and no
                        // throw is charging, meaning the throw force is below its minimum.
                        if (throwForce < minThrowForce) {
                            MountFunc(mountSlot);
                        }
                    }
                }
            }
            if (pickedUp != null) {
                if (selectedCap != null) {
                    if (pickedUp.tank != null) {
                        // Drink or fill with the cap chosen above. `canDrink` is then cleared, so
                        // it must be raised again on each frame before this point.
                        DrinkFill(pickedUp.tank, selectedCap, canDrink);
                    }
                }
            }

            canDrink = false;

            // Releasing pickup drops the item, unless it is attached or a tube is in use.
            // `releasedF` must be true, which the throw charge below clears on a cancelled throw.
            if (Bpickedup && releasedF) {
                if (!BAttach) {
                    if (!canusetube) {
                        if (input.pickupUp) {
                            Drop();
                        }
                    }
                }
            }

            // The selected cap is cleared each frame and chosen again by the next cap search.
            selectedCap = null;
            ReloadStuff();
            if (pickedUp != null || inHandP != null) {
                PickedUpForceAdd();
            } else {
                // With nothing in hand, the weight multipliers return to 1.
                weightM = 1f;
                weightM2 = 1f;
            }
            if (BCanLook) {
                // With free look, the scrub offset is reset and both axes turn the view.
                // Otherwise, a held item with `moveWithRot` turns the view on the axes in
                // `mx`/`my` while RMB is held without MMB.
                if (!scrubbing) {
                    ghostHead.localEulerAngles = Vector3.zero;
                    gRotX = 0f;
                    gRotY = 0f;
                    Look(true, true);
                }
            } else {
                if (pickedUp != null) {
                    if (pickedUp.moveWithRot) {
                        if (mx || my) {
                            if (input.rmb && !input.mmb && !scrubbing) {
                                ghostHead.localEulerAngles = Vector3.zero;
                                gRotX = 0f;
                                gRotY = 0f;

                                Look(mx, my);
                            }
                        }
                    }
                }
            }
            if (BCanLook || pressedScrubbingTime > pressedLeanTime) {

                if (scrubbing) {
                    // The scrub offset is clamped to its limits. When either axis reaches its
                    // limit, `Look` also turns the view, so scrubbing pushes the view at the
                    // edges. Exact equality holds because `Clamp` returns the limit value itself.
                    gRotX = Mathf.Clamp(gRotX - LOOKY, -scrubLimitY, scrubLimitY);
                    gRotY = Mathf.Clamp(gRotY + LOOKX, -scrubLimitX, scrubLimitX);
                    if (BCanLook) {
                        ghostHead.localEulerAngles = new Vector3(gRotX, gRotY, 0f);
                    } else {
                        ghostHead.rotation = Cam.transform.rotation;
                    }
                    if (gRotX == scrubLimitY || gRotX == -scrubLimitY || gRotY == -scrubLimitX || gRotY == scrubLimitX) {
                        Look(true, true);
                    }
                }
            }


            if (Bduck) {
                // The control duck holds the body at `ctrlDuckValue`: it snaps down if above, and
                // rises only as far as `CanStandUp` allows if below.
                if (lastDucked) {
                    if (duckValue > ctrlDuckValue) {
                        duckValue = ctrlDuckValue;
                    } else {
                        duckValue = Mathf.Clamp(duckValue + CanStandUp(ctrlDuckValue - duckValue), 0f, 1f);
                    }
                }
            }

            if (Bsitting) {
                THeadDir.position = THeadBob.position;
            } else {
                // The head lies between the prone and stand positions by `duckValue`; for example,
                // 0.5 is halfway.
                THeadDir.position = Vector3.Lerp(TProneHeadPos.position, TStandHeadPos.position, duckValue);
                if (CanDuck()) {
                    if (rotatings == null || (rotatings != null && !rotatings.slideAble)) {
                        // Scrolling down ducks freely, while scrolling up rises only by what
                        // `CanStandUp` allows. Both stop auto-getup and control ducking. This is
                        // skipped while a slidable object is being rotated.
                        if (scroll < 0f) {
                            lastDucked = false;
                            getup = false;
                            duckValue = Mathf.Clamp(duckValue + scroll * duckSens, 0f, 1f);
                        } else {
                            if (scroll > 0f) {
                                lastDucked = false;
                                getup = false;
                                duckValue = Mathf.Clamp(duckValue + CanStandUp(scroll * duckSens), 0f, 1f);
                            }
                        }
                    }
                }
                if (getup) {
                    if (!spaceDuck) {
                        // Auto-getup rises at `FduckLerp` per second, limited by head room, unless
                        // `spaceDuck` is set.
                        duckValue = Mathf.Clamp(duckValue + CanStandUp(dt * FduckLerp), 0f, 1f);
                    }
                }
            }
            // Foot collider 2 exists only above the control duck height. The body capsule spans
            // from the head to the prone point, and both radii grow with `duckValue` from minimum
            // to maximum.
            Feet2.gameObject.SetActive(duckValue > ctrlDuckValue);
            Feet2.radius = Mathf.Lerp(minBodyRadius, maxBodyRadius, duckValue);
            CBody.transform.position = (THeadDir.position + TProneHeadPos.position) * 0.5f;
            CBody.height = Vector3.Distance(THeadDir.position, TProneHeadPos.position);
            CBody.radius = Mathf.Lerp(minBodyRadius, maxBodyRadius, duckValue);
            piss.transform.position = (THeadDir.position + TProneHeadPos.position) * 0.5f;

            // A step sound plays on both landing and leaving the ground, scaled by `duckValue`
            // plus 0.15 when running.
            if ((!lastGrounded && grounded.sensed) || (lastGrounded && !grounded.sensed)) {
                if (!Bsitting) {
                    stepScript.Step(duckValue + (input.run ? 0.15f : 0f));
                }
            }

            if (input.pickup && !otherView() && M.crsrLocked && !BAttach) {
                if (Bpickedup && releasedF) {
                    // Holding pickup with an item charges the throw at `throwForceGain` per second
                    // up to 1, then it drains. Draining to the minimum clears `releasedF`, which
                    // cancels the throw and prevents a drop. Example: a gain of 2 reaches full
                    // force in 0.5 s.
                    if (!throwForceReachedMax) {
                        throwForce += throwForceGain * dt;
                    } else {
                        throwForce -= throwForceGain * dt;
                        if (throwForce <= minThrowForce) {
                            releasedF = false;
                        }
                    }
                    if (throwForce >= 1f) {
                        throwForceReachedMax = true;
                    }
                }
            } else {
                throwForceReachedMax = false;
                releasedF = true;
            }

            // An item in hand takes priority over a picked-up one for the unload prompt.
            pickupable pick = inHandP;
            if (pick == null) pick = pickedUp;

            if (pick != null) {
                weaponscript w = pick.weapon;
                // Unload is offered only when no other prompt or action owns the use key and the
                // weapon takes magazines and has one. A tap shorter than the hold time unloads it.
                if (w != null && !BcanUse && !canRotate && w.ammo.isMag && !BcanTune && !BcanTurn && !canGetOut && !BCanSit && !sat && !used && w.hasMag) {
                    BcanE = true;
                    E = ls.l.g(ls.w.unload);
                    if (input.useUp && (Time.time - pressedUse) < mainscript.holdButtonTime) {
                        Unload(null, w);
                    }
                }
            }

            // Stored after the step check, so the next frame can detect the next transition.
            lastGrounded = grounded.sensed;

            if (XRSettings.enabled) {
                if (!otherView()) {
                    // In VR first person, the head copies the headset. The hand target then
                    // follows the head in all VR views.
                    Th.position = mainCam.transform.position;
                    Th.rotation = mainCam.transform.rotation;
                }
                anim.HHTarget.position = Th.position;
                anim.HHTarget.rotation = Th.rotation;
            }

            if (!input.pickup) {
                BnowPickedUp = false;
            }
            if (input.leanDown) {
                pressedLeanTime = t;
            }
            lastScrubbing = scrubbing;
            if (input.reloadDown) {
                pressedReload = Time.time;
            }
            // Releasing recenter re-enables both grip and recenter for the next press.
            if (input.recenterUp) {
                BcanRightHandGrip = true;
                BcanRecenter = true;
            }
            // Releasing use allows sitting and using again.
            if (!input.use) {
                sat = false;
                used = false;
            }

            // The exhale puff stays off while smoking, holding smoke or holding LMB. Afterwards,
            // its rate is the charge (capped at 1) times the maximum rate, and it drains twice as
            // fast as it charged. Example: charge 1 with speed 0.5 empties in 1 s as the rate
            // falls.
            if (isSmoking || input.smoke || input.lmb) {
                smokeParticleEmission.enabled = false;
            } else {
                if (smokeCharged > 0f) {
                    smokeParticleEmission.enabled = true;
                    if (smokeCharged > 1f) {
                        smokeCharged = 1f;
                    }
                    smokeParticleEmission.rateOverTime = smokeCharged * maxSmokeParticleRate;
                    smokeCharged -= Time.deltaTime * smokeParticleChargeSpeed * 2f;
                } else {
                    smokeParticleEmission.enabled = false;
                }
            }

            if (!input.mount) {
                // `nowMounted` stays set until mount is released, so holding the key mounts only
                // once.
                nowMounted = false;
            }

            if (!Bbinoculars) {
                // Without binoculars, the worn renderer's parent list is cleared.
                if (wearedRenderer.parentScript.Count > 0) {
                    wearedRenderer.parentScript.Clear();
                }
            }
        } else {
            // Without control, a seated head outside VR is snapped to the bob position, and zoom
            // and FOV are still updated unless the player is sleeping.
            if (Bsitting && !XRSettings.enabled) {
                Th.position = THeadDir.position = THeadBob.position;
            }
            if (!M.sleeping) {
                if (input.zoom || (pickedUp == null && input.rmb)) {
                    zooming = true;
                }
                FmFovZoom = zooming ? Mathf.Lerp(FmFovZoom, 0.4f, dt * 10f) : Mathf.Lerp(FmFovZoom, 1f, dt * 20f);
                if (Bdriving || Bsitting) {
                    currentFieldOfView = settingsscript.s.S.FFieldOfViewCar * FmFovZoom;
                } else {
                    currentFieldOfView = settingsscript.s.S.FFieldOfViewFoot * FmFovZoom;
                }
            }
        }
    }
}
