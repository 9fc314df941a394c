using UnityEngine;

public class EnemyBehaviorController : MonoBehaviour
{
    [System.Serializable]
    public enum BehaveType
    {
        Aggressive, Neutral, Evasive
    };
    public enum EnemyType
    {
        fighter, cat, civilian, dogCatcher, bird, wildlife
    }

    private Transform myTransform;
    private Rigidbody myRigidbody;
    [SerializeField]
    private Renderer myRenderer;

    [SerializeField]
    private BehaveType myBehavior;
    [SerializeField]
    private EnemyIdleBehavior myIdleBehavior;
    [SerializeField]
    private EnemyAggressiveScript myAgressiveBehavior;
    [SerializeField]
    private EnemyEvasiveBehavior myEvasiveBehavior;

    [SerializeField]
    private AudioClip[] aggrivatedSounds;
    [SerializeField]
    private Transform animationBody;
    private PlayerController playerScript;

    public int enemyIndex;
    public bool isBarnAnimal;
    public EnemyType myEnemyType;
    [SerializeField]
    private Material[] myMaterials;
    [SerializeField]
    private string[] myCatNames;
    public int myMatIndex;
    [SerializeField]
    private GameObject[] myBodies;

    [SerializeField]
    private float chanceToReact = 0.8f;

    //State
    public bool isGrabbed;
    public bool isInDen;
    private float fallDistance;
    [SerializeField]
    private LayerMask rayLayerMask;


    /* Initial setup.
     * Gets own transform and component references.
     */
    void Awake()
    {
        myTransform = transform;
        myRigidbody = rigidbody;
    }
    
    /* Enemy type initial setup and randomizations.
     * Selects an enemy model, material, and character name.
     */
    void OnEnable()
    {
        // Randomize body model
        if (myBodies.Length > 0)
        {
            // Exactly one body is active after this; the others are turned off so a reused enemy
            // drops the previous body.
            int bodyIndex = Random.Range(0, myBodies.Length);
            for (int i = 0; i < myBodies.Length; i++)
            {
                if (i == bodyIndex)
                {
                    myBodies[i].SetActive(true);
                }
                else
                {
                    myBodies[i].SetActive(false);
                }
            }
        }

        // Randomize robot color
        if (myMaterials.Length > 1)
        {
            myMatIndex = Random.Range(0, myMaterials.Length);
            myRenderer.material = myMaterials[myMatIndex];
        }

        // Randomize cat color and names
        if (myEnemyType == EnemyType.cat)
        {
            // Cat names follow the material index, so myCatNames needs at least as many entries as
            // myMaterials.
            myAgressiveBehavior.enemyName = myCatNames[myMatIndex];
        }

        // Not in den by default
        isInDen = false;

        // Birds turn off gravity until released
        if (myRigidbody && myEnemyType == EnemyType.bird)
            myRigidbody.useGravity = false;

    }

    /* Activates enemy behaviors by disabling idle, unless the player is stealthed.
     * Turns around at walls and water edges.
     */
    public void PerimeterBreach(Collider colObj)
    {
        // Player steps on land
        if (colObj.tag == "Player")
        {
            // Get player script reference
            if (playerScript == null)
            {
                playerScript = SimManager.instance.curPlayer;
            }

            // Check players stealth status first
            if (Random.Range(0.0f, 1.0f) < chanceToReact && !playerScript.isStealthed)  
            {
                if (myBehavior == BehaveType.Aggressive) //Run aggro script
                {
                    // A dead or already aggressive enemy does not re-trigger, so the sound does
                    // not restack.
                    if (!myAgressiveBehavior.dead && !myAgressiveBehavior.enabled)
                    {
                        myIdleBehavior.enabled = false;
                        myIdleBehavior.CancelAllInvokes();
                        
                        myAgressiveBehavior.enabled = true;

                        // Skipped while another sound plays so barks do not overlap.
                        if (!audio.isPlaying)
                        {
                            audio.PlayOneShot(aggrivatedSounds[Random.Range(0, aggrivatedSounds.Length)]);
                        }
                    }

                }
                // Evasive enemies run away
                else if (myBehavior == BehaveType.Evasive)
                {
                    // Also skipped while aggressive, so a provoked evasive enemy keeps fighting.
                    if (!myAgressiveBehavior.dead && !myEvasiveBehavior.enabled && !myAgressiveBehavior.enabled)
                    {
                        myIdleBehavior.enabled = false;
                        myIdleBehavior.CancelAllInvokes();

                        myEvasiveBehavior.enabled = true;

                        if (!audio.isPlaying)
                        {
                            audio.PlayOneShot(aggrivatedSounds[Random.Range(0, aggrivatedSounds.Length)]);
                        }
                    }

                    
                }
            }
        }
        // Enemies turn around at wall
        else if (colObj.tag == "EnemyWall")
        {
            // A locked-on enemy does not drop aggro at the wall, but it still turns around.
            if (myAgressiveBehavior.enabled && !myAgressiveBehavior.lockedOn && !myAgressiveBehavior.dead)
            { 
                myAgressiveBehavior.ReturnToIdle();
            }
            myIdleBehavior.TurnAround();
        }
        // Fish turn around at left and right edge of lake
        else if (colObj.tag == "Water")
        {
            myIdleBehavior.TurnAround();
        }
    }

    public void PlayAgitatedSound()
    {
        if (!myAgressiveBehavior.dead)
        {
            audio.PlayOneShot(aggrivatedSounds[Random.Range(0, aggrivatedSounds.Length)]);
        }
    }

    /* If an enemy is grabbed and released within range, reacts to the player.
     */
    public void React()
    {
        if (playerScript == null)
        {
            playerScript = SimManager.instance.curPlayer;
        }

        // Neutral enemies only turn aggressive here, after a grab and release.
        if (myBehavior == BehaveType.Aggressive || myBehavior == BehaveType.Neutral)
        {
            myIdleBehavior.enabled = false;
            myIdleBehavior.CancelAllInvokes();
            myAgressiveBehavior.enabled = true;
        }
        else if (myBehavior == BehaveType.Evasive && !myAgressiveBehavior.enabled)
        {
            myIdleBehavior.enabled = false;
            myIdleBehavior.CancelAllInvokes();
            myEvasiveBehavior.enabled = true;
        }
    }

    /* If aggressive, lock onto target until arriving at a wall or stopping event.
     */
    public void ReturnToBase(Transform lookTarget) {
        if (myAgressiveBehavior.enabled) {
            myAgressiveBehavior.ReturnToBase(lookTarget);
        }
    }

    /* Checks whether the enemy is already active.
     */
    public bool CheckIsActive()
    {
        if(myAgressiveBehavior.enabled || myEvasiveBehavior.enabled || isGrabbed)
            return true;
        else
            return false;
    }

    /* Stops behavior and returns the body transform to be grabbed.
     */
    public Transform Grabbed() {
        isGrabbed = true;
        collider.enabled = false; //Stops panning cause
        // The disappear timer stops while held, so a grabbed corpse is not sunk from the player's
        // grip.
        myAgressiveBehavior.CancelDissapears();
        myAgressiveBehavior.enabled = false;
        myEvasiveBehavior.enabled = false;
        rigidbody.useGravity = false;
        GetComponent<SmoothLookAt>().enabled = false;
        return animationBody;
    }

    /* Schedules dissapear and returns to default orientation on release from player.
     */
    public void Released() {
        // Pitch and roll reset; only the heading is kept.
        myTransform.eulerAngles = new Vector3(0.0f, myTransform.eulerAngles.y, 0.0f);
        rigidbody.useGravity = true;
        // A small downward velocity settles the body onto the ground after release.
        rigidbody.AddForce(0, -1, 0, ForceMode.VelocityChange); //Will not push into ground.
        isGrabbed = false;
        collider.enabled = true; //Allows panning cause
        // Released outside the den, the corpse timer restarts; inside, Dissappear leaves the body
        // in place.
        if (!SimManager.instance.isInDen) {
            myAgressiveBehavior.DelayedDissapear();
            isInDen = false;
        }
        else {
            isInDen = true;
        }
    }

    /* Aligns the objects forward orientation to match the current ground it is on.
     */
    void Update() {
        if (!isGrabbed) {
            //This raycast handles ground checking below the enemy
            Ray ray;
            RaycastHit hit;
            float checkDist = 1.0f;

            Vector3 rayStart = myTransform.position + new Vector3(0.0f, 0.5f, 0.0f);
            ray = new Ray(rayStart, -Vector3.up);
            // The ray starts 0.5 above the enemy and reaches 1.0, so ground from 0.5 above to 0.5
            // below the feet is found.
            if (Physics.Raycast(ray, out hit, checkDist, rayLayerMask))
            {
                if ((hit.collider.tag == "Ground") || hit.collider.tag == "OasisGround")
                {
                    // Tilts to the ground normal, keeping the heading along the slope; scaling by
                    // timeScale freezes this when paused.
                    myTransform.rotation = Quaternion.Lerp(myTransform.rotation, Quaternion.LookRotation(
                        Vector3.Exclude(hit.normal, myTransform.forward), hit.normal), 0.3f * Time.timeScale);
                    // Snaps to the hit height, which holds the enemy on the ground.
                    myTransform.position = new Vector3(myTransform.position.x, hit.point.y, myTransform.position.z);
                }
            }
        }
    }
}
