/*
 * Eases state toward input, mapped from -1..1 onto 0..1, and places door between the poses of t0
 * and t1 at that fraction.
 */
using UnityEngine;

public class door_move : MonoBehaviour {
    public float input;
    public float state;
    public float speed;
    public Transform t0;
    public Transform t1;
    public Transform door;
    public bool isMoving;
    void FixedUpdate()
    {
        isMoving = false;
        // An input of 0 gives a target of 0.5; InverseLerp clamps any input outside -1..1.
        if (state != Mathf.Lerp(0, 1, Mathf.InverseLerp(-1, 1, input)))
        {
            Move(Time.fixedDeltaTime);
        }
    }
    public void Move(float _t)
    {
        isMoving = true;
        state = Mathf.MoveTowards(state, Mathf.Lerp(0, 1, Mathf.InverseLerp(-1, 1, input)), speed * _t);
        Refresh();
    }
    public void Refresh()
    {
        door.position = Vector3.Lerp(t0.position, t1.position, state);
        door.rotation = Quaternion.Lerp(t0.rotation, t1.rotation, state);
    }
}
