/*
 * Follows an evasive enemy from a breach through its flight and a spook, then back to idle.
 */
using UnityEngine;
using Xunit;
using static Scenes;

public class EvasiveTests
{
    /// <summary>
    /// Maps the yaw from 0..360 onto -180..180 so that headings near 0 compare directly; 350
    /// becomes -10.
    /// </summary>
    private static float Heading(EnemyScene scene)
    {
        float y = scene.enemy.transform.eulerAngles.y;
        return y > 180 ? y - 360 : y;
    }

    [Fact]
    public void AFleeingEnemyRunsOffAndASpookRenewsTheFlight()
    {
        EnemyScene scene = Spawned(EnemyBehaviorController.BehaveType.Evasive);
        EnemyScene.Set(scene.controller, "chanceToReact", 1.0f);
        scene.controller.PerimeterBreach(scene.playerCollider);
        Assert.InRange(Heading(scene), -30, 30);
        Assert.True(scene.evasive.myAnimation.IsPlaying("run"));
        Vector3 start = scene.enemy.transform.position;
        Engine.Run(1.0f);
        // Flight covers 5 units per second; a spook 9 seconds in turns the enemy by at most 90
        // degrees and keeps it fleeing for 9.9 more seconds but not for 10.1.
        Assert.Equal(5.0f, Vector3.Distance(start, scene.enemy.transform.position), 2);

        Engine.Run(8.0f);
        float heading = Heading(scene);
        scene.evasive.Spooked();
        Assert.InRange(Heading(scene) - heading, -90, 90);
        Engine.Run(9.9f);
        Assert.True(scene.evasive.enabled);
        Engine.Run(0.2f);
        Assert.False(scene.evasive.enabled);
        Assert.True(scene.idle.enabled);
    }
}
