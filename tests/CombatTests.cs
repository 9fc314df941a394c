using UnityEngine;
using Xunit;
using static Scenes;

public class CombatTests
{
    private static bool Attacking(EnemyScene scene)
    {
        return scene.aggressive.myAnimation.IsPlaying("bite") || scene.aggressive.myAnimation.IsPlaying("claw");
    }

    [Fact]
    public void EnemyClosesInAttacksAndTheHitLandsHalfASecondLater()
    {
        EnemyScene scene = Spawned();
        scene.aggressive.enabled = true;
        Engine.Run(0.28f);
        Assert.Equal(0.0f, scene.enemy.transform.position.z);

        RunUntil(() => Attacking(scene), 5);
        Assert.True(Attacking(scene));
        Assert.InRange(Vector3.Distance(scene.enemy.transform.position, scene.player.transform.position), 0, 4);
        Assert.Equal("snap", scene.enemy.GetComponent<AudioSource>().lastPlayed.name);
        Assert.Equal(100, scene.player.GetCurHealth());
        Engine.Run(0.5f);
        Assert.Equal(93, scene.player.GetCurHealth());
    }
}
