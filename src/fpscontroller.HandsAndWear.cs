/*
 * Picks per-frame inverse-kinematics targets for both hands and both legs, eases the animator's
 * targets toward them, and also handles reload and drain input, rate-limited position sync, and
 * putting on or taking off wearable items. UpdHandPos chooses a target transform for each limb in
 * priority order: first the held item or the sitting, driving or default pose, then a picked-up
 * object, then short timed overrides. Those overrides are armed by MovedUsingHandObj,
 * MovedRightHandObj, MoveNearestHand and MoveNearestLeg, which set timers that UpdHandPos counts
 * down by dt. When a limb's chosen transform changes, it starts an unlock window, and
 * UpdVHandLegTargets then either snaps or lerps the animator targets. Wear and TakeOff keep the
 * weared slot array and the wearedRenderer list in step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class fpscontroller : MonoBehaviour {
    
    private List<usablescript> alreadySlideTurnedUsables = new List<usablescript>();
    public List<sensclass> sensList = new List<sensclass>();
    /// <summary>
    /// Wraps one spawned sensor object: its sens component, transform and GameObject, plus F, its
    /// fraction i/num along a vertical column. The constructor places the object i/num of the way
    /// up pDist above pTStart and then parents it there, so it keeps that world position. For
    /// example, with num=4, i=1 and pDist=2, F becomes 0.25 and the object sits 0.5 above the
    /// start.
    /// </summary>
    public class sensclass {
        public sens S;
        public Transform T;
        public GameObject G;
        public float F;
        public sensclass(GameObject pG, float pDist, int num, int i, Transform pTStart) {
            G = pG;
            S = pG.GetComponent<sens>();
            T = pG.transform;
            F = 1f / num * i;
            T.position = pTStart.position + Vector3.up * (pDist / num * i);
            T.parent = pTStart;
        }
    }
    private float border = 0.8f;

    [HideInInspector]
    public List<mainscript.fluidenum> drinkFilter = new List<mainscript.fluidenum>(2);
    
/// <summary>
/// Runs once per frame. Each limb gets a position (VxxP), a rotation (VxxR) and the transform it
/// came from (VCurrentxxT). Later blocks overwrite earlier ones, so their order sets the priority:
/// held item or pose, then picked-up object, then legs, then the using-hand, right-hand and
/// nearest-hand timers, then pointing. The position and rotation are copied as values, so later
/// changes to the source transform in this call do not reach them.
/// </summary>
public void UpdHandPos() {
    // The right hand goes to the held item's grip, or to RH with the snap rotation offset. The
    // left hand joins only when the item is two-handed or heavier than onehandLimit; if the item
    // has no left grip, both hands share RH.
    if (inHandP != null) {
        if (inHandP.RightHandPos) {
            VRHP = inHandP.RightHandPos.position;
            VRHR = inHandP.RightHandPos.rotation;
            VCurrentRHT = inHandP.RightHandPos;
        }
        else {
            VRHP = RH.position;
            VRHR = RH.rotation * Quaternion.Euler(RHRotSnapHand);
            VCurrentRHT = RH;
        }
        if (inHandP.doubleHand || inHandP.mass.Mass() > onehandLimit) {
            if (inHandP.LeftHandPos) {
                VLHP = inHandP.LeftHandPos.position;
                VLHR = inHandP.LeftHandPos.rotation;
                VCurrentLHT = inHandP.LeftHandPos;
            } else {
                VLHP = RH.position;
                VLHR = RH.rotation * Quaternion.Euler(RHRotSnapHand);
                VCurrentLHT = RH;
            }
        }
    } else if (Bsitting) {
        if (useOverrideSitPose) {
            VRHP = RHSitPose[overrideSitposeIndex].position;
            VRHR = RHSitPose[overrideSitposeIndex].rotation;
            VCurrentRHT = RHSitPose[overrideSitposeIndex];
        }else if (Car && Car.RHDrivePos && Bdriving) {
            VRHP = Car.RHDrivePos.position;
            VRHR = Car.RHDrivePos.rotation;
            VCurrentRHT = Car.RHDrivePos;
        }else if (seat.RHpos) {
            VRHP = seat.RHpos.position;
            VRHR = seat.RHpos.rotation;
            VCurrentRHT = seat.RHpos;
        }
        else {
            VRHP = RHSitPose[seat.defPose].position;
            VRHR = RHSitPose[seat.defPose].rotation;
            VCurrentRHT = RHSitPose[seat.defPose];
        }
    } else {
        VRHP = defRHPos.position;
        VRHR = defRHPos.rotation;
        VCurrentRHT = defRHPos;
    }



    // With nothing in hand, the picked-up object takes the right hand, and the left hand follows
    // only for two-handed or heavy objects. When an item is already held, the picked-up object
    // takes the left hand instead, replacing the left target chosen above.
    if (pickedUp!= null) {
        if (!inHandP) {
            if (pickedUp.RightHandPos) {
                VRHP = pickedUp.RightHandPos.position;
                VRHR = pickedUp.RightHandPos.rotation;
                VCurrentRHT = pickedUp.RightHandPos;
            } else {
                VRHP = pickedUpPoint.position;
                VRHR = pickedUpPoint.rotation;
                VCurrentRHT = pickedUpPoint;
            }
            if (pickedUp.doubleHand || pickedUp.mass.Mass() > onehandLimit) {
                if (!pickedUp.LeftHandPos) {
                    // Without a left grip, the left hand takes its position from the pickup parent
                    // but its rotation from the pickup point.
                    VLHP = TpickedUpParent.position;
                    VLHR = pickedUpPoint.rotation;
                    VCurrentLHT = pickedUpPoint;
                } else {
                    VLHP = pickedUp.LeftHandPos.position;
                    VLHR = pickedUp.LeftHandPos.rotation;
                    VCurrentLHT = pickedUp.LeftHandPos;
                }
            } else if (Bsitting) {
                if (useOverrideSitPose) {
                    VLHP = LHSitPose[overrideSitposeIndex].position;
                    VLHR = LHSitPose[overrideSitposeIndex].rotation;
                    VCurrentLHT = LHSitPose[overrideSitposeIndex];
                }else if (Car && Car.LHDrivePos && Bdriving) {
                    VLHP = Car.LHDrivePos.position;
                    VLHR = Car.LHDrivePos.rotation;
                    VCurrentLHT = Car.LHDrivePos;
                }else if (seat.LHpos) {
                    VLHP = seat.LHpos.position;
                    VLHR = seat.LHpos.rotation;
                    VCurrentLHT = seat.LHpos;
                }
                else {
                    VLHP = LHSitPose[seat.defPose].position;
                    VLHR = LHSitPose[seat.defPose].rotation;
                    VCurrentLHT = LHSitPose[seat.defPose];
                }
            } else {
                VLHP = defLHPos.position;
                VLHR = defLHPos.rotation;
                VCurrentLHT = defLHPos;
            }

        } else {
            if (!pickedUp.LeftHandPos) {
                VLHP = pickedUpPoint.position;
                VLHR = pickedUpPoint.rotation;
                VCurrentLHT = pickedUpPoint;
            } else {
                VLHP = pickedUp.LeftHandPos.position;
                VLHR = pickedUp.LeftHandPos.rotation;
                VCurrentLHT = pickedUp.LeftHandPos;
            }
        }
    }else if (Bsitting) {
        if (useOverrideSitPose) {
            VLHP = LHSitPose[overrideSitposeIndex].position;
            VLHR = LHSitPose[overrideSitposeIndex].rotation;
            VCurrentLHT = LHSitPose[overrideSitposeIndex];
        }
        else if (Car && Car.LHDrivePos && Bdriving) {
            VLHP = Car.LHDrivePos.position; 
            VLHR = Car.LHDrivePos.rotation;
            VCurrentLHT = Car.LHDrivePos;
        }else if (seat.LHpos) {
            VLHP = seat.LHpos.position; 
            VLHR = seat.LHpos.rotation;
            VCurrentLHT = seat.LHpos;
        }
        else {
            VLHP = LHSitPose[seat.defPose].position; 
            VLHR =  LHSitPose[seat.defPose].rotation;
            VCurrentLHT = LHSitPose[seat.defPose];
        }
    }else if (!inHandP || (inHandP && !inHandP.doubleHand && inHandP.mass.Mass() <= onehandLimit)) {
        VLHP = defLHPos.position;
        VLHR = defLHPos.rotation;
        VCurrentLHT = defLHPos;
    }

        
    // Legs follow the same sitting priority as the hands, and standing uses the default leg
    // transforms, which MoveLegsWalk animates.
    if (Bsitting) {
        if (useOverrideSitPose) {
            VLLP = LLSitPose[overrideSitposeIndex].position;
            VLLR = LLSitPose[overrideSitposeIndex].rotation;
            VCurrentLLT = LLSitPose[overrideSitposeIndex];
            VRLP = RLSitPose[overrideSitposeIndex].position;
            VRLR = RLSitPose[overrideSitposeIndex].rotation;
            VCurrentRLT = RLSitPose[overrideSitposeIndex];
        }
        else if (Car && Bdriving) {
            if (Car.LLDrivePos) {
                VLLP = Car.LLDrivePos.position; 
                VLLR = Car.LLDrivePos.rotation;
                VCurrentLLT = Car.LLDrivePos;
            }

            if (Car.RLDrivePos) {
                VRLP = Car.RLDrivePos.position;
                VRLR = Car.RLDrivePos.rotation;
                VCurrentRLT = Car.RLDrivePos;
            }

        } else {
            if (seat.LLpos) {
                VLLP = seat.LLpos.position; 
                VLLR = seat.LLpos.rotation;
                VCurrentLLT = seat.LLpos;
            }
            else {
                VLLP = LLSitPose[seat.defPose].position; 
                VLLR =  LLSitPose[seat.defPose].rotation;
                VCurrentLLT = LLSitPose[seat.defPose];
            }
            
            if (seat.RLpos) {
                VRLP = seat.RLpos.position; 
                VRLR = seat.RLpos.rotation;
                VCurrentRLT = seat.RLpos;
            }
            else {
                VRLP = RLSitPose[seat.defPose].position; 
                VRLR =  RLSitPose[seat.defPose].rotation;
                VCurrentRLT = RLSitPose[seat.defPose];
            }
        }

        
    } else {
        VLLP = defLLPos.position; 
        VLLR = defLLPos.rotation;
        VRLP = defRLPos.position;
        VRLR = defRLPos.rotation;
        VCurrentLLT = defLLPos;
        VCurrentRLT = defRLPos;
    }

    // Counts down v, which MovedUsingHandObj arms, and sends a hand to usingHand while it runs.
    // Flags on the selected usable choose the hand. rightHand uses the right hand if both hands
    // are empty, else the left. leftHand always uses the left. Otherwise the nearer hand is used
    // (squared distances taken when the timer was armed), falling back to the left when the right
    // is busy.
    if (v>0) {
        v -= dt;
        if (selectedU) {
            if (selectedU.rightHand) {
                if (!inHandP && !pickedUp) {
                    VRHP = usingHand.position;
                    VRHR = usingHand.rotation;
                    VCurrentRHT = usingHand;
                } else {
                    VLHP = usingHand.position;
                    VLHR = usingHand.rotation;
                    VCurrentLHT = usingHand;
                }
            } else if (selectedU.leftHand) {
                VLHP = usingHand.position;
                VLHR = usingHand.rotation;
                VCurrentLHT = usingHand;
            } else if (selectedU.notNearestHand) {
                if (distLH < distRH) {
                    if (!inHandP && !pickedUp) {
                        VRHP = usingHand.position;
                        VRHR = usingHand.rotation;
                        VCurrentLHT = usingHand;
                    } else {
                        VLHP = usingHand.position;
                        VLHR = usingHand.rotation;
                        VCurrentLHT = usingHand;
                    }
                }
                else {
                    VLHP = usingHand.position;
                    VLHR = usingHand.rotation;
                    VCurrentLHT = usingHand;
                }
            } else if (distLH < distRH) {
                VLHP = usingHand.position;
                VLHR = usingHand.rotation;
                VCurrentLHT = usingHand;
            }  else if (!inHandP && !pickedUp) {
                VRHP = usingHand.position;
                VRHR = usingHand.rotation;
                VCurrentRHT = usingHand;
            } else {
                VLHP = usingHand.position;
                VLHR = usingHand.rotation;
                VCurrentRHT = usingHand;
            }
        }
        else if (!inHandP && !pickedUp) {
            VRHP = usingHand.position; 
            VRHR = usingHand.rotation;
            VCurrentRHT = usingHand;
        } else {
            VLHP = usingHand.position;
            VLHR = usingHand.rotation;
            VCurrentLHT = usingHand;
        }
    }else {            
        usingHand.position= defRHPos.position; 
        usingHand.rotation = defRHPos.rotation;
        VCurrentRHT = defRHPos;
    }
    // Only the right hand's position follows RHPos; its rotation stays as chosen above.
    if (vR > 0) {
        vR -= dt;
        VRHP = RHPos;
    }

    // Moves whichever hand was nearer when MoveNearestHand was called. Ties go to the right hand.
    if (VmovedNearestHand > 0) {
        VmovedNearestHand -= dt;
        if (distLH < distRH){
            VLHP = movedNearestHandTransform.position;
            VLHR = movedNearestHandTransform.rotation;
            VCurrentLHT = movedNearestHandTransform;
        }
        else {
            VRHP = movedNearestHandTransform.position;
            VRHR = movedNearestHandTransform.rotation;
            VCurrentRHT = movedNearestHandTransform;
        }
    }

    // duckValue blends from the crouched pose (0) to the standing pose (1); at 0.5 the root and
    // default hand poses sit halfway. Targets copied above already hold the previous values, so
    // this change shows up in the next frame.
    CharacterRoot.position = Vector3.Lerp(CharacterDuckPos.position, CharacterStandPos.position, duckValue);
    defLHPos.position= Vector3.Lerp(defLHPosDuck.position, defLHPosStand.position, duckValue);
    defRHPos.position = Vector3.Lerp(defRHPosDuck.position, defRHPosStand.position, duckValue);
    defLHPos.rotation = Quaternion.Lerp(defLHPosDuck.rotation, defLHPosStand.rotation, duckValue);
    defRHPos.rotation = Quaternion.Lerp(defRHPosDuck.rotation, defRHPosStand.rotation, duckValue);

    // Updates the default leg transforms after the leg targets were copied, so walking poses also
    // take effect one frame later.
    MoveLegsWalk();

    if (VmovedNearestLeg > 0) {
        VmovedNearestLeg -= dt;
        if (distLL < distRL) {
            VLLP = movedNearestLegTransform.position;
            VLLR = movedNearestLegTransform.rotation;
            VCurrentLLT = movedNearestLegTransform;
        }
        else {
            VRLP = movedNearestLegTransform.position;
            VRLR = movedNearestLegTransform.rotation;
            VCurrentRLT = movedNearestLegTransform;
        }
    }

    // Pointing is done by the left hand when anything is held or picked up, so the holding hand is
    // not pulled away.
    if (pointingValue > 0) {
        Mutat(inHandP || pickedUp);
    }
    
    // A change of target transform resets that limb's timer to VMoveLockTime. While a timer runs
    // the limb is unlocked and eases toward its target; once it expires the limb locks and snaps
    // to it each frame. For example, switching from the default pose to a seat grip eases for 0.5
    // s, then follows the grip exactly.
    if (VLastLHT != VCurrentLHT) {
        VMoveLHValue = VMoveLockTime;
    }

    VLastLHT = VCurrentLHT;
    
    if (VLastRHT != VCurrentRHT) {
        VMoveRHValue = VMoveLockTime;
    }
    
    VLastRHT = VCurrentRHT;

    if (VLastLLT != VCurrentLLT) {
        VMoveLLValue = VMoveLockTime;
    }
    
    VLastLLT = VCurrentLLT;
    
    if (VLastRLT != VCurrentRLT) {
        VMoveRLValue = VMoveLockTime;
    }
    
    VLastRLT = VCurrentRLT;

    if (VMoveLHValue > 0) {
        VMoveLHValue -= dt;
        VLHLocked = false;
    } else {
        VLHLocked = true;
    }
    
    if (VMoveRHValue > 0) {
        VMoveRHValue -= dt;
        VRHLocked = false;
    } else {
        VRHLocked = true;
    }

    UpdVHandLegTargets();
}

    private float rightHandLerp = 20f;
    private float rightHandTime = 1f;

    /// <summary>
    /// Blends the chosen hand toward pointAt by pointingValue as the lerp factor: 0 keeps the
    /// current target and 1 lands on pointAt. The rotation jumps straight to pointAt's rotation.
    /// </summary>
    void Mutat(bool left) {
        if (left) {
            VLHP = Vector3.Lerp(VLHP, pointAt.position, pointingValue);
            VLHR = pointAt.rotation;
            VCurrentLHT = pointAt;
        }
        else {
            VRHP = Vector3.Lerp(VRHP, pointAt.position, pointingValue);
            VRHR = pointAt.rotation;
            VCurrentRHT = pointAt;
        }
    }

    /// <summary>
    /// Locked limbs copy their target exactly. Unlocked limbs close dt*speed of the remaining gap
    /// each frame; with dt=0.016 and speed 20 that is 0.32 of it. If dt*speed reaches 1, Lerp
    /// clamps and the limb snaps.
    /// </summary>
    void UpdVHandLegTargets() {
        if (VLHLocked) {
            anim.LHTarget.position =VLHP;
            anim.LHTarget.rotation =VLHR;
        } else {
            anim.LHTarget.position = Vector3.Lerp(anim.LHTarget.position   , VLHP, dt * VLerpSpeedHand);
            anim.LHTarget.rotation = Quaternion.Lerp(anim.LHTarget.rotation, VLHR, dt * VLerpSpeedHand);
        }

        if (VRHLocked) {
            anim.RHTarget.position =VRHP;
            anim.RHTarget.rotation =VRHR;
        } else {
            anim.RHTarget.position = Vector3.Lerp(anim.RHTarget.position   , VRHP, dt * VLerpSpeedHand);
            anim.RHTarget.rotation = Quaternion.Lerp(anim.RHTarget.rotation, VRHR, dt * VLerpSpeedHand);
        }

        if (VLLLocked) {
            anim.LLTarget.position =VLLP;
            anim.LLTarget.rotation =VLLR;
        } else {
            anim.LLTarget.position = Vector3.Lerp(anim.LLTarget.position   , VLLP, dt * VLerpSpeedLeg);
            anim.LLTarget.rotation = Quaternion.Lerp(anim.LLTarget.rotation, VLLR, dt * VLerpSpeedLeg);
        }

        if (VRLLocked) {
            anim.RLTarget.position =VRLP;
            anim.RLTarget.rotation =VRLR;
        } else {
            anim.RLTarget.position = Vector3.Lerp(anim.RLTarget.position   , VRLP, dt * VLerpSpeedLeg);
            anim.RLTarget.rotation = Quaternion.Lerp(anim.RLTarget.rotation, VRLR, dt * VLerpSpeedLeg);
        }
    }

    

    private float VLerpSpeedHand = 20f;
    private float VLerpSpeedLeg = 20f;
    /// <summary>
    /// VMoveLockTime is the easing window after a limb's target transform changes, and
    /// handSnapDelay is the default length of the override timers.
    /// </summary>
    private float VMoveLockTime = 0.5f;
    private float handSnapDelay = 0.25f;


    /// <summary>
    /// Arms the using-hand timer and parents usingHand to the usable's handTarget, else its TDoor,
    /// else _parent, so the hand follows a moving object. It faces the camera's rotation. Squared
    /// distances from the current animator hand targets are enough to compare, and UpdHandPos uses
    /// them to pick the nearer hand.
    /// </summary>
    public void MovedUsingHandObj(Vector3 _pos, Vector3 _forward, Transform _parent, usablescript _u) {
        v = handSnapDelay;
        if (_u != null && (_u.handTarget!=null || _u.TDoor!=null)) {
            if (_u.handTarget==null) {
                usingHand.parent=_u.TDoor; 
            } else {
                usingHand.parent=_u.handTarget;
            }
        } else {
            usingHand.parent = _parent;
        }

        usingHand.position= _pos;
        usingHand.rotation = Cam.transform.rotation;
        selectedU = _u;
        distLH = (anim.LHTarget.position - usingHand.position).sqrMagnitude;
        distRH = (anim.RHTarget.position - usingHand.position).sqrMagnitude;
    }
    
    /// <summary>
    /// Only restarts the timer, so the previous usingHand placement and selectedU stay in use.
    /// </summary>
    public void MovedUsingHandObj() {
        v = handSnapDelay;
    }
    
    /// <summary>
    /// Arms the right-hand timer; UpdHandPos overrides only the right hand's position with _pos.
    /// </summary>
    public void MovedRightHandObj(Vector3 _pos) {
        vR = handSnapDelay;
        RHPos = _pos;
    }

    /// <summary>
    /// Stores the caller's transform first, because the Vector3 overload reads
    /// movedNearestHandTransform to compute distances when makeTransformnull is false.
    /// </summary>
    public void MoveNearestHand(Transform _pos, float _delay) {
        movedNearestHandTransform = _pos;
        MoveNearestHand(movedNearestHandTransform.position, _delay);
    }

    public void MoveNearestHand(Vector3 _pos, bool makeTransformnull = false) {
        MoveNearestHand(_pos, handSnapDelay, makeTransformnull);
    }
    
    /// <summary>
    /// With makeTransformnull, the nearestHand helper transform becomes the target, moved to _pos
    /// with CamParent's rotation. Without it, the override uses whatever transform was stored last,
    /// which must not be null here.
    /// </summary>
    public void MoveNearestHand(Vector3 _pos, float _delay, bool makeTransformnull = false) {
        if (makeTransformnull) {
            movedNearestHandTransform = null;
            movedNearestHandTransform = nearestHand;
            movedNearestHandTransform.position = _pos;
            movedNearestHandTransform.rotation = CamParent.rotation;
        }
        VmovedNearestHand = _delay;
        distLH = (anim.LHTarget.position - movedNearestHandTransform.position).sqrMagnitude;
        distRH = (anim.RHTarget.position - movedNearestHandTransform.position).sqrMagnitude;
    }

    public void MoveNearestHand(Transform _pos) {
        MoveNearestHand(_pos, handSnapDelay);
    }
    
    /// <summary>
    /// Same pattern as MoveNearestHand: the stored transform is what the distance check and
    /// UpdHandPos read.
    /// </summary>
    public void MoveNearestLeg(Transform _pos, float _delay) {
        VmovedNearestLeg = _delay;
        movedNearestLegTransform = _pos;
        MoveNearestLeg(_pos.position, _delay);
    }

    public void MoveNearestLeg(Vector3 _pos, bool makeTransformNull = false) {
        MoveNearestLeg(_pos, handSnapDelay, makeTransformNull);
    }
    
    /// <summary>
    /// With makeTransformNull, the target becomes the nearestLeg helper placed at _pos with
    /// CamParent's rotation.
    /// </summary>
    public void MoveNearestLeg(Vector3 _pos, float _delay, bool makeTransformNull = false) {
        VmovedNearestLeg = _delay;
        if (makeTransformNull) {
            movedNearestLegTransform = nearestLeg;
            movedNearestLegTransform.position = _pos;
            movedNearestLegTransform.rotation = CamParent.rotation;
        }
        distLL = (anim.LLTarget.position - movedNearestLegTransform.position).sqrMagnitude;
        distRL = (anim.RLTarget.position - movedNearestLegTransform.position).sqrMagnitude;
    }

    public void MoveNearestLeg(Transform _pos) {
        MoveNearestLeg(_pos, handSnapDelay);
    }

    /// <summary>
    /// Uses a hand when either hand is closer to _pos than both legs, otherwise a leg. For example,
    /// distLH=1, distLL=4 and distRL=9 choose a hand. The chosen call recomputes its distances from
    /// the helper placed at _pos.
    /// </summary>
    public void MoveNearestLegHand(Vector3 _pos) {
        distLH = (anim.LHTarget.position - _pos).sqrMagnitude;
        distRH = (anim.RHTarget.position - _pos).sqrMagnitude;
        distLL = (anim.LLTarget.position - _pos).sqrMagnitude;
        distRL = (anim.RLTarget.position - _pos).sqrMagnitude;
        if ((distLH < distLL && distLH < distRL) || (distRH < distLL && distRH < distRL)) {
            MoveNearestHand(_pos, true);
        } else {
            MoveNearestLeg(_pos, true);
        }
    }


    /// <summary>
    /// Standing still eases only the default leg positions back to their rest transforms; their
    /// rotations are left as they are. While walking, walkAnimationState is wrapped into 0..1 and
    /// stored back, so the phase persists between frames.
    /// </summary>
    public void MoveLegsWalk() {
        if (!forward && !backward) {
            defRLPos.position = Vector3.Lerp(defRLPos.position, defdefRLPos.position, dt * walkLerp);
            defLLPos.position = Vector3.Lerp(defLLPos.position, defdefLLPos.position, dt * walkLerp);
            return;
        }

        
        while (walkAnimationState > 1) {
            walkAnimationState--;
        }
        while (walkAnimationState < 0) {
            walkAnimationState++;
        }

        // Each leg adds its own phase offset and wraps again, then maps the phase to a waypoint
        // index. With 8 waypoints, a state of 0.3 and an offset of 0.5 give 0.8 and index 6. A
        // phase of exactly 1 gives index 8, which is clamped to 7.
        rightLegWalkLerp = walkAnimationState + RightLegWalkOffset;
        while (rightLegWalkLerp > 1) {
            rightLegWalkLerp--;
        }
        while (rightLegWalkLerp < 0) {
            rightLegWalkLerp++;
        }
        
        legwalkcycleindexright = Mathf.Clamp((int)(rightLegWalkLerp * RightLegWalkWayPoints.Length), 0,
            RightLegWalkWayPoints.Length - 1);
        defRLPos.position = Vector3.Lerp(defRLPos.position, RightLegWalkWayPoints[legwalkcycleindexright].position,
            dt * walkLerp);
        defRLPos.rotation = Quaternion.Lerp(defRLPos.rotation, RightLegWalkWayPoints[legwalkcycleindexright].rotation,
            dt * walkRotLerp);
        

        leftLegWalkLerp = walkAnimationState + LeftLegWalkOffset;
        while (leftLegWalkLerp > 1) {
            leftLegWalkLerp--;
        }
        while (leftLegWalkLerp < 0) {
            leftLegWalkLerp++;
        }
        
        legwalkcycleindexleft = Mathf.Clamp((int)(leftLegWalkLerp * LeftLegWalkWayPoints.Length), 0,
            LeftLegWalkWayPoints.Length - 1);
        defLLPos.position = Vector3.Lerp(defLLPos.position, LeftLegWalkWayPoints[legwalkcycleindexleft].position,
            dt * walkLerp);
        defLLPos.rotation = Quaternion.Lerp(defLLPos.rotation, LeftLegWalkWayPoints[legwalkcycleindexleft].rotation,
            dt * walkRotLerp);
    }

    /// <summary>
    /// Refills from inventory and clears reloading before reading input. Reload handling is skipped
    /// only when the clutch is held while sitting. With nothing in hand, picked-up weapons and
    /// tubes get reload, coil-up and drain prompts. noLMBUse was just cleared, so draining here
    /// depends only on CanDrain, and JustDrain(0) stops it otherwise.
    /// </summary>
    public void ReloadStuff() {
        ReloadFromInventory();
        reloading = false;
        
        if (!inHandP) {
            weaponIcon = null;
            noLMBUse = false;
            if (pickedUp) {
                if (pickedUp.weapon) {
                    if (!input.bclutch || !Bsitting) {
                        if (input.reload)
                            reloading = true;
                        if (pickedUp.weapon.letorhetocso) {
                            canR = true;
                            Mouse = true;
                            R = ls.l.g(pickedUp.weapon.Rtext);
                            if (input.reload) {
                                pickedUp.weapon.Csoletores(LOOKX, LOOKY);
                            }
                        }
                    }
                }
                if (pickedUp.tube) {
                    canR = true;
                    R = ls.l.g(ls.w.coilup);
                    if (input.reload) {
                        pickedUp.tube.CoilingUp();
                    }
                    if (!noLMBUse && pickedUp.tube.CanDrain()) {
                        LMB = ls.l.g(ls.w.drain);
                        BLMB = true;
                        pickedUp.tube.JustDrain(input.lmb ? 1f : 0f);
                    } else {
                        pickedUp.tube.JustDrain(0f);
                    }
                }
            }
        } else {
            // A held item blocks left-click use of picked-up objects. A held ammo item that is not
            // a weapon selects its ammo only while ammoSelected is -1.
            noLMBUse = true;
            usePickedUpStuff(inHandP, true);
            if (!input.bclutch || !Bsitting) {
                if (input.reload)
                    reloading = true;
                if (inHandP.weapon != null && inHandP.weapon.letorhetocso) {
                    canR = true;
                    Mouse = true;
                    R = ls.l.g(inHandP.weapon.Rtext);
                    if (input.reload) {
                        inHandP.weapon.Csoletores(LOOKX, LOOKY);
                    }
                }
            }
            if (inHandP.ammo && !inHandP.weapon && ammoSelected == -1 && !inHandP.ammo.hideLookAtCountInInventory) {
                ammoSelected= inHandP.ammo.GetAmmo();     
            }
        } 

    }

    static float scrubLimitX = 50;
    static float scrubLimitY = 35;
    
    /// <summary>
    /// Uses unscaled time, so pausing or a changed time scale does not alter the send rate. A
    /// syncTime of 0.1 gives at most ten updates per second, each carrying position, Euler angles
    /// and crouch value.
    /// </summary>
    public void SendPos() {
        if (Time.unscaledTime - lastSent >= snTempPlayerSync.syncTime) {
            lastSent = Time.unscaledTime;
            sns.s.SPlayerPosUpd(transform.position, transform.eulerAngles, duckValue);
        }
    }

    /// <summary>
    /// Removes the Rigidbody so the item rides on the body. The wear type, cast to int, indexes
    /// both TWearablePos and weared. With CenterObj, the item is briefly made its child so that
    /// moving CenterObj onto the slot keeps the item's offset. The hierarchy is then restored with
    /// the item under the slot and CenterObj under the item. The item's renderers join
    /// wearedRenderer, and rendering and the sunglasses effect depend on the camera not being in
    /// the other view.
    /// </summary>
    public void Wear(pickupable P) {
        Rigidbody r = P.GetComponent<Rigidbody>();
        if (r) {
            Destroy(r);
        }
        
        P.wear.Wear(true, playerIndex);
        
        if (P.wear.useCenterObj) {
            P.wear.CenterObj.parent = null;
            P.transform.parent = P.wear.CenterObj;
            P.wear.CenterObj.position = TWearablePos[(int)P.wear.tipus].position;
            P.wear.CenterObj.rotation = TWearablePos[(int)P.wear.tipus].rotation;
            P.transform.parent = TWearablePos[(int)P.wear.tipus];
            P.wear.CenterObj.parent = P.transform;
        } else {
            P.transform.parent = TWearablePos[(int)P.wear.tipus];
            P.transform.position = TWearablePos[(int)P.wear.tipus].position;
            P.transform.rotation = TWearablePos[(int)P.wear.tipus].rotation;
        }

        weared[(int)P.wear.tipus] = P;
        if (P.wear.Renderers != null && P.wear.Renderers.Length != 0) {
            foreach (var item in P.wear.Renderers) {
                wearedRenderer.R.Add(item);
            }
        }

        
        wearedRenderer.make = !otherView();
        mainscript.M.PPVSunGlasses.enabled = !otherView() && settingsscript.s.S.BEnableSunGlassesEffects;
    }

    public void TakeOff(int _index) {
        TakeOff(_index, false);
    }
    /// <summary>
    /// _index is a wear slot. The item is released from the wear slot and given a Rigidbody with
    /// continuous dynamic collision so it falls. Its mass is refreshed and its renderers are
    /// removed before it is optionally picked up again. The slot is cleared last because every
    /// earlier line reads through weared[_index].
    /// </summary>
    public void TakeOff(int _index, bool dontPickup) {
        if (weared[_index].wear.tipus == EWearable.Glasses) {
            mainscript.M.PPVSunGlasses.profile = null;
        }
        
        weared[_index].wear.Wear(false, -1);
        weared[_index].transform.parent = null;
        weared[_index].gameObject.AddComponent<Rigidbody>().collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
        weared[_index].mass.Upd();
        
        if (weared[_index].wear.Renderers != null && weared[_index].wear.Renderers.Length != 0) {
            foreach (var item in weared[_index].wear.Renderers) {
                if (wearedRenderer.R.Contains(item)) {
                    wearedRenderer.R.Remove(item);
                }
            }
        }
        wearedRenderer.make = !otherView();

        if (!dontPickup) {
            Pickup(weared[_index], weared[_index].transform.position);
        }
        
        weared[(int)weared[_index].wear.tipus] = null;
    }

    /// <summary>
    /// Returns the angular velocity in rad/s that turns _pickeudp toward _target in one frame at
    /// 90% strength. Angles above 180 are wrapped so the turn takes the short way. An identity
    /// rotation gives an infinite axis and returns zero. For example, 90° with deltaTime 0.02
    /// scales to 81°, which is 1.414 rad and about 70.7 rad/s.
    /// </summary>
    Vector3 ang(Quaternion _pickeudp, Quaternion _target) {
        Quaternion _Q = _target * Quaternion.Inverse(_pickeudp);
        _Q.ToAngleAxis(out float angle, out Vector3 axis);
        if (Single.IsInfinity(axis.x)) {
            return Vector3.zero;
        }

        if (angle > 180f) {
            angle -= 360f;
        }
        angle *= 0.9f * Mathf.Deg2Rad;
        Vector3 angularVelocity = (angle / Time.deltaTime) * axis.normalized;
        return angularVelocity;
    }
}
