using UnityEngine;

public class SimManager : MonoBehaviour
{
    public static SimManager instance;

    public PlayerController curPlayer;
    public bool isInDen;
    [SerializeField]
    private bool bloodOn = true;
    [SerializeField]
    private HUDText[] damageTexts;

    //Target shown to the player
    public GameObject curTarget;
    public string curTargetName;
    public float curTargetHealth;

    //Reward earned by the player
    public int experienceEarned;


    /* Initial setup.
     * Makes this manager the one the enemies reach.
     */
    void Awake()
    {
        instance = this;
    }

    public bool IsBloodOn()
    {
        return bloodOn;
    }

    /* Shows the enemy as the player's target, with its health fraction.
     */
    public void UpdateTargetFromEnemy(GameObject enemy, string enemyName, float healthPercentage)
    {
        curTarget = enemy;
        curTargetName = enemyName;
        curTargetHealth = healthPercentage;
    }

    /* Clears the target shown to the player.
     */
    public void LoseTarget()
    {
        curTarget = null;
        curTargetName = null;
        curTargetHealth = 0.0f;
    }

    /* Adds a killed enemy's experience to the player's reward.
     */
    public void KilledEnemy(int experience, GameObject enemy, string enemyName)
    {
        experienceEarned += experience;
    }

    /* Hands out a damage text that follows nothing, or null when all are in use.
     */
    public HUDText GetFreeDamageText()
    {
        foreach (HUDText damageText in damageTexts)
        {
            if (!damageText.GetComponent<UIFollowTarget>().enabled)
            {
                return damageText;
            }
        }
        return null;
    }

    /* Puts the enemy back in the pool for the next spawn.
     */
    public void ReturnDinosaur(GameObject enemy)
    {
        enemy.SetActive(false);
    }
}
