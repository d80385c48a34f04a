using UnityEngine;

/// <summary>
/// The glowing tip of a smoked item: lit by each puff (Up), gone for good when it burns out (End).
/// </summary>
public class emberScript : MonoBehaviour
{
    bool ended;

    public void Up()
    {
        if (!ended)
            gameObject.SetActive(true);
    }
    public void End()
    {
        ended = true;
        gameObject.SetActive(false);
    }
}
