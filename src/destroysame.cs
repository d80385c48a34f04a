/*
 * Destroys the object in same whenever this component is destroyed.
 */
using UnityEngine;

public class destroysame : MonoBehaviour
{
    public GameObject same;
    void OnDestroy()
    {
        Destroy(same);
    }

}
