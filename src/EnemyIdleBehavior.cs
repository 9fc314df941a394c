using UnityEngine;

public class EnemyIdleBehavior : MonoBehaviour
{
    private Transform myTransform;
    public Animation myAnimation;

    [SerializeField]
    private string walkClipName;
    [SerializeField]
    private float moveSpeed = 2.0f;
    [SerializeField]
    private float wanderInterval = 5.0f;

    /* Begins wandering.
     */
    void OnEnable()
    {
        myTransform = transform;

        myAnimation.CrossFade(walkClipName, 0.5f);

        // The heading changes every few seconds; the other scripts cancel this with CancelAllInvokes.
        InvokeRepeating("Wander", wanderInterval, wanderInterval);
    }

    /* Per frame movement.
     */
    void Update()
    {
        myTransform.Translate(0, 0, moveSpeed * Time.deltaTime);
    }

    /* Picks a new direction to walk towards.
     */
    void Wander()
    {
        myTransform.Rotate(new Vector3(0.0f, Random.Range(-45.0f, 45.0f), 0.0f));
    }

    /* Called at walls and water edges.
     */
    public void TurnAround()
    {
        myTransform.Rotate(new Vector3(0.0f, 180.0f, 0.0f));
    }

    /* Removes any delayed calls from this script.
     */
    public void CancelAllInvokes()
    {
        CancelInvoke();
    }
}
