using UnityEngine;

public class EnemyEvasiveBehavior : MonoBehaviour {
    private Transform myTransform;
    public Animation myAnimation;

    [SerializeField]
    private string runClipName;
    [SerializeField]
    private float moveSpeed = 5.0f;
    
    /* Sets target direction and begins movement.
     */
    void OnEnable()
    {
        myTransform = transform;

        //Pick a new direction to run towards
        myTransform.Rotate(new Vector3(0.0f, Random.Range(-30.0f, 30.0f), 0.0f));

        myAnimation.CrossFade(runClipName, 0.5f);

        // Fleeing ends after 10 seconds unless Spooked renews it.
        Invoke("ReturnToIdle", 10);
    }

    /* Resets movement speed and direction when player approaches.
     */
    public void Spooked()
    {
        if (!enabled)
        {
            enabled = true;
        }

        // A scare turns further, up to 90 degrees, and restarts the 10 second timer.
        myTransform.Rotate(new Vector3(0.0f, Random.Range(-90.0f, 90.0f), 0.0f));

        myAnimation.CrossFade(runClipName, 0.5f);

        CancelInvoke("ReturnToIdle");
        Invoke("ReturnToIdle", 10);
    }

    /* Per frame movement.
     */
    void Update()
    {
        myTransform.Translate(0, 0, moveSpeed * Time.deltaTime);
    }


    /* Returns to default idle behavior, and deactivates this scirpt.
     */
    void ReturnToIdle()
    {
        GetComponent<EnemyIdleBehavior>().enabled = true;
        GetComponent<EnemyEvasiveBehavior>().enabled = false;
    }

    /* Removes any delayed calls from this script.
     */
    void OnDisable()
    {
        // Disabling here clears the pending return so a stale call cannot re-enable idle later.
        CancelInvoke();
    }

    


}
