/*
 * Handles a tool aimed along ghead that washes or repairs. Each Use call drives the slide,
 * raycasts, and applies work either to a washtriggerscript near the hit or to the part condition
 * found there. The amount is scaled by repairModifier, mainscript.M.repairValueIncrease and frame
 * time. A successful repair can wear the tool's own condition through Romlas, and at the worst
 * state the slide is disabled. Disable removes the tool's effect.
 */
using UnityEngine;
using TMPro;
public class drotkefescript : MonoBehaviour
{
    public int cleaningType;
    public bool canRuin;
    public ls.w text;
    public objSlideOnColliderScript slide;
    public partconditionscript ownCondition;
    public GameObject drot;
    RaycastHit hit;
    partconditionscript condition;
    partconditionscript lastcondition;
    partconditionforward partconforward;
    public float minForce;
    partslotscript slot;
    washtriggerscript wash;
    Collider[] cols;
    public float washRadius;
    public LayerMask washMask;
    public bool showtext;
    public bool dontshowtext;
    public float repairModifier;
    private void Start()
    {
        showtext = !dontshowtext;
    }
    /// <summary>
    /// Wears the tool one step: state 3 becomes 4, while state 4 or higher is set to 5 and the
    /// slide is disabled.
    /// </summary>
    public void Romlas()
    {
        if (canRuin && ownCondition != null)
        {
            if (ownCondition.state < 4)
            {
                ownCondition.state++;
            }
            else
            {
                ownCondition.state = 5;
                slide.Disable();
            }
            ownCondition.Refresh(true);
        }
    }

    public void Use(Transform ghead,Transform head,Transform gyro)
    {
        // doingWork is cleared on each call and set again only when something is washed or
        // repaired.
        slide.doingWork = false;
        slide.Use(ghead,head,gyro);
        if (Physics.Raycast(ghead.position,ghead.forward,out hit,slide.distance,slide.LM))
        {
            // Washing is skipped only for a tool that has its own condition and a disabled slide.
            if (ownCondition==null || !slide.disabled)
            {
                wash = hit.collider.GetComponentInParent<washtriggerscript>();
                if (wash == null)
                {
                    // If the hit object has no washtriggerscript, non-trigger colliders within
                    // washRadius are searched, and the first one that has it wins.
                    cols = Physics.OverlapSphere(hit.point, washRadius, washMask,QueryTriggerInteraction.Ignore);
                    for (int i = 0; i < cols.Length; i++)
                    {
                        wash = cols[i].GetComponentInParent<washtriggerscript>();
                        if (wash!=null)
                        {
                            break;
                        }
                    }
                }
                if (wash!=null && slide.force>minForce)
                {
                    // The amount is per frame: repairModifier 2, repairValueIncrease 1 and a 0.02
                    // second frame give 0.04.
                    if(wash.Wash(cleaningType, repairModifier * mainscript.M.repairValueIncrease * Time.deltaTime,this))
                    {
                        slide.doingWork = true;
                    }
                    // Returning here skips the condition search and leaves lastcondition as it
                    // was.
                    return;
                }
            }
            condition = null;
            slot = hit.collider.GetComponentInParent<partslotscript>();
            // A part mounted in the hit slot takes priority, but only if its condition accepts
            // this cleaningType.
            if (slot!=null && slot.part!=null)
            {
                condition = slot.part.GetComponentInParent<partconditionscript>();
                if (!condition.CanRepair(cleaningType))
                {
                    condition = null;
                }
            }
            // When the slot provides no condition, the collider's own condition is used.
            if (condition == null)
            {
                condition = hit.collider.GetComponentInParent<partconditionscript>();
            }
            
            if (condition == null)
            {
                // The last fallback is a partconditionforward that points to another condition.
                partconforward = hit.collider.GetComponentInParent<partconditionforward>();
                if (partconforward !=null)
                {
                    condition = partconforward.condition;
                }
            }
            if (condition !=null && slide.force>minForce)
            {
                if (condition.CanRepair(cleaningType))
                {
                    slide.doingWork = true;
                    if (condition.Repair(cleaningType, repairModifier * mainscript.M.repairValueIncrease * Time.deltaTime))
                    {
                        Romlas();
                    }
                }
                else if(cleaningType==1)
                {
                    if (condition.Repair(cleaningType, repairModifier * mainscript.M.repairValueIncrease * Time.deltaTime))
                    {
                        Romlas();
                    }
                }
            }
        }
        else
        {
            condition = null;
        }
        lastcondition = condition;
    }
    public void Disable()
    {
        if (drot!=null)
        {
            drot.SetActive(false);
        }
        // With repairModifier at 0, later Wash and Repair calls receive an amount of 0.
        repairModifier = 0;
        showtext = false;
    }
    /// <summary>
    /// Only looks up the condition under the aim; wash triggers and slots are not checked here.
    /// </summary>
    public void Equipped(Transform ghead,Transform head, Transform gyro)
    {
        slide.Equipped();
        if (Physics.Raycast(ghead.position, ghead.forward, out hit, slide.distance, slide.LM))
        {
            condition = hit.collider.GetComponentInParent<partconditionscript>();
        }
        else
        {
            condition = null;
        }
    }
}
