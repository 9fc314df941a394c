using UnityEngine;

public class EnemyAggressiveScript : MonoBehaviour
{
    public enum Distance
    {
        tooclose, close, medium, far
    };
    public enum FightState
    {
        punching, blocking, moving, still, beaten
    };
    public enum Directions
    {
        forward, backward, left, right, still
    };

    public Animation myAnimation;
    public bool lockedOn = false;

    //Transforms and Components
    private Transform playerTransform;
    private Transform myTransform;
    private Rigidbody myRigidbody;
    private bool canDoAction = false; //Whether the enemy can attack, move, etc.


    //Enemy stats information
    public bool dead = false;
    public string enemyName;
    [SerializeField]
    private int maxHealth = 100;
    private int curHealth;
    [SerializeField]
    private int myExperience = 150;
    [SerializeField]
    private float attackDistance = 3;
    [SerializeField]
    private int attackDamage = 5;
    private int curAttackDamage;
    [SerializeField]
    private float movementSpeed = 10;
    private int initHealth;
    private int initAttack;
    private int initExperience;

    //Animation and sound information
    [SerializeField]
    private string idleAnimationName;
    [SerializeField]
    private string walkForwardAnimationName;
    [SerializeField]
    private string walkBackwardAnimationName;
    [SerializeField]
    private string hitAnimationName;
    [SerializeField]
    private string[] attackAnimationNames;
    [SerializeField]
    private string deathAnimationName;
    [SerializeField]
    private AudioClip deathSound;
    [SerializeField]
    private AudioClip attackSound;

    //Damage information and effects
    [SerializeField]
    private Transform myDamageTextPosition;
    private HUDText myDamageText;
    private UIFollowTarget myDamageTextFollowScript;
    [SerializeField]
    private ParticleSystem myStunnedParticleEffect;
    [SerializeField]
    private ParticleSystem bitParticleEffect;
    [SerializeField]
    private ParticleSystem deathParticleEffect;


    // AI control variables
    public bool oneHitWonder = false;

    private Distance playerDistance = Distance.far;
    private Directions enemyMovementState = Directions.still;
    public FightState curFightState = FightState.still;
    private bool firstApproach = true;
    private bool stunned = false;
    private PlayerController curPlayerScript; // Only used if enemy killing player is needed
    private Vector3 initBoxColSize = Vector3.zero;
    private Vector3 initBoxColPos = Vector3.zero;
    public bool canInstaKill = true;
    private int curPlayerLevel = 1;



    // Local function calls
    /* Initial setup.
     * Gets own transform and component references.
     */
    void Awake()
    {
        // Awake can run again on a pooled object, so the base stats are captured only while
        // myTransform is still unset; later runs keep the originals that level scaling multiplies
        // from.
        if (myTransform == null) // We only need the first init
        {
            curHealth = maxHealth;
            initHealth = maxHealth;
            initAttack = attackDamage;
            curAttackDamage = attackDamage;
            initExperience = myExperience;
        }

        myTransform = transform;
        myRigidbody = rigidbody;
        // A negative clip speed plays the forward walk in reverse, at 1.2 times normal, for
        // backing away.
        myAnimation[walkBackwardAnimationName].speed = -(1.2f); // Reverse of normal walk
    }

    void OnEnable()
    {
        // maxHealth may have been raised by UpdateStatsForLevel before the object is enabled, so
        // health refills to the scaled value.
        curHealth = maxHealth; //Restore health upon spawning
        dead = false;
        firstApproach = true;
        canDoAction = true;
        stunned = false;

        curFightState = FightState.moving;

        playerTransform = SimManager.instance.curPlayer.transform;
        GetComponent<SmoothLookAt>().target = playerTransform;
        GetComponent<SmoothLookAt>().enabled = true;
        // Distance checks run every 0.3 seconds rather than every frame; OnDisable and Killed
        // cancel this repeat.
        InvokeRepeating("UpdateReactions", .3f, .3f);

        //Disable all behaviors that are not critical at time of spawn
        GetComponent<EnemyEvasiveBehavior>().enabled = false;
        GetComponent<EnemyIdleBehavior>().enabled = false;
    }

    void OnDisable()
    {
        // Clean damage text references
        if (myDamageText != null)
        {
            myDamageTextFollowScript.enabled = false;
            myDamageTextFollowScript.target = null;
            myDamageTextFollowScript = null;
            myDamageText = null;
        }

        CancelInvoke("UpdateReactions");
    }

    /* Scales the enemy bsaed on player level.
     * Adjusts health, damage, and experience rewarded.
     */
    public void UpdateStatsForLevel(int playerLevel)
    {
        // Skipped until Awake has run, so the init values it scales from are set.
        if (myTransform != null)
        {
            // Health grows 25% per level above 1, damage 10% and experience 1%. At level 5 with
            // 100 base health: 100 * 2.0 = 200; damage 5 * 1.4 = 7; experience 150 * 1.04 = 156.
            maxHealth = Mathf.CeilToInt(initHealth * (1.0f + ((playerLevel - 1) / 4.0f)));
            // This scales attackDamage directly rather than initAttack; both hold the same value
            // unless attackDamage is changed elsewhere.
            curAttackDamage = Mathf.CeilToInt(attackDamage * (1.0f + ((playerLevel - 1) / 10.0f)));
            myExperience = Mathf.CeilToInt(initExperience * (1.0f + ((playerLevel - 1) / 100.0f)));

            dead = false;
            audio.Play();
            curPlayerLevel = playerLevel;
        }
    }


    /* Per frame processing.
     * Checks if enemy needs to return to idle (no attack animations, etc)
     */
    void Update()
    {
        // When no clip is playing, the last action has finished, so the enemy may act again and
        // blends back to idle.
        if (!myAnimation.isPlaying && !dead && !stunned)
        {
            canDoAction = true;
            myAnimation.CrossFade(idleAnimationName, 1);
        }
    }

    /* Physics processing to match animation speed and move direction
     */
    void FixedUpdate()
    {
        // Stunned enemies keep whatever velocity StunEnemy left, which is zero.
        if (!stunned)
        {
            Vector3 moveSpeeds = Vector3.zero;
            switch (enemyMovementState)
            {
                case Directions.forward:
                    // moveSpeeds keeps vertical velocity so gravity still applies; the walk
                    // helpers move the transform themselves.
                    moveSpeeds = new Vector3(0, myRigidbody.velocity.y, movementSpeed);
                    WalkForward(moveSpeeds);
                    break;

                case Directions.backward:
                    moveSpeeds = new Vector3(0, myRigidbody.velocity.y, -(movementSpeed));
                    WalkBackward(moveSpeeds);
                    break;

                case Directions.still:
                    myRigidbody.velocity = new Vector3(0, myRigidbody.velocity.y, 0);
                    break;

            }
        }
    }



    // Enemy AI and Combat

    /* Stops aggro and send back to idle mode.
     */
    public void ReturnToIdle()
    { 
        if (!dead)
        {
            lockedOn = false;
            // Cancels every pending invoke on this script, including UpdateReactions, AllowAction
            // and AttackHitCheck.
            CancelInvoke(); //Cancel attacks
            SimManager.instance.LoseTarget();
            firstApproach = true;
            
            GetComponent<EnemyIdleBehavior>().enabled = true;
            // Disabling this component also runs OnDisable, which releases the damage text.
            GetComponent<EnemyAggressiveScript>().enabled = false;   
            GetComponent<SmoothLookAt>().enabled = false;
        }
    }

    /* Aggressive lock on for mission directed targets.
     * Will only return to idle after a delay.
     */
    public void ReturnToBase(Transform lookTarget) {
        if (!dead)
        {
            lockedOn = true;
            playerDistance = Distance.far;
            GetComponent<SmoothLookAt>().target = lookTarget;
        
            // Restarts the 4 second timer so repeated calls extend the lock rather than stacking
            // several returns.
            CancelInvoke("ReturnToIdle");
            Invoke("ReturnToIdle", 4);
        }
    }
    
    /* Switch enemy behavior based on distance to player.
     * Enemy will aggro only when not doing anything else, and will retreat if too far.
     */
    public void UpdateReactions()
    {
        // lockedOn suspends distance checks until the ReturnToBase timer ends the lock.
        if (!dead && !lockedOn && !stunned)
        {
            float dist = Vector3.Distance(playerTransform.position, myTransform.position);

            // Bands relative to attackDistance d: beyond d+30 returns to idle at once; beyond d+10
            // is far; beyond d+1 medium; beyond d close; otherwise too close. With d = 3 these
            // edges are 33, 13, 4 and 3.
            if (dist > (attackDistance + 30))
            {
                CancelInvoke("ReturnToIdle");
                ReturnToIdle();
            }
            else if (dist > (attackDistance + 10))
            {
                // The 10 second give-up timer starts only on entering the far band, so staying far
                // does not keep resetting it.
                if (playerDistance != Distance.far)
                {
                    CancelInvoke("ReturnToIdle");
                    Invoke("ReturnToIdle", 10);
                }
                playerDistance = Distance.far;
            }
            else if (dist > (attackDistance + 1))
            {
                playerDistance = Distance.medium;
                CancelInvoke("ReturnToIdle");
            }
            else if (dist > attackDistance)
            {
                playerDistance = Distance.close;
                CancelInvoke("ReturnToIdle");
            }
            else
            {
                playerDistance = Distance.tooclose;
                CancelInvoke("ReturnToIdle");
            }

            ReactToPlayer();
        }
    }

    // Enemies react based on how far they are from the player (if they're not already busy)
    /* Behavior types based on distance to player.
     */
    private void ReactToPlayer()
    {
        if (playerDistance == Distance.far)
        {
            curFightState = FightState.moving;
            enemyMovementState = Directions.forward;
        }
        else if (playerDistance == Distance.medium)
        {
            // On the first approach the enemy always closes in, and its first close contact is
            // always an attack.
            if (!firstApproach)
            {
                // 90% chance to move in
                float randChance = Random.Range(0.0f, 1.0f);
                if (randChance <= .9)
                {
                    if (canDoAction)
                    {
                        enemyMovementState = Directions.forward;
                        curFightState = FightState.moving;
                        PauseAction();
                        // Moving blocks further decisions for one second, so the enemy does not
                        // re-roll every 0.3 second tick.
                        Invoke("AllowAction", 1.0f); // Wait until less close to move again
                    }
                }
                else // Idle
                {
                    PlayIdle();
                    curFightState = FightState.still;
                    enemyMovementState = Directions.still;
                }
            }
            else
            {
                enemyMovementState = Directions.forward;
                curFightState = FightState.moving;
            }
        }
        else if (playerDistance == Distance.close)
        {
            if (!firstApproach)
            {
                enemyMovementState = Directions.still;
                // 70% chance to attack, 20% chance to move, 10% to idle
                float randChance = Random.Range(0.0f, 1.0f);
                // One roll splits three ways: up to 0.7 attacks, up to 0.9 moves, the remaining
                // 0.1 idles.
                if (randChance <= .7f)
                {
                    if (canDoAction)
                    {
                        Attack();
                        curFightState = FightState.punching;
                    }
                }
                else if (randChance <= .9f)
                {
                    if (canDoAction)
                    {
                        // Of the moving share, 90% steps in and 10% steps back.
                        float randBack = Random.Range(0.0f, 1.0f);
                        if(randBack <= .9f){
                            enemyMovementState = Directions.forward;
                        }
                        else{
                            enemyMovementState = Directions.backward;
                        }
                        curFightState = FightState.moving;
                        PauseAction();
                        Invoke("AllowAction", 1.0f); // Wait until less close to move again
                    }
                }
                else //10% chance to stand still
                {
                    if (canDoAction)
                    {
                        PlayIdle();
                        curFightState = FightState.still;
                    }
                }
            }
            else
            {
                // This first attack ignores canDoAction.
                Attack();
                curFightState = FightState.punching;
                firstApproach = false;
            }
        }
        else if (playerDistance == Distance.tooclose)
        {
            if (canDoAction)
            {
                Attack();
                curFightState = FightState.punching;
            }
        }
    }

    // Called by player torch, makes enemy pause and then idle
    /* Stops everything and plays stunned effect.
     */
    public void StunEnemy()
    { 
        if (!dead)
        {
            // Actions stay blocked for the one second stun; UnstunEnemy restores them.
            PauseAction();
            stunned = true;
            curFightState = FightState.still;
            rigidbody.velocity = Vector3.zero;
            myStunnedParticleEffect.Play();
            // Stopping the animation would let Update fall back to idle, which the stunned flag
            // prevents.
            myAnimation.Stop();
            Invoke("UnstunEnemy", 1);
        }
    }

    private void UnstunEnemy()
    {
        AllowAction();
        stunned = false;
    }

    // Attack the player
    private void Attack()
    {
        // Stopped first so the crossfade starts the attack cleanly over any clip still running.
        myAnimation.Stop();
        audio.PlayOneShot(attackSound);
        
        // Random.Range with int bounds excludes the upper bound, so any attack clip index may be
        // picked; an empty array would throw.
        myAnimation.CrossFade(attackAnimationNames[Random.Range(0, attackAnimationNames.Length)], 0.2f);
        // Damage lands half a second into the swing, and the enemy may act again after one second.
        Invoke("AttackHitCheck", 0.5f);
        Invoke("AllowAction", 1);
        PauseAction();
        enemyMovementState = Directions.still;
    }

    private void AttackHitCheck()
    {
        if (curPlayerScript == null)
        {
            curPlayerScript = playerTransform.GetComponent<PlayerController>(); //Do this only when needed.
        }

        // The hit misses only if the player has moved into the far band since the swing began.
        if (playerDistance != Distance.far)
        {
            curPlayerScript.HurtPlayer(curAttackDamage);
        }
    }

    // These functions allow or prevent the enemy from taking an action
    private void AllowAction()
    {
        canDoAction = true;
    }

    private void PauseAction()
    {
        canDoAction = false;
    }


    // Called when enemy should be moving forward
    private void WalkForward(Vector3 moveSpeeds)
    {
        myAnimation.CrossFade(walkForwardAnimationName, 0.2f);

        // Fish are pinned to a fixed height of -2 while swimming.
        if (tag == "Fish")
        {
            myTransform.Translate(0, 0, movementSpeed * Time.deltaTime);
            myTransform.position = new Vector3(myTransform.position.x, -2.0f, myTransform.position.z);
        }
        else
        {
           myTransform.Translate(0, 0, movementSpeed * Time.deltaTime); 
        }
    }

    // Called when enemy should be moving backward
    private void WalkBackward(Vector3 moveSpeeds)
    {
        myAnimation.CrossFade(walkBackwardAnimationName, 0.2f);

        if (tag == "Fish")
        {
            myTransform.Translate(0, 0, -movementSpeed * Time.deltaTime);
            myTransform.position = new Vector3(myTransform.position.x, -2.0f, myTransform.position.z);
        }
        else
        {
            // Non-fish back away at half speed; fish keep full speed.
            myTransform.Translate(0, 0, -movementSpeed * Time.deltaTime / 2);
        }

    }

    // Called when enemy should not be moving
    private void PlayIdle()
    {
        // Skips the crossfade when already still, so a repeated idle choice does not restart the
        // blend.
        if(curFightState != FightState.still && !dead)
            myAnimation.CrossFade(idleAnimationName, 0.2f);
    }


    // If player damages enemy, get fighting or start a reaction to being hit
    /// <summary>
    /// Bitten is an event that is triggered when the player attacks the enemy.  The parameter forceCrit allows for a critical hit to be forced on the enemy,
    /// and isInstaKill deals the enemy's remaining health.
    /// </summary>
    public bool Bitten(int dmgTaken, bool forceCrit = false, bool isInstaKill = false)
    {
        if (!dead)
        {
            CancelInvoke("ReturnToIdle");

            // A hit while idle wakes this script: idle behaviour and its pending invokes stop and
            // the agitated sound plays.
            if (!enabled)
            {
                EnemyIdleBehavior idleScript = GetComponent<EnemyIdleBehavior>();
                idleScript.enabled = false;
                idleScript.CancelAllInvokes();

                GetComponent<EnemyBehaviorController>().PlayAgitatedSound();

                GetComponent<EnemyAggressiveScript>().enabled = true;
            }


            //Check if damage UI needs to be set
            if (myDamageText == null)
            {
                GetDamageText();
            }

            // Play effects if there is damage
            if (SimManager.instance.IsBloodOn())
            {
                bitParticleEffect.Play();
            }

            //1/10 chance of critical
            bool critActive = false;
            // Random.Range(0, 10) gives 0 to 9, so a crit is one in ten and triples the damage,
            // e.g. 10 becomes 30.
            if (Random.Range(0, 10) == 0 || forceCrit)
            {
                critActive = true;
                dmgTaken *= 3;
            }

            // An insta kill overrides any crit multiplier and deals exactly the remaining health,
            // shown as a crit.
            if (isInstaKill || oneHitWonder )
            {
                    critActive = true;
                    dmgTaken = curHealth;                
            }

            //Display damage number
            if (myDamageText != null)
            {
                if (critActive)
                {
                    myDamageText.Add(dmgTaken, Color.yellow, 0.5f);
                }
                else
                {
                    myDamageText.Add(dmgTaken, Color.white, 0.5f);
                }
            }

            // Health may go below zero; any value at or under zero counts as death.
            curHealth -= dmgTaken;

            if (curHealth > 0)
            {
                float randGetHit = Random.Range(0.0f, 1.0f);
                // Surviving hits play the hit reaction 30% of the time.
                if (randGetHit < 0.3f)
                {
                    myAnimation.Stop();
                    myAnimation.Play(hitAnimationName);
                }
            }
            else
            {
                Killed();
            }
            return true;
        }
        else return false;
    }

    /* Called when damage taken over time (poison)
     * No critical hits on DOTs.
     * No effects to determine if bleeding.
     */
    private void DamagedByPoison()
    {
        // Integer division gives the scaled-to-base damage ratio, rounded down: base 5 and scaled
        // 7 gives 1; scaled 10 gives 2. A zero attackDamage would throw.
        int dmgTaken = 1 * (curAttackDamage / attackDamage);

        //Check if damage UI needs to be set
        if (myDamageText == null)
        {
            GetDamageText();
        }
        


        //Display damage number
        if (myDamageText != null)
        {
            myDamageText.Add(dmgTaken, Color.white, 0.5f);
            
        }

        curHealth -= dmgTaken;
        SimManager.instance.UpdateTargetFromEnemy(this.gameObject, enemyName, GetCurHealthPercentage());
        if (curHealth <= 0)
        {
            Killed();
        }
    }

    /* Attempts to get free HUD damage text
     */
    private void GetDamageText()
    {
        // The pool may have no free text, leaving this null; damage numbers are then skipped and
        // retried on the next hit.
        myDamageText = SimManager.instance.GetFreeDamageText();
        if (myDamageText != null)
        {
            myDamageTextFollowScript = myDamageText.GetComponent<UIFollowTarget>();
            myDamageTextFollowScript.target = myDamageTextPosition;
            myDamageTextFollowScript.enabled = true;
        }
    }

    /* Handles enemy death, removing from battle and playing death effects.
     * Also sends experience reward to player.
     */
    public void Killed()
    {
        audio.Stop();
        audio.PlayOneShot(deathSound);
        curFightState = FightState.beaten;
        enemyMovementState = Directions.still;

        // Velocity can only be written on a non-kinematic body.
        if (!myRigidbody.isKinematic)
        {
            myRigidbody.velocity = Vector3.zero;
            myRigidbody.angularVelocity = Vector3.zero;
        }
        

        // Play death effects 
        if (SimManager.instance.IsBloodOn())
        {
            deathParticleEffect.Play();
        }

        //Enable rigidbody after dead
        myRigidbody.constraints = RigidbodyConstraints.None;
        myRigidbody.useGravity = true;
        // The body stays for 45 seconds before sinking and returning to the pool.
        this.Invoke("Dissappear", 45.0f);


        //Enemy behaviors
        myAnimation.Play(deathAnimationName);
        GetComponent<SmoothLookAt>().enabled = false;
        GetComponent<EnemyEvasiveBehavior>().enabled = false;
        CancelInvoke("UpdateReactions");
        CancelInvoke("UnstunEnemy");
        CancelInvoke("AttackHitCheck");

        // dead is set after the effects above; Bitten and the reaction checks test it to ignore a
        // corpse.
        dead = true;
        canDoAction = false;
        stunned = false;

        //Notify player of kill
        SimManager.instance.KilledEnemy(myExperience, this.gameObject, enemyName);

        //Unlock from enemy
        this.Invoke("LoseTarget", .2f);

        // Clean references to damage text
        if (myDamageText != null)
        {
            myDamageTextFollowScript.enabled = false;
            myDamageTextFollowScript.target = null;
            myDamageTextFollowScript = null;
            myDamageText = null;
        }

        //Unlock from an enemy if locked
        if(curPlayerScript){
           // curPlayerScript is set only once this enemy has landed an attack check, so an enemy
           // that never swung skips both unlocks.
           curPlayerScript.UnlockFromEnemy(myTransform.gameObject, true); //UnlockOnDeath
        }
    }
    
    // Wrap the Lose Target to satisfy a delayed invoke call
    private void LoseTarget()
    {
        SimManager.instance.LoseTarget();
        if (curPlayerScript)
        {
          curPlayerScript.UnlockFromEnemy(myTransform.gameObject, false); //LoseOnDeath
        }
    }
    
    /* Sink after death and return to pool.
     */
    private void Dissappear() {
        EnemyBehaviorController curController = GetComponent<EnemyBehaviorController>();
        // Grabbed corpses retry in 45 seconds; corpses in the den are never sunk or pooled.
        if (!curController.isGrabbed && !curController.isInDen) {
          // Sinks 2 units over 2 seconds, then returns to the pool a second after the tween ends.
          LeanTween.moveY(gameObject, myTransform.position.y - 2, 2.0f);
          Invoke("ReturnToPool", 3);
        }
        else if (!curController.isInDen)
        {
          Invoke("Dissappear", 45);
        }
    }
    
    // Reset dissapear timer after a grab and release
    public void DelayedDissapear() {
      Invoke("Dissappear", 45);
    }
    
    // Cancel dissapear when grabbed
    public void CancelDissapears() {
      CancelInvoke("Dissappear");
    }
    
    // Finally return the dino with pool
    private void ReturnToPool() {
      SimManager.instance.ReturnDinosaur(this.gameObject);
    }


    // State getters and setters
    public int GetCurHealth()
    {
        return curHealth;
    }

    public void SetCurHealth(int newHealth)
    {
        curHealth = newHealth;
    }

    public float GetCurHealthPercentage()
    {
        
        // maxHealth must be nonzero; health below zero gives a negative fraction.
        return (float)curHealth / maxHealth;
    }
}
