using UnityEngine;

/// <summary>
/// The enemy's body animation: forward and turn ease toward their targets, ground and duck
/// states pass on, and Hold reaches a hand (right or left) to a point for a moment.
/// </summary>
public class newAiAnim : MonoBehaviour
{
    public Animator anim;
    public float targetForward;
    public float targetTurn;
    public float forward;
    public float turn;
    public float lerp = 5f;
    public bool onGround;
    public bool duck;
    public Transform handR;
    public Transform handL;
    public float holdR;
    public float holdL;
    public float holdFade = 3f;

    public void Hold(Vector3 _pos, bool _right)
    {
        if (_right)
        {
            holdR = 1f;
            if (handR != null)
                handR.position = _pos;
        }
        else
        {
            holdL = 1f;
            if (handL != null)
                handL.position = _pos;
        }
    }

    void Update()
    {
        forward = Mathf.Lerp(forward, targetForward, Time.deltaTime * lerp);
        turn = Mathf.Lerp(turn, targetTurn, Time.deltaTime * lerp);
        holdR = Mathf.MoveTowards(holdR, 0f, Time.deltaTime * holdFade);
        holdL = Mathf.MoveTowards(holdL, 0f, Time.deltaTime * holdFade);
        if (anim == null)
            return;
        anim.SetFloat("forward", forward);
        anim.SetFloat("turn", turn);
        anim.SetFloat("holdR", holdR);
        anim.SetFloat("holdL", holdL);
        anim.SetBool("onGround", onGround);
        anim.SetBool("duck", duck);
    }
}
