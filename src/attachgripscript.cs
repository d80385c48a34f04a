using UnityEngine;

/// <summary>
/// The saved hold of a grip on another item: the target item, the collider or attach target it
/// grips (by index) and the local position of the grip point.
/// </summary>
public class attachgripscript : MonoBehaviour
{
    public tosaveitemscript targetTosave;
    public bool hasColliderOrTarget;
    public bool colliderOrTarget;
    public int colliderOrTargetId;
    public Vector3 targetAttachPos;
}
