/*
 * Checks how the enemy takes damage from bites and poison: the health it loses, the floating
 * damage text and blood particles, and the target details pushed to sim. It then follows the steps
 * a death starts, from the reward to sinking and deactivation. Timings are checked by running the
 * engine in slices and asserting in between.
 */
using UnityEngine;
using Xunit;
using static Scenes;

public class DamageTests
{
    [Fact]
    public void ABiteWakesTheEnemyAndShowsTheDamageOverIt()
    {
        EnemyScene scene = Spawned();
        // A bite on an idle enemy returns true, makes it aggressive and plays an aggravated sound;
        // 200 minus 10 leaves 190.
        Assert.True(scene.aggressive.Bitten(10));
        Assert.False(scene.idle.enabled);
        Assert.True(scene.aggressive.enabled);
        Assert.Contains(scene.enemy.GetComponent<AudioSource>().lastPlayed, Get<AudioClip[]>(scene.controller, "aggrivatedSounds"));
        Assert.Equal(190, scene.aggressive.GetCurHealth());
        // The first damage text gets exactly one white entry of 10, and 0.1 seconds later it sits
        // 2.5 units above the enemy.
        HUDText.Entry shown = Assert.Single(scene.damageTexts[0].shown);
        Assert.Equal(10, shown.value);
        Assert.Equal(Color.white, shown.color);
        Assert.True(Get<ParticleSystem>(scene.aggressive, "bitParticleEffect").isPlaying);
        Engine.Run(0.1f);
        Vector3 over = scene.enemy.transform.position + new Vector3(0, 2.5f, 0);
        Assert.Equal(0.0f, Vector3.Distance(over, scene.damageTexts[0].transform.position), 3);
    }

    /// <summary>
    /// Rows traced from 200 health: a crit of 10 shows 30 and leaves 170, while an insta-kill or
    /// oneHitWonder shows all 200 and leaves 0, which marks the enemy dead. Every row shows yellow
    /// text.
    /// </summary>
    [Theory]
    [InlineData(true, false, false, 30, 170)]
    [InlineData(false, true, false, 200, 0)]
    [InlineData(false, false, true, 200, 0)]
    public void ACritTriplesAndAnInstaKillTakesAllThatIsLeft(bool crit, bool instaKill, bool oneHitWonder, int shown, int health)
    {
        EnemyScene scene = Spawned();
        scene.aggressive.enabled = true;
        scene.aggressive.oneHitWonder = oneHitWonder;
        scene.aggressive.Bitten(10, crit, instaKill);
        Assert.Equal(health, scene.aggressive.GetCurHealth());
        Assert.Equal(health == 0, scene.aggressive.dead);
        Assert.Equal(shown, scene.damageTexts[0].shown[0].value);
        Assert.Equal(Color.yellow, scene.damageTexts[0].shown[0].color);
    }

    [Fact]
    public void ADeadEnemyCannotBeBitten()
    {
        EnemyScene scene = Spawned();
        scene.aggressive.Killed();
        // Bitten reports false on a dead enemy.
        Assert.False(scene.aggressive.Bitten(10));
    }

    [Fact]
    public void WithoutAFreeTextOrBloodTheBiteStillLands()
    {
        EnemyScene scene = Spawned();
        // Turning blood off and enabling every text's UIFollowTarget leaves no particles or free
        // text to use, yet health still drops to 190.
        EnemyScene.Set(scene.sim, "bloodOn", false);
        foreach (HUDText text in scene.damageTexts)
        {
            text.GetComponent<UIFollowTarget>().enabled = true;
        }
        scene.aggressive.Bitten(10);
        Assert.Equal(190, scene.aggressive.GetCurHealth());
        Assert.All(scene.damageTexts, text => Assert.Empty(text.shown));
        Assert.False(Get<ParticleSystem>(scene.aggressive, "bitParticleEffect").isPlaying);
    }

    [Fact]
    public void PoisonHurtsShowsTheTargetAndKills()
    {
        EnemyScene scene = Spawned();
        scene.aggressive.enabled = true;
        // One poison tick costs 1 health and sends the enemy, its name and its health fraction to
        // sim: 199 / 200 gives 0.995.
        scene.aggressive.Invoke("DamagedByPoison", 1.0f);
        Engine.Run(1.0f);
        Assert.Equal(199, scene.aggressive.GetCurHealth());
        Assert.Same(scene.enemy, scene.sim.curTarget);
        Assert.Equal("Raptor", scene.sim.curTargetName);
        Assert.Equal(199 / 200.0f, scene.sim.curTargetHealth);

        // At 1 health the next tick kills.
        scene.aggressive.SetCurHealth(1);
        scene.aggressive.Invoke("DamagedByPoison", 0.1f);
        Engine.Run(0.1f);
        Assert.True(scene.aggressive.dead);
    }

    [Fact]
    public void ADeadEnemyRewardsUnlocksThenSinksAndReturnsToThePool()
    {
        EnemyScene scene = Spawned();
        scene.aggressive.enabled = true;
        // Waiting until the enemy has hit the player sets up an ongoing fight before the kill.
        RunUntil(() => scene.player.GetCurHealth() < 100, 5);
        scene.player.lockedEnemy = scene.enemy;
        scene.sim.UpdateTargetFromEnemy(scene.enemy, "Raptor", 1);
        // An insta-kill plays the death animation and sound, pays 156 experience and clears the
        // player's lock on this enemy.
        scene.aggressive.Bitten(10, false, true);
        Assert.True(scene.aggressive.myAnimation.IsPlaying("death"));
        Assert.Equal("death", scene.enemy.GetComponent<AudioSource>().lastPlayed.name);
        Assert.Equal(156, scene.sim.experienceEarned);
        Assert.Null(scene.player.lockedEnemy);
        // sim still holds the target at 0.1 seconds and has dropped it by 0.22.
        Engine.Run(0.1f);
        Assert.NotNull(scene.sim.curTarget);
        Engine.Run(0.12f);
        Assert.Null(scene.sim.curTarget);

        // Traced from the kill: at 46.0 seconds the body is near y -1, at 47.1 it is at -2 and
        // still active, and by 48.1 it has gone inactive.
        Engine.Run(45.78f);
        Assert.Equal(-1.0f, scene.enemy.transform.position.y, 1);
        Engine.Run(1.1f);
        Assert.Equal(-2.0f, scene.enemy.transform.position.y, 3);
        Assert.True(scene.enemy.activeSelf);
        Engine.Run(1.0f);
        Assert.False(scene.enemy.activeSelf);
    }

    [Fact]
    public void AGrabbedCorpseIsNotSunkAndTriesAgainLater()
    {
        EnemyScene scene = Spawned();
        scene.aggressive.Killed();
        // While isGrabbed is set, 48 seconds pass without sinking; once it is cleared, the enemy
        // goes inactive between 45 and 48.1 seconds later.
        scene.controller.isGrabbed = true;
        Engine.Run(48.0f);
        Assert.True(scene.enemy.activeSelf);
        Assert.Equal(0.0f, scene.enemy.transform.position.y, 3);
        scene.controller.isGrabbed = false;
        Engine.Run(45.0f);
        Assert.True(scene.enemy.activeSelf);
        Engine.Run(3.1f);
        Assert.False(scene.enemy.activeSelf);
    }
}
