// Replacement for Standard Assets' SmoothLookAt script: while enabled with a target, turns its
// transform toward the target each frame, smoothly.
using UnityEngine;

public class SmoothLookAt : MonoBehaviour
{
    public Transform target;
    public float damping = 6.0f;

    void LateUpdate()
    {
        if (target)
        {
            Quaternion look = Quaternion.LookRotation(target.position - transform.position, Vector3.up);
            transform.rotation = Quaternion.Lerp(transform.rotation, look, Time.deltaTime * damping);
        }
    }
}
