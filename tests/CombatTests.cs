/*
 * Drives a spawned aggressive enemy through its fight frame by frame with Engine.Run and RunUntil,
 * then checks its position, animations, sounds and the player's health. Each test starts from
 * Spawned, which seeds the random generator with 1, so every run sees the same rolls. Private
 * fields are read and written by name through reflection, so renaming one of them breaks these
 * tests at run time rather than at compile time.
 */
using UnityEngine;
using Xunit;
using static Scenes;

public class CombatTests
{
    /// <summary>
    /// Counts the enemy as attacking while either its bite or its claw animation plays; RunUntil
    /// polls this once per frame.
    /// </summary>
    private static bool Attacking(EnemyScene scene)
    {
        return scene.aggressive.myAnimation.IsPlaying("bite") || scene.aggressive.myAnimation.IsPlaying("claw");
    }

    [Fact]
    public void EnemyClosesInAttacksAndTheHitLandsHalfASecondLater()
    {
        EnemyScene scene = Spawned();
        scene.aggressive.enabled = true;
        // The enemy must still be at z 0 here; the RunUntil below then allows up to 5 seconds for
        // it to close in and start an attack.
        Engine.Run(0.28f);
        Assert.Equal(0.0f, scene.enemy.transform.position.z);

        RunUntil(() => Attacking(scene), 5);
        Assert.True(Attacking(scene));
        Assert.InRange(Vector3.Distance(scene.enemy.transform.position, scene.player.transform.position), 0, 4);
        Assert.Equal("snap", scene.enemy.GetComponent<AudioSource>().lastPlayed.name);
        // When the attack starts the player is still at 100 health; the loss of 7 shows only after
        // another 0.5 seconds.
        Assert.Equal(100, scene.player.GetCurHealth());
        Engine.Run(0.5f);
        Assert.Equal(93, scene.player.GetCurHealth());
    }

    [Fact]
    public void BeyondAttackDistancePlusThirtyTheEnemyGoesBackToIdleAtOnce()
    {
        EnemyScene scene = Spawned();
        // At 34 units out along z, the enemy drops its aggression and goes idle within 0.3
        // seconds, with no timer involved.
        scene.player.transform.position = new Vector3(0, 0, 34);
        scene.aggressive.enabled = true;
        Engine.Run(0.3f);
        Assert.False(scene.aggressive.enabled);
        Assert.True(scene.idle.enabled);
    }

    [Fact]
    public void TenSecondsInTheFarBandSendTheEnemyBackToIdle()
    {
        EnemyScene scene = Spawned();
        // A movementSpeed of 0 keeps the enemy at the origin, so only the player's position sets
        // the distance.
        EnemyScene.Set(scene.aggressive, "movementSpeed", 0.0f);
        scene.player.transform.position = new Vector3(0, 0, 10);
        scene.aggressive.enabled = true;
        Engine.Run(0.3f);
        scene.player.transform.position = new Vector3(0, 0, 20);
        // Traced: after 10.2 seconds with the player at 20 the enemy is still aggressive, and
        // after 10.4 seconds it is idle, so the limit falls between the two.
        Engine.Run(10.2f);
        Assert.True(scene.aggressive.enabled);
        Engine.Run(0.2f);
        Assert.False(scene.aggressive.enabled);
        Assert.True(scene.idle.enabled);
    }

    [Fact]
    public void TheHitMissesOnceThePlayerIsInTheFarBand()
    {
        EnemyScene scene = Spawned();
        scene.aggressive.enabled = true;
        RunUntil(() => Attacking(scene), 5);
        // Moving the player 15 units further along z after the attack has begun makes the pending
        // hit miss; 0.6 seconds covers the 0.5-second delay from the first test.
        scene.player.transform.position = scene.player.transform.position + new Vector3(0, 0, 15);
        Engine.Run(0.6f);
        Assert.Equal(100, scene.player.GetCurHealth());
    }

    [Fact]
    public void MissionLockOnLooksAtTheTargetPausesDistanceChecksAndEndsInIdle()
    {
        EnemyScene scene = Spawned();
        scene.aggressive.enabled = true;
        Transform target = new GameObject("Base").transform;
        target.position = new Vector3(20, 0, 0);
        // On an aggressive enemy, ReturnToBase sets lockedOn and points the look-at component at
        // the given transform.
        scene.controller.ReturnToBase(target);
        Assert.True(scene.aggressive.lockedOn);
        Assert.Same(target, scene.lookAt.target);
        // For 3.9 seconds the enemy stays aggressive, does not move along z and turns to face the
        // target at (20, 0, 0), a yaw of 90; by 4.1 seconds it has dropped both the lock and its
        // aggression.
        Engine.Run(3.9f);
        Assert.True(scene.aggressive.enabled);
        Assert.Equal(0.0f, scene.enemy.transform.position.z, 3);
        Assert.Equal(90.0f, scene.enemy.transform.eulerAngles.y, 0);
        Engine.Run(0.2f);
        Assert.False(scene.aggressive.enabled);
        Assert.False(scene.aggressive.lockedOn);
        Assert.True(scene.idle.enabled);
    }

    [Fact]
    public void AnIdleEnemyIgnoresTheMission()
    {
        EnemyScene scene = Spawned();
        // Aggressive was never enabled here, so the enemy is idle and the lock is refused.
        scene.controller.ReturnToBase(scene.player.transform);
        Assert.False(scene.aggressive.lockedOn);
    }

    [Fact]
    public void AStunnedEnemyStandsStillForASecond()
    {
        EnemyScene scene = Spawned();
        scene.aggressive.enabled = true;
        Engine.Run(1.0f);
        Rigidbody body = scene.enemy.GetComponent<Rigidbody>();
        // A velocity is set first so that the test can show StunEnemy zeroing it.
        body.velocity = new Vector3(1, 0, 1);
        scene.aggressive.StunEnemy();
        float z = scene.enemy.transform.position.z;
        Assert.Equal(Vector3.zero, body.velocity);
        Assert.True(Get<ParticleSystem>(scene.aggressive, "myStunnedParticleEffect").isPlaying);
        // z stays fixed for 0.9 seconds after the stun and has grown by 1.4 seconds, which
        // brackets the one-second stand-still.
        Engine.Run(0.9f);
        Assert.Equal(z, scene.enemy.transform.position.z);
        Engine.Run(0.5f);
        Assert.True(scene.enemy.transform.position.z > z);
    }

    [Fact]
    public void ADeadEnemyIgnoresTheStun()
    {
        EnemyScene scene = Spawned();
        scene.aggressive.Killed();
        scene.aggressive.StunEnemy();
        Assert.False(Get<ParticleSystem>(scene.aggressive, "myStunnedParticleEffect").isPlaying);
    }

    [Fact]
    public void StatsScaleWithThePlayersLevel()
    {
        EnemyScene scene = Spawned();
        scene.aggressive.enabled = true;
        // With the scene's level applied at spawn, the enemy has 200 health and 7 attack damage,
        // and killing it adds 156 experience.
        Assert.Equal(200, scene.aggressive.GetCurHealth());
        Assert.Equal(7, Get<int>(scene.aggressive, "curAttackDamage"));
        scene.aggressive.Killed();
        Assert.Equal(156, scene.sim.experienceEarned);
    }

    [Fact]
    public void StatsDoNotScaleBeforeAwake()
    {
        // The scene is built without Spawn, so the level 5 update comes before the object is
        // activated; the enemy afterwards still has 100 health and 5 damage.
        EnemyScene scene = new EnemyScene(EnemyBehaviorController.BehaveType.Aggressive, EnemyBehaviorController.EnemyType.fighter);
        scene.aggressive.UpdateStatsForLevel(5);
        scene.enemy.SetActive(true);
        scene.aggressive.enabled = true;
        Assert.Equal(100, scene.aggressive.GetCurHealth());
        Assert.Equal(5, Get<int>(scene.aggressive, "curAttackDamage"));
    }
}
