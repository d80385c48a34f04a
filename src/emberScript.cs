using UnityEngine;

/// <summary>
/// The glowing tip of a smoked item: lit by each puff (Up), out when it burns out (End).
/// </summary>
public class emberScript : MonoBehaviour
{
    public void Up()
    {
        gameObject.SetActive(true);
    }
    public void End()
    {
        gameObject.SetActive(false);
    }
}
