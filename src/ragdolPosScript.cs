/*
 * Copies each ragdoll bone's world position and rotation from another instance, matching bones by
 * array index, so the other's ragdolT must be at least as long.
 */
using UnityEngine;

public class ragdolPosScript : MonoBehaviour
{
    public Transform head;
    public Transform[] ragdolT;

    public void Upd(ragdolPosScript _other) {
        for (int l = 0; l < ragdolT.Length; l++) {
            ragdolT[l].position = _other.ragdolT[l].position;
            ragdolT[l].rotation = _other.ragdolT[l].rotation;
        }
    }
}
