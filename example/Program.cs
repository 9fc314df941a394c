/*
 * Runs the encounter in phases and prints the results after each: spawn, idle wandering, repeated
 * breaches until the aggressive script is enabled, a wait for the first hit, bites until death,
 * then the sinking corpse and its return to the pool. Each loop has a cap, so the program ends
 * even if a phase never reaches its condition.
 */
using System;
using UnityEngine;

/* The host's part: loads the scene, spawns an enemy as the game's spawner does and plays one short
 * encounter, printing what the scripts computed at each step.
 */
public static class Program
{
    public static void Main()
    {
        EnemyScene scene = new EnemyScene(EnemyBehaviorController.BehaveType.Aggressive, EnemyBehaviorController.EnemyType.fighter);
        EnemyAggressiveScript enemy = scene.aggressive;
        Transform enemyTransform = scene.enemy.transform;
        PlayerController player = scene.player;

        scene.Spawn();
        Console.WriteLine("spawned " + enemy.enemyName + " for player level " + scene.playerLevel + " at " + enemyTransform.position +
            ", material " + scene.enemy.GetComponent<Renderer>().material.name + ", health " + enemy.GetCurHealth());
        Engine.Run(2.0f);
        Console.WriteLine("idle for 2 s, walked to " + enemyTransform.position);

        int breaches = 1;
        // PerimeterBreach is called once before the loop and again after each 0.5 s, up to 50
        // calls in all; breaches counts the calls, so 1 means the first call made the enemy
        // aggressive.
        for (scene.controller.PerimeterBreach(scene.playerCollider); !enemy.enabled && breaches < 50; breaches++)
        {
            Engine.Run(0.5f);
            scene.controller.PerimeterBreach(scene.playerCollider);
        }
        Console.WriteLine("player breaches the perimeter (" + breaches + " tries): aggressive " + enemy.enabled + ", idle " + scene.idle.enabled +
            ", looks at the player " + scene.lookAt.enabled + ", sound " + scene.enemy.GetComponent<AudioSource>().lastPlayed.name +
            ", health refilled to " + enemy.GetCurHealth());

        int playerHealth = player.GetCurHealth();
        // Waits in 0.1 s steps, at most 10 s, until the player's health differs from the value
        // read just before.
        for (int i = 0; i < 100 && player.GetCurHealth() == playerHealth; i++)
        {
            Engine.Run(0.1f);
        }
        Console.WriteLine("enemy closes in to " + enemyTransform.position + ", " + Vector3.Distance(enemyTransform.position, player.transform.position).ToString("F1") +
            " from the player, and hits: player's health " + playerHealth + " -> " + player.GetCurHealth());

        player.lockedEnemy = scene.enemy;
        for (int i = 0; i < 50 && !enemy.dead; i++)
        {
            enemy.Bitten(35);
            // Takes the newest entry of the first pooled text; if that list is empty the index is
            // -1 and this throws ArgumentOutOfRangeException.
            HUDText.Entry shown = scene.damageTexts[0].shown[scene.damageTexts[0].shown.Count - 1];
            Console.WriteLine("player bites for " + shown.value + (shown.color.Equals(Color.yellow) ? " (critical)" : "") +
                ": enemy's health " + enemy.GetCurHealth() + ", player's health " + player.GetCurHealth());
            Engine.Run(0.5f);
        }
        Console.WriteLine("enemy dead: experience earned " + scene.sim.experienceEarned + ", player locked on " + (player.lockedEnemy != null) +
            ", target " + (scene.sim.curTarget != null ? scene.sim.curTarget.name : "none"));

        Engine.Run(45.0f);
        Console.WriteLine("45 s later the corpse sinks: y " + enemyTransform.position.y.ToString("F2"));
        Engine.Run(2.0f);
        Console.WriteLine("2 s later: y " + enemyTransform.position.y.ToString("F2"));
        Engine.Run(1.0f);
        Console.WriteLine("1 s later it is back in the pool: active " + scene.enemy.activeSelf);
    }
}
