/*
 * Animates a gear lever and a kick starter by turning each about its local Y axis along an
 * animation curve. ShiftU, ShiftD, ShiftN and Kick load a countdown with a duration and, for
 * shifts, a target angle. Update counts each countdown down to zero and sets the part's angle to
 * the curve value at the elapsed fraction times the angle.
 */
using UnityEngine;

public class gearstickScript : MonoBehaviour
{
    public Transform Transmission;

    public Transform TransmissionHandPos;

    public Transform TransmissionHandPosU;

    public Transform TransmissionHandPosD;

    public Transform TransmissionHandPosN;

    public Transform KickNition;

    public Transform KickNitionHandPos;

    public Transform KickNitionHandRot;

    public AnimationCurve seqCurve;

    public float seqUAngle;

    public float seqUTime;

    public float seqDAngle;

    public float seqDTime;

    public float seqNAngle;

    public float seqNTime;

    public float currentAngle;

    public float targetAngle;

    public float targetTime;

    public float seqTransmissionLerp;

    public float kickNitionLerp;

    public float kickNitionAngle;

    public float kickNitionTime;

    public float currentKickAngle;

    public AnimationCurve kickNitionCurve;

    private void Update()
    {
        if (Transmission != null)
        {
            // Once the countdown passes zero it is held at zero, so the part keeps its final pose
            // and is still written every frame.
            if (seqTransmissionLerp < 0f)
            {
                seqTransmissionLerp = 0f;
                UpdTransmission();
            }
            else
            {
                seqTransmissionLerp -= Time.deltaTime;
                UpdTransmission();
            }
        }
        if (KickNition != null)
        {
            if (kickNitionLerp < 0f)
            {
                kickNitionLerp = 0f;
                UpdKickNition();
                return;
            }
            kickNitionLerp -= Time.deltaTime;
            UpdKickNition();
        }
    }

    private void UpdTransmission()
    {
        // InverseLerp from targetTime to 0 turns remaining time into progress: with targetTime 0.5
        // and 0.2 s left, the curve is sampled at 0.6.
        currentAngle = seqCurve.Evaluate(Mathf.InverseLerp(targetTime, 0f, seqTransmissionLerp)) * targetAngle;
        // Only Y is replaced; X and Z keep their current local Euler values.
        Transmission.localEulerAngles = new Vector3(Transmission.localEulerAngles.x, currentAngle, Transmission.localEulerAngles.z);
    }

    private void UpdKickNition()
    {
        currentKickAngle = kickNitionCurve.Evaluate(Mathf.InverseLerp(kickNitionTime, 0f, kickNitionLerp)) * kickNitionAngle;
        KickNition.localEulerAngles = new Vector3(KickNition.localEulerAngles.x, currentKickAngle, KickNition.localEulerAngles.z);
        if (KickNitionHandRot != null && KickNitionHandPos != null)
        {
            // Copies the helper's world rotation onto the hand target on every frame that the kick
            // part updates.
            KickNitionHandPos.rotation = KickNitionHandRot.rotation;
        }
    }

    public void Kick()
    {
        kickNitionLerp = kickNitionTime;
    }

    public void ShiftU()
    {
        // Assigning both fields restarts the sweep at progress 0, so a shift during a sweep starts
        // the new curve over rather than continuing.
        targetTime = (seqTransmissionLerp = seqUTime);
        targetAngle = seqUAngle;
        // Points the hand target at the pose for this gear; nothing in this class reads it.
        TransmissionHandPos = TransmissionHandPosU;
    }

    public void ShiftD()
    {
        targetTime = (seqTransmissionLerp = seqDTime);
        targetAngle = seqDAngle;
        TransmissionHandPos = TransmissionHandPosD;
    }

    public void ShiftN()
    {
        targetTime = (seqTransmissionLerp = seqNTime);
        targetAngle = seqNAngle;
        TransmissionHandPos = TransmissionHandPosN;
    }
}
