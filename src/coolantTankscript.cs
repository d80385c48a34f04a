using UnityEngine;

/// <summary>
/// Marks a car's coolant tank; a fresh spawn of one comes empty (tosaveitemscript.RandomSpawned).
/// </summary>
public class coolantTankscript : MonoBehaviour
{
}
