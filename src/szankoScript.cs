using UnityEngine;

/// <summary>
/// A sled; setcenterofmass hands it the rebuilt Rigidbody after a pause.
/// </summary>
public class szankoScript : MonoBehaviour
{
    public Rigidbody rb;
}
