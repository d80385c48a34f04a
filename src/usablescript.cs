/*
 * Models one interactive part that can slide along a line or a path, rotate about one or two axes,
 * or step through turn states. Rot and Slide take mouse-style deltas, clamp the stored value, pose
 * the driven transforms, play limit and motion sounds, and send the new state to other players
 * through SyncMulti. Refresh and UpdFromMulti instead set stored values directly and then call Rot
 * or Slide with zero deltas so the transforms match without syncing again. FStart must run before
 * stored values are used, because it mirrors the rotation limits once when veryInvert is set.
 * GetValue reduces the current pose to one number, optionally adding a linked child's value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class usablescript : MonoBehaviour
{
    /// <summary>
    /// Another usable whose GetValue result is added to this one's, with its sign flipped when
    /// invertChildValue is set.
    /// </summary>
    public usablescript childGetValue;
    public bool invertChildValue;
    /// <summary>
    /// Flips GetValue's rotation result to 1 minus the value, or undoes that flip when veryInvert
    /// is also set, and makes a part that neither slides nor rotates report 1 instead of 0.
    /// </summary>
    public bool onlyInvertDoorValue;
    public bool slideWithScrollWithoutUse;
    public moveWindowAnim anim;
    public bool useDontSqueakChanceOverride;
    public float dontSqueakChanceOverride;
    /// <summary>
    /// Sent as the key in SyncMulti when building is null; usableid is always sent alongside it,
    /// and setid must be true for any sync to happen.
    /// </summary>
    public int tosaveid;
    public int usableid;
    public bool setid;
    public Transform handTarget;
    public bool notNearestHand;
    public bool leftHand;
    public bool rightHand;
    public bool relativeRot;
    public bool relativeRot2;
    public Transform MouseT;
    public Transform MouseT2;
    /// <summary>
    /// Scale the volume targets of RotMoveSound and SlideMoveSound; dontSqueakChance is the
    /// probability that a new squeak is skipped unless useDontSqueakChanceOverride supplies another
    /// value.
    /// </summary>
    static float moveSqueakDifModifierRot = 0.1f;
    static float moveSqueakDifModifierSlide = 2.0f;
    static float dontSqueakChance = 0.75f;
    public Vector3 MouseAxis;
    public Vector3 MouseAxis2X;
    public Vector3 MouseAxis2Y;
    public Sprite img;

    float childValue;
    public bool moveSound;
    public AudioSource SSource;
    public AudioClip SMove;

    public bool disable = false;
    public AudioClip startPosStart;
    public AudioClip startPosEnd;
    public AudioClip endPosStart;
    public AudioClip endPosEnd;
    public bool startForce;
    public bool endForce;
    public float force;
    public bool Xforce;
    public bool Yforce;
    public bool Zforce;
    public bool invForce;
    /// <summary>
    /// Read once by FStart, which mirrors both rotation ranges, swaps the start and end clips and
    /// flips invForce.
    /// </summary>
    public bool veryInvert;

    public bool slideAble;
    public bool slideRotationToo;
    public Transform TDoor;
    public Transform TstartPos;
    public Transform TendPos;
    public bool useSlidePathInstead;
    public slidePathClass[] slidePath;
    public float slideSpeed;
    /// <summary>
    /// Kept in 0..1 by Slide; 0 is the start pose and 1 is the end pose or the last path point.
    /// </summary>
    public float slideValue;
    public float lastSlideValue;
    public bool slideX;
    public bool slideY;
    public bool slideZ;

    public bool slideXi;
    public bool slideYi;
    public bool slideZi;

    public Vector3 slideMultiplier;
    
    public string slideText;
    public ls.w slideString;
    public int slideTextInt;

    public buildingscript building;

    /// <summary>
    /// Stores how far an incoming multiplayer slide value is from the current one, used as the
    /// sound strength in UpdFromMulti.
    /// </summary>
    float slideSoundValue;
    float rotSoundValue;
    Transform slidePathStart;
    Transform slidePathEnd;
    float slidePathValue;

    /// <summary>
    /// One point of a multi-point slide; value is where along 0..1 this point sits, and entries are
    /// expected in ascending value order.
    /// </summary>
    [System.Serializable]
    public class slidePathClass
    {
        public Transform T;
        public float value;
    }

    /// <summary>
    /// Scales every volume played here; audioMSlide multiplies slide squeaks too and counts as 1
    /// when left at 0.
    /// </summary>
    public float audioM;
    public float audioMSlide;

    /// <summary>
    /// Each receives the rotation mapped to -1..1 by ConvToInput on every Rot call; the invert
    /// arrays receive the same range reversed.
    /// </summary>
    public inputconnect[] RotInputConnectX;
    public inputconnect[] RotInputConnectY;

    public inputconnect[] RotInputConnectXinvert;
    public inputconnect[] RotInputConnectYinvert;

    public bool rotateAble;
    public string rotateString;
    public ls.w rotateText;
    public int rotateTextInt;

    public bool turnable;
    /// <summary>
    /// States run from 0 to maxTurnState inclusive; UpdTurnState wraps any higher value to 0.
    /// </summary>
    public int maxTurnState;
    public int currentTurnState;
    public List<turnButton> turnButtons;
    public bool slideTurnable;
    public string turnString;
    public ls.w turnText;
    public int turnTextInt;
    public bool turned;
    public UnityEvent turnedEvent;
    public float turnVolume;
    public AudioClip[] turnClips;

    public bool tuneAble;

    public string tuneString;
    public ls.w tuneText;
    public int tuneTextInt;

    public bool tunedUp;
    public bool tunedDown;
    public float tunedFloat;
    public string tuneValue; 

    /// <summary>
    /// A transform that eases toward the pose of states[state]; value starts at 1 after Turned and
    /// falls by speed per second until it reaches 0.
    /// </summary>
    [System.Serializable]
    public class turnButton
    {
        public Transform T;
        public Transform[] states;
        public float speed;

        public float value;

        public int state;

        public void Turned(int _state)
        {
            state = _state;
            value = 1;
        }

        public void Upd(float _dt)
        {
            if (value <= 0)
            {
                return;
            }
            SetTo(value - _dt * speed);
        }

        public void SetTo(float _value)
        {
            value = _value;
            Upd();
        }

        public void Upd()
        {
            // With value 1 the lerp leaves T where it is; as value drops each frame more of the
            // target is mixed in, so T eases toward states[state] and stops moving when Upd(dt)
            // sees value at 0. With speed 2 this takes half a second.
            T.position = Vector3.Lerp(states[state].position, T.position, value);
            T.rotation = Quaternion.Lerp(states[state].rotation, T.rotation, value);
        }
    }

    public bool invX;
    public bool invY;
    public float minX;
    public float maxX;
    public float minY;
    public float maxY;

    /// <summary>
    /// Accumulated rotation in degrees, clamped to minX..maxX and minY..maxY at each Rot call.
    /// </summary>
    public float xRot;
    public float yRot;
    //in case of only 1 rotate around:
    public bool Xto1X;
    /// <summary>
    /// Route xRot or yRot to a local Euler component of RT1 or RT2; when both the X and Y flag are
    /// set for the same component of RT1, and RT1 equals RT2, the two angles are added.
    /// </summary>
    public bool Xto1Y;
    public bool Xto1Z;
    public bool Yto1X;
    public bool Yto1Y;
    public bool Yto1Z;
    public bool Xto2X;
    public bool Xto2Y;
    public bool Xto2Z;
    public bool Yto2X;
    public bool Yto2Y;
    public bool Yto2Z;
    public float R1X;
    public float R1Y;
    public float R1Z;
    public float R2X;
    public float R2Y;
    public float R2Z;
    public Transform RT1;
    public Transform RT2;
    /// <summary>
    /// The clamped angles from the previous Rot call; RotSound and RotMoveSound compare against
    /// them to detect reaching a limit or movement.
    /// </summary>
    public float lastXrot;
    public float lastYrot;

    void Start()
    {
        FStart();
    }
    bool started;
    /// <summary>
    /// The started flag makes this run once, so the veryInvert mirroring cannot be applied twice
    /// whether Start, Refresh or UpdFromMulti gets here first.
    /// </summary>
    public void FStart()
    {
        if (started)
        {
            return;
        }
        started = true;


        if (SSource != null)
            SSource.volume = 0f;
        if (MouseT == null)
        {
            MouseT = transform;
        }
        // Mirrors each range around zero, e.g. minX -10 and maxX 90 become -90 and 10, and swaps
        // the start and end clips and the force direction to match.
        if (veryInvert)
        {
            float f = minX;
            minX = -maxX;
            maxX = -f;
            f = minY;
            minY = -maxY;
            maxY = -f;
            AudioClip temp = startPosStart;
            startPosStart = endPosStart;
            endPosStart = temp;
            temp = startPosEnd;
            startPosEnd = endPosEnd;
            endPosEnd = temp;
            invForce = !invForce;
        }
    }
    /// <summary>
    /// Reapplies the current slide or rotation pose with zero delta and without a multiplayer sync.
    /// </summary>
    public void Crafted()
    {
        if (rotateAble)
            Rot(0, 0, false);
        if (slideAble)
            Slide(0, 0, 0, false);
    }

    /// <summary>
    /// Resets rotation and slide to zero, then turns _t back by the inverse of the change this
    /// transform went through, so this object keeps its world rotation while its angles reset.
    /// </summary>
    public void UnCrafted(Transform _t)
    {
        Quaternion prev = transform.rotation;
        xRot = 0;
        yRot = 0;
        slideValue = 0;
        if (rotateAble)
            Rot(0, 0);
        if (slideAble)
            Slide(0, 0, 0, true);
        // q is _t's rotation relative to this transform after the reset.
        Quaternion q = Quaternion.Inverse(transform.rotation) * _t.rotation;
        _t.rotation = prev * q;    
    }

    public void Rot(float X, float Y)
    {
        Rot(X, Y, true);
    }
    public float lastRotX;
    public float lastRotY;
    /// <summary>
    /// X and Y are scaled by mainscript.M.rotSens; invX and invY flip the sign each axis uses.
    /// Transforms, sounds and sync only happen when RT1 is set.
    /// </summary>
    public void Rot(float X, float Y, bool syncinmulti)
    {
        lastRotX = X;
        lastRotY = Y;
        if (invX)
        {
            xRot += X * mainscript.M.rotSens;
        }
        else
        {
            xRot -= X * mainscript.M.rotSens;
        }
        if (invY)
        {
            yRot -= Y * mainscript.M.rotSens;
        }
        else
        {
            yRot += Y * mainscript.M.rotSens;
        }

        // These run before the clamp, but ConvToInput already limits its result to -1..1 through
        // Mathf.InverseLerp.
        if (RotInputConnectX != null)
        {
            foreach (var i in RotInputConnectX)
            {
                i.Upd(ConvToInput(minX, maxX, xRot));
            }
        }
        if (RotInputConnectXinvert != null)
        {
            foreach (var i in RotInputConnectXinvert)
            {
                i.Upd(ConvToInput(maxX, minX, xRot));
            }
        }
        if (RotInputConnectY != null)
        {
            foreach (var i in RotInputConnectY)
            {
                i.Upd(ConvToInput(minY, maxY, yRot));
            }
        }
        if (RotInputConnectYinvert != null)
        {
            foreach (var i in RotInputConnectYinvert)
            {
                i.Upd(ConvToInput(maxY, minY, yRot));
            }
        }


        xRot = Mathf.Clamp(xRot, minX, maxX);
        yRot = Mathf.Clamp(yRot, minY, maxY);
        if (RT1 != null)
        {
            // With one shared transform only RT1 is written, so components mapped from both angles
            // are summed instead of one overwriting the other. Example: Xto1Y and Yto1Y with xRot
            // 20 and yRot 5 give a local Y of 25.
            if (RT1 == RT2)
            {
                //1 to 1;
                R1X = Xto1X ? xRot : Yto1X ? yRot : RT1.localEulerAngles.x;
                R1Y = Xto1Y ? xRot : Yto1Y ? yRot : RT1.localEulerAngles.y;
                R1Z = Xto1Z ? xRot : Yto1Z ? yRot : RT1.localEulerAngles.z;

                R2X = Xto2X ? xRot : Yto2X ? yRot : RT2.localEulerAngles.x;
                R2Y = Xto2Y ? xRot : Yto2Y ? yRot : RT2.localEulerAngles.y;
                R2Z = Xto2Z ? xRot : Yto2Z ? yRot : RT2.localEulerAngles.z;

                if (Xto1X && Yto1X)
                {
                    R1X = xRot + yRot;
                }
                if (Xto1Y && Yto1Y)
                {
                    R1Y = xRot + yRot;
                }
                if (Xto1Z && Yto1Z)
                {
                    R1Z = xRot + yRot;
                }
                RT1.localRotation = Quaternion.Euler(R1X, R1Y, R1Z);

            }
            else
            {
                //normal
                R1X = Xto1X ? xRot : Yto1X ? yRot : RT1.localEulerAngles.x;
                R1Y = Xto1Y ? xRot : Yto1Y ? yRot : RT1.localEulerAngles.y;
                R1Z = Xto1Z ? xRot : Yto1Z ? yRot : RT1.localEulerAngles.z;

                R2X = Xto2X ? xRot : Yto2X ? yRot : RT2.localEulerAngles.x;
                R2Y = Xto2Y ? xRot : Yto2Y ? yRot : RT2.localEulerAngles.y;
                R2Z = Xto2Z ? xRot : Yto2Z ? yRot : RT2.localEulerAngles.z;

                RT1.localRotation = Quaternion.Euler(R1X, R1Y, R1Z);
                RT2.localRotation = Quaternion.Euler(R2X, R2Y, R2Z);
            }
            // Runs before lastXrot and lastYrot are updated, so the limit checks see this call's
            // change.
            RotSound(X, Y);
            if (moveSound)
                RotMoveSound();
            lastXrot = xRot;
            lastYrot = yRot;
            SyncMulti(syncinmulti);
        }
    }
    /// <summary>
    /// dif starts from a caller-supplied amount and grows by the change in each angle since the
    /// last Rot. A change in X starts a squeak whenever the source is idle, while a change in Y
    /// only does so when a random roll beats the skip chance. Volume eases toward audioM * dif *
    /// 0.1, e.g. a 5 degree step with audioM 1 aims at 0.5; with no change the source is stopped.
    /// </summary>
    void RotMoveSound(float dif = 0)
    {
        if (SSource != null)
        {
            bool equal = true;
            bool play = false;
            if (lastXrot != xRot)
            {
                dif += Mathf.Abs(lastXrot - xRot);
                equal = false;
                if (!SSource.isPlaying)
                {
                    play = true;
                }
            }
            if (lastYrot != yRot)
            {
                dif += Mathf.Abs(lastYrot - yRot);
                equal = false;
                if (!SSource.isPlaying)
                {
                    if (Random.Range(0f, 1f) > (useDontSqueakChanceOverride ? dontSqueakChanceOverride : dontSqueakChance))
                    {
                        play = true;
                    }
                }
            }

            SSource.volume = Mathf.Lerp(SSource.volume, audioM * dif * moveSqueakDifModifierRot, Time.deltaTime * 3);
            if (play)
            {
                SSource.pitch = Random.Range(0.95f, 1.05f);
                SSource.loop = false;
                SSource.clip = SMove;
                SSource.Play();
            }
            else if (equal)
            {
                SSource.Stop();
            }
        }
    }
    /// <summary>
    /// Plays the end clips when an angle reaches a limit in this call and the start clips when it
    /// leaves one; exact equality holds because Rot clamps the angles to exactly minX, maxX, minY
    /// or maxY.
    /// </summary>
    void RotSound(float X, float Y)
    {
        if (xRot == minX && lastXrot != minX)
            if (startPosEnd != null)
                StartEndStuff(startPosEnd, X, true);
        if (xRot == maxX && lastXrot != maxX)
            if (endPosEnd != null)
                StartEndStuff(endPosEnd, X, true);
        if (yRot == minY && lastYrot != minY)
            if (startPosEnd != null)
                StartEndStuff(startPosEnd, Y, true);
        if (yRot == maxY && lastYrot != maxY)
            if (endPosEnd != null)
                StartEndStuff(endPosEnd, Y, true);
        if (xRot != minX && lastXrot == minX)
            if (startPosStart != null)
                StartEndStuff(startPosStart, X, false);
        if (xRot != maxX && lastXrot == maxX)
            if (endPosStart != null)
                StartEndStuff(endPosStart, X, false);
        if (yRot != minY && lastYrot == minY)
            if (startPosStart != null)
                StartEndStuff(startPosStart, Y, false);
        if (yRot != maxY && lastYrot == maxY)
            if (endPosStart != null)
                StartEndStuff(endPosStart, Y, false);
    }

    private void Update()
    {
        // lastSlideMoveSoundTime is only set by SlideMoveSound, so once 0.2 s pass without a slide
        // sound update, a playing source is faded out at rate 5.
        if (SSource!=null && SSource.isPlaying && Time.time - lastSlideMoveSoundTime > 0.2f)
        {
            if (SSource.volume > 0)
            {
                SSource.volume = Mathf.Lerp(SSource.volume, 0, Time.deltaTime * 5);
            }
            else
            {
                SSource.Stop();
            }
        }
        if (turnButtons != null)
            for (int i = 0; i < turnButtons.Count; i++)
            {
                turnButtons[i].Upd(Time.deltaTime);
            }
    }
    /// <summary>
    /// Each enabled axis, x, y and z and their inverted forms, adds its contribution to slideSense
    /// and then adds slideSense to slideValue. The result is clamped to 0..1 and the door is posed
    /// along the line or the path. slideSense is then passed to SlideSound as the size of the move.
    /// </summary>
    public void Slide(float x, float y, float z, bool syncinmulti = true)
    {
        // A multiplier component left at 0 is treated as 1, and written back as 1.
        if (slideMultiplier.x == 0)
            slideMultiplier.x = 1;
        if (slideMultiplier.y == 0)
            slideMultiplier.y = 1;
        if (slideMultiplier.z == 0)
            slideMultiplier.z = 1;

        float slideSense = 0;
        if (slideX)
        {
            slideSense += x * slideSpeed * mainscript.M.slideSens * slideMultiplier.x;
            slideValue += slideSense;
        }
        if (slideY)
        {
            slideSense += y * slideSpeed * mainscript.M.slideSens * slideMultiplier.y;
            slideValue += slideSense;
        }
        if (slideZ)
        {
            slideSense += z * slideSpeed * mainscript.M.slideSens * slideMultiplier.z;
            slideValue += slideSense;
        }

        if (slideXi)
        {
            slideSense += -x * slideSpeed * mainscript.M.slideSens * slideMultiplier.x;
            slideValue += slideSense;
        }
        if (slideYi)
        {
            slideSense += -y * slideSpeed * mainscript.M.slideSens * slideMultiplier.y;
            slideValue += slideSense;
        }
        if (slideZi)
        {
            slideSense += -z * slideSpeed * mainscript.M.slideSens * slideMultiplier.z;
            slideValue += slideSense;
        }

        slideValue = Mathf.Clamp(slideValue, 0, 1);
        //sliding
        if (useSlidePathInstead)
        {
            // Keeps the last segment whose start value is not above slideValue. With path values
            // 0, 0.5 and 1 and slideValue 0.7, the segment is points 1 to 2 at InverseLerp(0.5, 1,
            // 0.7) = 0.4. The last point cannot start a segment, so slideValue 1 gives the final
            // segment at 1. When no segment matches, the start, end and fraction keep their
            // previous values.
            for (int i = 0; i < slidePath.Length; i++)
            {
                if (slideValue >= slidePath[i].value && i < slidePath.Length - 1)
                {
                    slidePathStart = slidePath[i].T;
                    slidePathEnd = slidePath[i + 1].T;


                    slidePathValue = Mathf.InverseLerp(slidePath[i].value, slidePath[i + 1].value, slideValue);
                }
            }
        }
        else
        {
            slidePathStart = TstartPos;
            slidePathEnd = TendPos;
            slidePathValue = slideValue;
        }

        // A null start skips posing; when the start is set, the end and TDoor are assumed set as
        // well.
        if (slidePathStart != null)
        {
            TDoor.position = Vector3.Lerp(slidePathStart.position, slidePathEnd.position, slidePathValue);
            if (slideRotationToo)
                TDoor.rotation = Quaternion.Lerp(slidePathStart.rotation, slidePathEnd.rotation, slidePathValue);
        }
        //Sounds;

        SlideSound(slideSense);
        if (moveSound)
            SlideMoveSound();

        // Updated only after SlideSound and SlideMoveSound, so both compare against the previous
        // call's value.
        lastSlideValue = slideValue;

        if (anim != null)
        {
            anim.Upd(slideValue);
        }
        SyncMulti(syncinmulti);
    }

    public float GetValue()
    {
        return GetValue(true);
    }

    /// <summary>
    /// A sliding part reports slideValue; a rotating one normalises each angle to 0..1 and reports
    /// the larger, e.g. xRot 45 in 0..90 and yRot 0 in 0..180 give 0.5. The child's value is added
    /// afterwards, so the result can leave 0..1.
    /// </summary>
    public float GetValue(bool _includeChildren)
    {
        childValue = 0;
        if (_includeChildren && childGetValue != null)
        {
            // The child is queried with its own children included, so chained usables add up
            // recursively.
            childValue = childGetValue.GetValue();
            if (invertChildValue)
            {
                childValue = -childValue;
            }
        }
        if (slideAble)
        {
            return slideValue + childValue;
        }
        else if (rotateAble)
        {
            float kell = 0;
            float x = 0;
            float y = 0;
            if (invX)
            {
                x = Mathf.InverseLerp(maxX, minX, xRot);
            }
            else
            {
                x = Mathf.InverseLerp(minX, maxX, xRot);
            }
            if (invY)
            {
                y = Mathf.InverseLerp(maxY, minY, yRot);
            }
            else
            {
                y = Mathf.InverseLerp(minY, maxY, yRot);
            }
            kell = Mathf.Max(x, y);
            if (veryInvert)
            {
                if (onlyInvertDoorValue)
                    return kell + childValue;
                else
                    return 1 - kell + childValue;
            }
            else
            {
                if (onlyInvertDoorValue)
                    return 1 - kell + childValue;
                else
                    return kell + childValue;
            }
        }
        else
        {
            if (onlyInvertDoorValue)
                return 1.0f + childValue;
            else
                return 0 + childValue;
        }
    }

    /// <summary>
    /// A nonzero int selects the ls.w entry by number; otherwise the enum field is used. The
    /// rotate, turn and tune text getters follow the same pattern.
    /// </summary>
    public string GetSlideText()
    {
        return slideTextInt == 0 ? ls.l.g(slideString) : ls.l.g((ls.w)slideTextInt);
    }
    public string GetRotateText()
    {
        return rotateTextInt == 0 ? ls.l.g(rotateText) : ls.l.g((ls.w)rotateTextInt);

    }
    public string GetTurnText()
    {
        return turnTextInt == 0 ? ls.l.g(turnText) : ls.l.g((ls.w)turnTextInt);

    }
    /// <summary>
    /// Plays a random turn clip if any, advances the state with wraparound, then flags the turn and
    /// fires turnedEvent.
    /// </summary>
    public void Turn()
    {
        if (turnClips != null && turnClips.Length > 0)
        {
            mainscript.PlayClipAtPoint(turnClips[UnityEngine.Random.Range(0, turnClips.Length)], transform.position, turnVolume, true, mainscript.AudioPriorities[4]);
        }
        UpdTurnState(currentTurnState + 1);
        turned = true;
        turnedEvent.Invoke();
    }

    /// <summary>
    /// Wraps only values above maxTurnState; e.g. with maxTurnState 2, turning from 2 gives 3,
    /// which becomes 0.
    /// </summary>
    public void UpdTurnState()
    {
        if (currentTurnState > maxTurnState)
        {
            currentTurnState = 0;
        }
    }
    public void UpdTurnState(int _currentTurnState)
    {
        currentTurnState = _currentTurnState;
        UpdTurnState();
        UpdTurnButtons();
    }

    public void UpdTurnButtons()
    {
        if (turnButtons != null)
            for (int i = 0; i < turnButtons.Count; i++)
            {
                turnButtons[i].Turned(currentTurnState);
            }
    }

    public string GetTuneText()
    {
        return tuneTextInt == 0 ? ls.l.g(tuneText) : ls.l.g((ls.w)tuneTextInt);

    }

    float lastSlideMoveSoundTime;
    public void Refresh(float _slideValue, float _xRot, float _yRot)
    {
        Refresh(_slideValue, _xRot, _yRot, 0);
    }
    /// <summary>
    /// Loads saved state: values are set directly, then Slide and Rot run with zero delta and no
    /// sync to pose the transforms. Rot is skipped without RT1 because it does nothing useful
    /// there.
    /// </summary>
    public void Refresh(float _slideValue, float _xRot, float _yRot, int _currentTurnState)
    {
        FStart();
        slideValue = _slideValue;
        xRot = _xRot;
        yRot = _yRot;
        UpdTurnState(_currentTurnState);
        Slide(0, 0, 0, false);
        if (RT1 != null)
        {
            Rot(0, 0, false);
        }
    }
    /// <summary>
    /// Applies state received from another player. The sound strengths are the size of the jump
    /// from the current values, with the old values kept as last values so the limit and squeak
    /// checks see the change. Then zero-delta Slide and Rot pose the transforms without sending the
    /// state back.
    /// </summary>
    public void UpdFromMulti(float _slideValue, float _xRot, float _yRot)
    {
        FStart();
        lastSlideValue = slideValue;
        slideSoundValue = Mathf.Abs(_slideValue - slideValue);
        slideValue = _slideValue;
        SlideSound(slideSoundValue);
        SlideMoveSound(slideSoundValue);

        lastXrot = xRot;
        lastYrot = yRot;
        // A single strength, the larger of the two angle jumps, is used for both axes.
        rotSoundValue = Mathf.Max(Mathf.Abs(_xRot - xRot), Mathf.Abs(_yRot - yRot));
        xRot = _xRot;
        yRot = _yRot;
        RotSound(rotSoundValue, rotSoundValue);
        RotMoveSound(rotSoundValue);

        Slide(0, 0, 0, false);
        if (RT1 != null)
        {
            Rot(0, 0, false);
        }
    }
    void SlideMoveSound(float dif = 0)
    {
        if (SSource != null)
        {
            // Marks the time so Update leaves this sound playing for 0.2 s before fading it.
            lastSlideMoveSoundTime = Time.time;
            bool equal = true;
            bool play = false;
            if (lastSlideValue != slideValue)
            {
                dif += Mathf.Abs(lastSlideValue - slideValue);
                equal = false;
                if (!SSource.isPlaying)
                {
                    if (UnityEngine.Random.Range(0f, 1f) > (useDontSqueakChanceOverride? dontSqueakChanceOverride : dontSqueakChance))
                    {
                        play = true;
                    }
                }
            }
            // Same volume easing as rotation but with slide factors, e.g. dif 0.1, audioM 1,
            // audioMSlide 0 gives a target of 0.1 * 2 = 0.2.
            SSource.volume = Mathf.Lerp(SSource.volume, audioM * (audioMSlide == 0? 1 : audioMSlide) * dif * moveSqueakDifModifierSlide, Time.deltaTime * 3);
            if (play)
            {
                SSource.pitch = Random.Range(0.95f, 1.05f);
                SSource.loop = false;
                SSource.clip = SMove;
                SSource.Play();
            }
            else if (equal)
            {
                SSource.Stop();
            }
        }
    }

    /// <summary>
    /// Sends rotation and slide only when the caller asks, multiplayer is on and setid is true;
    /// building-owned usables are keyed by the building's position, others by tosaveid.
    /// </summary>
    public void SyncMulti(bool syncinmulti)
    {
        if (syncinmulti && mainscript.M.multi && setid)
        {
            if (building != null)
            {
                sns.s.SUsable(building.pos.x, building.pos.y, building.pos.z, usableid, xRot, yRot, slideValue);
            }
            else
                sns.s.SUsable(tosaveid, usableid, xRot, yRot, slideValue);
        }
    }
    /// <summary>
    /// Same edge checks as RotSound but on the 0 and 1 slide limits; every clip here is passed
    /// endPos true, so StartEndStuff never reverses the force from this path.
    /// </summary>
    public void SlideSound(float value)
    {
        if (slideValue == 0 && lastSlideValue != 0)
            if (startPosEnd != null)
                StartEndStuff(startPosEnd, value, true);
        if (slideValue == 1 && lastSlideValue != 1)
            if (endPosEnd != null)
                StartEndStuff(endPosEnd, value, true);
        if (slideValue > 0 && lastSlideValue == 0)
            if (startPosStart != null)
                StartEndStuff(startPosStart, value, true);
        if (slideValue < 1 && lastSlideValue == 1)
            if (endPosStart != null)
                StartEndStuff(endPosStart, value, true);
    }

    public void TuneReset()
    {
        tunedUp = false;
        tunedDown = false;
        tunedFloat = 0;
    }
    /// <summary>
    /// pvolume is the movement in this frame, so dividing by deltaTime turns it into a speed. With
    /// pvolume 0.05, audioM 1 and deltaTime 0.02, the volume is 0.05 * 50 * 0.01 = 0.025. The force
    /// uses the same speed, with deltaTime clamped to avoid dividing by zero.
    /// </summary>
    public void StartEndStuff(AudioClip clip, float pvolume, bool endPos)
    {
        float volume = Mathf.Abs(pvolume * audioM) * (1 / Time.deltaTime) * 0.01f;
        mainscript.PlayClipAtPoint(clip, transform.position, volume, true, mainscript.AudioPriorities[4]);
        float forceMagnitude = Mathf.Abs(pvolume) * (1 / Mathf.Clamp(Time.deltaTime, 0.001f, 1000f)) * 0.01f;
        if (Xforce || Yforce || Zforce)
        {
            Vector3 f = Vector3.zero;
            if (Xforce)
                f += invForce ? -transform.right : transform.right;
            if (Yforce)
                f += invForce ? -transform.up : transform.up;
            if (Zforce)
                f += invForce ? -transform.forward : transform.forward;
            // The direction sums the selected local axes, each flipped by invForce, and is scaled
            // by force and reversed when leaving a limit.
            f *= force;
            if (!endPos)
            {
                f = -f;
            }
            // Pushes the root's Rigidbody at this part's position, with the speed factor capped at
            // 1.
            if (transform.root.GetComponent<Rigidbody>() != null)
                transform.root.GetComponent<Rigidbody>().AddForceAtPosition(Mathf.Clamp(forceMagnitude, 0, 1) * f, transform.position);
        }
    }
    /// <summary>
    /// Maps i from l1..l2 onto -1..1, e.g. l1 -45, l2 45 and i 0 give 0.5 * 2 - 1 = 0; passing the
    /// limits swapped reverses the direction.
    /// </summary>
    public float ConvToInput(float l1, float l2, float i)
    {
        float ki = Mathf.InverseLerp(l1, l2, i);
        ki *= 2;
        ki -= 1;
        return ki;
    }
}
