/*
 * A trigger sensor that reports the last collider staying inside it. Each contact sets v to 3, so
 * the result survives three contact-free physics steps and is cleared on the fourth.
 */
using UnityEngine;

public class sens : MonoBehaviour
{
    public Collider selfCol;
    public int v;
    public bool sensed = false;
    public Transform T;
    private void Start()
    {
        if (selfCol == null)
            selfCol = GetComponent<Collider>();
    }

    private void FixedUpdate()
    {
        if (v > 0)
        {
            v--;
            return;
        }
        T = null;
        sensed = false;
    }
    private void OnTriggerStay(Collider c)
    {
        T = c.transform;
        sensed = true;
        v = 3;
    }
}
