// Replacement for NGUI HUD Text's UIFollowTarget: while enabled, keeps its transform at the target.
using UnityEngine;

public class UIFollowTarget : MonoBehaviour
{
    public Transform target;

    void LateUpdate()
    {
        if (target)
        {
            transform.position = target.position;
        }
    }
}
