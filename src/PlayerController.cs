using UnityEngine;

public class PlayerController : MonoBehaviour
{
    public bool isStealthed;
    [SerializeField]
    private int maxHealth = 100;
    private int curHealth;

    //Enemy the player is locked onto
    public GameObject lockedEnemy;


    /* Initial setup.
     * Starts at full health.
     */
    void Awake()
    {
        curHealth = maxHealth;
    }

    /* Called by an enemy attack that lands.
     */
    public void HurtPlayer(int damage)
    {
        curHealth -= damage;
    }

    /* Drops the lock on the enemy, when it dies (onDeath) or when its target is lost.
     */
    public void UnlockFromEnemy(GameObject enemy, bool onDeath)
    {
        if (lockedEnemy == enemy)
        {
            lockedEnemy = null;
        }
    }

    public int GetCurHealth()
    {
        return curHealth;
    }
}
