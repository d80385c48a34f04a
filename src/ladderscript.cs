/*
 * While a collider stays inside this trigger, layer 12 sets the player's ladderV to 5 and claims
 * TLadder if it is empty. An object with a newAiScript parent gets ladderV 5. Any other collider
 * stops colliding with Col.
 */
using UnityEngine;

public class ladderscript : MonoBehaviour
{
    public Transform T;
    public Collider Col;
    public float speed;
    public newAiScript tempAI;
    void OnTriggerStay(Collider c)
    {
        tempAI = null;
        if(c.gameObject.layer == 12)
        {
            mainscript.M.player.ladderV = 5;
            if (mainscript.M.player.TLadder == null)
                mainscript.M.player.TLadder = this;
        }
        else
        {
            tempAI = c.GetComponentInParent<newAiScript>();
        }
        if(tempAI == null && c.gameObject.layer != 12)
        {
            Physics.IgnoreCollision(c, Col);
        }
        else
        {
            if(tempAI != null)
            tempAI.ladderV = 5;
        }
    }
}
