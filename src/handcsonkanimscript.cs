/*
 * Each frame, drives an Animator from the keyboard by clearing five bool parameters and then
 * setting exactly one, chosen by the first held key in the order E, W, A, Q, with Idle otherwise.
 */
using UnityEngine;

public class handcsonkanimscript : MonoBehaviour
{
    private Animator anim;

    void Start()
    {
        anim = GetComponent<Animator>();
    }

    void Update()
    {
        // Clearing every flag first keeps a flag from a released key from staying true.
        anim.SetBool("Szorit", false);
        anim.SetBool("Run", false);
        anim.SetBool("Move", false);
        anim.SetBool("Bemutat", false);
        anim.SetBool("Idle", false);

        // The else-if order sets priority, so holding E and W together sets only Szorit.
        if (Input.GetKey(KeyCode.E))
        {
            anim.SetBool("Szorit", true);
        } else if(Input.GetKey(KeyCode.W))
        {
            anim.SetBool("Run", true);
        }
        else if (Input.GetKey(KeyCode.A))
        {
            anim.SetBool("Move", true);
        }
        else if (Input.GetKey(KeyCode.Q))
        {
            anim.SetBool("Bemutat", true);
        }
        else
        {
            anim.SetBool("Idle", true);
        }
    }
}
