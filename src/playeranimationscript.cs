/*
 * Moves six rig targets (HH, LH, RH, LL, RL and Pelvis) for a player. On the local side, when
 * multiplayer and sendPos are on, a single coroutine samples each target's position and euler
 * offset relative to this transform every sendInterval and sends them. On the receiving side,
 * setPose shifts the stored sample to "previous" and stores the new one, and Update blends between
 * the two over the measured gap between arrivals. CarHeadBob separately works out a lagged,
 * per-axis clamped head offset from the parent body's velocity.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class playeranimationscript : MonoBehaviour
{
    public mpplayerscript testplayer;
    public float testInterval;
    public bool enableTest;
    /// <summary>
    /// The test loop starts only if enableTest is set when the object starts.
    /// </summary>
    void Start()
    {
        if (enableTest)
            StartCoroutine(DoTest());
    }
    /// <summary>
    /// Feeds this object's own targets into testplayer's setPose; clearing enableTest ends the loop
    /// after the current wait.
    /// </summary>
    IEnumerator DoTest()
    {
        while (enableTest)
        {
            testplayer.anim.setPose(transform.InverseTransformPoint(HHTarget.position), transform.InverseTransformPoint(LHTarget.position), transform.InverseTransformPoint(RHTarget.position), transform.InverseTransformPoint(LLTarget.position), transform.InverseTransformPoint(RLTarget.position), transform.InverseTransformPoint(Pelvis.position),
                HHTarget.eulerAngles - transform.eulerAngles, LHTarget.eulerAngles - transform.eulerAngles, RHTarget.eulerAngles - transform.eulerAngles, LLTarget.eulerAngles - transform.eulerAngles, RLTarget.eulerAngles - transform.eulerAngles, Pelvis.eulerAngles - transform.eulerAngles);
            yield return new WaitForSeconds(testInterval);
        }
    }
    public float lastTime;
    public float intervalTime;
    public float nextTime;
    public float lerp;
    public bool gotUpd;
    public Vector3 hht;
    public Vector3 lht;
    public Vector3 rht;
    public Vector3 llt;
    public Vector3 rlt;
    public Vector3 ppt;
    public Vector3 lhht;
    public Vector3 llht;
    public Vector3 lrht;
    public Vector3 lllt;
    public Vector3 lrlt;
    public Vector3 rpt;

    public Vector3 rhht;
    public Vector3 rlht;
    public Vector3 rrht;
    public Vector3 rllt;
    public Vector3 rrlt;
    public Vector3 pplt;

    public Vector3 lrhht;
    public Vector3 lrlht;
    public Vector3 lrrht;
    public Vector3 lrllt;
    public Vector3 lrrlt;
    public Vector3 lrplt;
    public Vector3 headBobAtGotPose;
                          
    /// <summary>
    /// The gap since the previous call predicts the next arrival. With calls at 5.0 and 5.2,
    /// intervalTime is 0.2, nextTime is 5.4 and Update blends over 5.2 to 5.4. On the first call
    /// lastTime is 0, so the blend spans the whole time since start and begins from stored zero
    /// vectors.
    /// </summary>
    public void setPose(Vector3 hh, Vector3 lh, Vector3 rh, Vector3 ll, Vector3 rl, Vector3 pp,Vector3 rhh, Vector3 rlh, Vector3 rrh, Vector3 rll, Vector3 rrl, Vector3 rp) {
        gotUpd = true;
        intervalTime = Time.time - lastTime;
        nextTime = Time.time + intervalTime;
        lastTime = Time.time;

        // The current sample becomes the start point before the new values overwrite it.
        lhht = hht;
        llht = lht;
        lrht = rht;
        lllt = llt;
        lrlt = rlt;
        rpt = ppt;
        hht = hh;
        lht = lh;
        rht = rh;
        llt = ll;
        rlt = rl;
        ppt = pp;

        lrhht = rhht;
        lrlht = rlht;
        lrrht = rrht;
        lrllt = rllt;
        lrrlt = rrlt;
        lrplt = pplt;
        rhht = rhh;
        rlht = rlh;
        rrht = rrh;
        rllt = rll;
        rrlt = rrl;
        pplt = rp;
    }
    public bool sendPos;
    public float sendInterval;
    public bool sendingCoroutine;
    void Update()
    {
        if (gotUpd)
        {
            // InverseLerp clamps to 0..1, so after nextTime the targets sit on the newest pose;
            // gotUpd then clears and the targets stay where they are.
            lerp = Mathf.InverseLerp(lastTime, nextTime, Time.time);

            HHTarget.position = Vector3.Lerp(transform.TransformPoint(lhht), transform.TransformPoint(hht), lerp);
            LHTarget.position = Vector3.Lerp(transform.TransformPoint(llht), transform.TransformPoint(lht), lerp);
            RHTarget.position = Vector3.Lerp(transform.TransformPoint(lrht), transform.TransformPoint(rht), lerp);
            LLTarget.position = Vector3.Lerp(transform.TransformPoint(lllt), transform.TransformPoint(llt), lerp);
            RLTarget.position = Vector3.Lerp(transform.TransformPoint(lrlt), transform.TransformPoint(rlt), lerp);
            Pelvis.position = Vector3.Lerp(transform.TransformPoint(rpt), transform.TransformPoint(ppt), lerp);

            // Rotations are rebuilt by adding the received offsets to this transform's euler
            // angles, so the pose follows this object's facing.
            HHTarget.rotation = Quaternion.Lerp(Quaternion.Euler(transform.eulerAngles + lrhht), Quaternion.Euler(transform.eulerAngles + rhht), lerp);
            LHTarget.rotation = Quaternion.Lerp(Quaternion.Euler(transform.eulerAngles + lrlht), Quaternion.Euler(transform.eulerAngles + rlht), lerp);
            RHTarget.rotation = Quaternion.Lerp(Quaternion.Euler(transform.eulerAngles + lrrht), Quaternion.Euler(transform.eulerAngles + rrht), lerp);
            LLTarget.rotation = Quaternion.Lerp(Quaternion.Euler(transform.eulerAngles + lrllt), Quaternion.Euler(transform.eulerAngles + rllt), lerp);
            RLTarget.rotation = Quaternion.Lerp(Quaternion.Euler(transform.eulerAngles + lrrlt), Quaternion.Euler(transform.eulerAngles + rrlt), lerp);
            Pelvis.rotation = Quaternion.Lerp(Quaternion.Euler(transform.eulerAngles + lrplt), Quaternion.Euler(transform.eulerAngles + pplt), lerp);
            if (Time.time > nextTime)
                gotUpd = false;

        }
        // sendingCoroutine keeps this to one sender; the coroutine clears the flag when it exits,
        // so a later Update can start it again.
        if ((mainscript.M.multi) && sendPos && !sendingCoroutine)
        {
            StartCoroutine(DoSend());
        }
    }
    IEnumerator DoSend()
    {
        sendingCoroutine = true;
        while ((mainscript.M.multi) && sendPos)
        {
            sns.s.SPlayerAnim(transform.InverseTransformPoint(HHTarget.position), transform.InverseTransformPoint(LHTarget.position), transform.InverseTransformPoint(RHTarget.position), transform.InverseTransformPoint(LLTarget.position), transform.InverseTransformPoint(RLTarget.position), transform.InverseTransformPoint(Pelvis.position),
                HHTarget.eulerAngles - transform.eulerAngles, LHTarget.eulerAngles - transform.eulerAngles, RHTarget.eulerAngles - transform.eulerAngles, LLTarget.eulerAngles - transform.eulerAngles, RLTarget.eulerAngles - transform.eulerAngles, Pelvis.eulerAngles - transform.eulerAngles, mainscript.M.player.zooming);
            yield return new WaitForSeconds(sendInterval);
        }
        sendingCoroutine = false;
    }
    public Transform HHTarget;
    public Transform LHTarget;
    public Transform RHTarget;
    public Transform LLTarget;
    public Transform RLTarget;
    public Transform Pelvis;
    public Vector3 VCarV;
    public Vector3 VHeadV;
    public float headBackM;
    public float headBackLerp;
    public float headForwardLerp;
    public float maxHeadBobX;
    public float maxHeadBobY;
    public float maxHeadBobZ;
    public Vector3 VHeadBob;
    /// <summary>
    /// VCarV eases toward the negated velocity times headBackM, and VHeadV eases toward -VCarV. At
    /// a steady velocity v they settle at -v·headBackM and +v·headBackM, so the offset fades to
    /// zero and appears only while velocity changes. When _died is true both stay frozen and the
    /// last sum is returned.
    /// </summary>
    public Vector3 CarHeadBob(float _dt,Vector3 _parentRBvelocity,bool _died, Vector3 _right, Vector3 _up, Vector3 _forward)
    {
        if (!_died)
        {
            VCarV = Vector3.Lerp(VCarV, -_parentRBvelocity * headBackM, headBackLerp * _dt);
            VHeadV = Vector3.Lerp(VHeadV, -VCarV, headForwardLerp * _dt);
        }
        VHeadBob = VCarV + VHeadV;
        // Each axis part is clamped on its own. A right-axis length of 0.3 with maxHeadBobX 0.1
        // gives 0.1, while the up and forward parts keep their own limits.
        VHeadBob = Vector3.ClampMagnitude(Vector3.Project(VHeadBob,_right), maxHeadBobX) + Vector3.ClampMagnitude(Vector3.Project(VHeadBob, _up), maxHeadBobY) + Vector3.ClampMagnitude(Vector3.Project(VHeadBob, _forward), maxHeadBobZ);
        return VHeadBob;
    }
}
