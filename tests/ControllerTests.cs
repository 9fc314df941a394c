/*
 * Checks the enemy behavior controller: how a spawn picks a body, material and name, and how a
 * perimeter breach by the player or by a tagged edge switches between the idle, aggressive and
 * evasive components. It also covers how a corpse is grabbed and released, and how the enemy is
 * kept on the ground. Each test uses a freshly spawned scene with a fixed seed, and sets
 * chanceToReact wherever the result must not depend on a roll.
 */
using UnityEngine;
using Xunit;
using static EnemyBehaviorController;
using static Scenes;

public class ControllerTests
{
    [Fact]
    public void SpawnShowsOneBodyWithItsMaterialAndCatNameAndLeavesTheDen()
    {
        EnemyScene scene = Spawned(type: EnemyType.cat);
        // The material and the cat name both come from myMatIndex, so the two arrays must stay in
        // step.
        int index = scene.controller.myMatIndex;
        Assert.Same(Get<Material[]>(scene.controller, "myMaterials")[index], scene.enemy.GetComponent<Renderer>().material);
        Assert.Equal(Get<string[]>(scene.controller, "myCatNames")[index], scene.aggressive.enemyName);

        // Reactivating the enemy while isInDen is set must leave exactly one body active and clear
        // the flag.
        scene.controller.isInDen = true;
        scene.enemy.SetActive(false);
        scene.enemy.SetActive(true);
        Assert.Single(Get<GameObject[]>(scene.controller, "myBodies"), body => body.activeSelf);
        Assert.False(scene.controller.isInDen);
    }

    [Fact]
    public void ABirdHasNoGravityFromItsFirstSpawn()
    {
        // Gravity must already be off right after the first spawn.
        EnemyScene scene = Spawned(type: EnemyType.bird);
        Assert.False(scene.enemy.GetComponent<Rigidbody>().useGravity);
    }

    [Fact]
    public void BreachTurnsAnAggressiveEnemyOnThePlayer()
    {
        EnemyScene scene = Spawned();
        // A chance of 1.0 makes the reaction happen in this test; 0.0 is used further down for the
        // case where it does not.
        EnemyScene.Set(scene.controller, "chanceToReact", 1.0f);
        Assert.True(scene.idle.IsInvoking("Wander"));
        // The breach must both disable idle and cancel its pending Wander invoke.
        scene.controller.PerimeterBreach(scene.playerCollider);
        Assert.False(scene.idle.enabled);
        Assert.False(scene.idle.IsInvoking("Wander"));
        Assert.True(scene.aggressive.enabled);
        Assert.True(scene.lookAt.enabled);
        Assert.Same(scene.player.transform, scene.lookAt.target);
        Assert.Contains(scene.enemy.GetComponent<AudioSource>().lastPlayed, Get<AudioClip[]>(scene.controller, "aggrivatedSounds"));
    }

    [Fact]
    public void BreachMakesAnEvasiveEnemyFlee()
    {
        EnemyScene scene = Spawned(BehaveType.Evasive);
        EnemyScene.Set(scene.controller, "chanceToReact", 1.0f);
        scene.controller.PerimeterBreach(scene.playerCollider);
        Assert.False(scene.idle.enabled);
        Assert.True(scene.evasive.enabled);
        Assert.False(scene.aggressive.enabled);
    }

    [Theory]
    [InlineData("stealthed")]
    [InlineData("roll fails")]
    [InlineData("dead")]
    public void BreachLeavesTheEnemyIdle(string reason)
    {
        EnemyScene scene = Spawned();
        // Each case blocks the reaction for a different reason: a zero chance, a stealthed player,
        // or an enemy that is already dead. In all three, idle stays on.
        EnemyScene.Set(scene.controller, "chanceToReact", reason == "roll fails" ? 0.0f : 1.0f);
        scene.player.isStealthed = reason == "stealthed";
        if (reason == "dead")
        {
            scene.aggressive.Killed();
        }
        scene.controller.PerimeterBreach(scene.playerCollider);
        Assert.True(scene.idle.enabled);
        Assert.False(scene.aggressive.enabled);
    }

    [Theory]
    [InlineData(BehaveType.Aggressive)]
    [InlineData(BehaveType.Evasive)]
    public void AFightingEnemyIsNotRetriggered(BehaveType behavior)
    {
        EnemyScene scene = Spawned(behavior);
        EnemyScene.Set(scene.controller, "chanceToReact", 1.0f);
        // Bitten(1) makes the enemy aggressive under both behaviors, and a speed of 0 keeps it in
        // place. Clearing lastPlayed lets the test show that the later breach plays no sound.
        EnemyScene.Set(scene.aggressive, "movementSpeed", 0.0f);
        scene.aggressive.Bitten(1);
        Engine.Run(2.0f);
        AudioSource audio = scene.enemy.GetComponent<AudioSource>();
        audio.lastPlayed = null;
        scene.controller.PerimeterBreach(scene.playerCollider);
        Assert.Null(audio.lastPlayed);
        Assert.True(scene.aggressive.enabled);
        Assert.False(scene.evasive.enabled);
    }

    [Fact]
    public void IdleEnemyWalksForwardAndTurnsAroundAtAWall()
    {
        EnemyScene scene = Spawned();
        // Idle walking covers 2 units along z in one second here; after the wall turns the enemy
        // to a yaw of 180, one more second brings it back to z 0.
        Engine.Run(1.0f);
        Assert.Equal(2.0f, scene.enemy.transform.position.z, 2);
        scene.controller.PerimeterBreach(Tagged("EnemyWall"));
        Assert.Equal(180.0f, scene.enemy.transform.eulerAngles.y, 2);
        Engine.Run(1.0f);
        Assert.Equal(0.0f, scene.enemy.transform.position.z, 2);
    }

    /// <summary>
    /// Rows: a wall ends aggression without lock-on, a wall with lock-on does not, and water never
    /// does; in every row the enemy turns round by 180 degrees.
    /// </summary>
    [Theory]
    [InlineData("EnemyWall", false, false)]
    [InlineData("EnemyWall", true, true)]
    [InlineData("Water", false, true)]
    public void AnAggressiveEnemyTurnsAtAnEdgeAndDropsAggroOnlyAtAWallUnlessLockedOn(string edge, bool lockedOn, bool staysAggressive)
    {
        EnemyScene scene = Spawned();
        scene.aggressive.enabled = true;
        scene.aggressive.lockedOn = lockedOn;
        scene.controller.PerimeterBreach(Tagged(edge));
        Assert.Equal(180.0f, scene.enemy.transform.eulerAngles.y, 2);
        Assert.Equal(staysAggressive, scene.aggressive.enabled);
        Assert.Equal(!staysAggressive, scene.idle.enabled);
    }

    [Fact]
    public void AGrabbedCorpseIsHeldThenReleasedOntoTheGroundWithItsTimerRestarted()
    {
        EnemyScene scene = Spawned();
        scene.aggressive.enabled = true;
        scene.aggressive.Killed();
        // Grabbing a corpse returns its animation body for the holder, turns off the collider,
        // aggression, gravity and look-at, and cancels the pending Dissappear, while CheckIsActive
        // reports true.
        Transform held = scene.controller.Grabbed();
        Rigidbody body = scene.enemy.GetComponent<Rigidbody>();
        Assert.Same(Get<Transform>(scene.controller, "animationBody"), held);
        Assert.False(scene.enemy.GetComponent<Collider>().enabled);
        Assert.False(scene.aggressive.enabled);
        Assert.False(body.useGravity);
        Assert.False(scene.lookAt.enabled);
        Assert.False(scene.aggressive.IsInvoking("Dissappear"));
        Assert.True(scene.controller.CheckIsActive());

        // The tilted pose set before Released lets the test show that release zeroes pitch and
        // roll but keeps the 90-degree yaw.
        scene.enemy.transform.eulerAngles = new Vector3(20, 90, 10);
        scene.controller.Released();
        Vector3 angles = scene.enemy.transform.eulerAngles;
        Assert.Equal(0.0f, angles.x, 2);
        Assert.Equal(90.0f, angles.y, 2);
        Assert.Equal(0.0f, angles.z, 2);
        Assert.True(body.useGravity);
        Assert.True(scene.enemy.GetComponent<Collider>().enabled);
        // After release the body falls at -1 along y, Dissappear is scheduled again and
        // CheckIsActive goes false.
        Assert.Equal(-1.0f, body.velocity.y);
        Assert.True(scene.aggressive.IsInvoking("Dissappear"));
        Assert.False(scene.controller.isInDen);
        Assert.False(scene.controller.CheckIsActive());
    }

    [Fact]
    public void ACorpseReleasedInTheDenStays()
    {
        EnemyScene scene = Spawned();
        scene.aggressive.Killed();
        scene.controller.Grabbed();
        // Released takes the den state from sim, so here the corpse stays active and on the ground
        // for 50 seconds, longer than a corpse outside the den lasts in DamageTests.
        scene.sim.isInDen = true;
        scene.controller.Released();
        Assert.True(scene.controller.isInDen);
        Engine.Run(50.0f);
        Assert.True(scene.enemy.activeSelf);
        Assert.Equal(0.0f, scene.enemy.transform.position.y, 2);
    }

    [Theory]
    [InlineData(BehaveType.Aggressive, true)]
    [InlineData(BehaveType.Neutral, true)]
    [InlineData(BehaveType.Evasive, false)]
    public void ReactTurnsTheEnemyAggressiveOrMakesItFlee(BehaveType behavior, bool aggressive)
    {
        // Neutral reacts like Aggressive; only Evasive flees.
        EnemyScene scene = Spawned(behavior);
        scene.controller.React();
        Assert.False(scene.idle.enabled);
        Assert.Equal(aggressive, scene.aggressive.enabled);
        Assert.Equal(!aggressive, scene.evasive.enabled);
    }

    [Fact]
    public void AnEnemyStandsOnTheGroundAndLevelsToIt()
    {
        EnemyScene scene = Spawned();
        // Starting 0.4 above the ground with a 20-degree pitch, the enemy needs only half a second
        // to snap down to y 0 and level out.
        scene.enemy.transform.position = new Vector3(0, 0.4f, 0);
        scene.enemy.transform.eulerAngles = new Vector3(20, 0, 0);
        Engine.Run(0.5f);
        Assert.Equal(0.0f, scene.enemy.transform.position.y, 3);
        Assert.Equal(0.0f, scene.enemy.transform.eulerAngles.x, 1);
    }

    /// <summary>
    /// Traced: from -0.4 the enemy is lifted to 0; from 0.6 the ground is out of reach and y stays
    /// 0.6; a grabbed enemy at 0.4 is left where it is.
    /// </summary>
    [Theory]
    [InlineData(-0.4f, false, 0.0f)]
    [InlineData(0.6f, false, 0.6f)]
    [InlineData(0.4f, true, 0.4f)]
    public void GroundIsFoundWithinHalfAUnitOfTheFeetUnlessGrabbed(float height, bool grabbed, float expected)
    {
        EnemyScene scene = Spawned();
        if (grabbed)
        {
            scene.controller.Grabbed();
        }
        scene.enemy.transform.position = new Vector3(0, height, 0);
        Engine.Run(0.5f);
        Assert.Equal(expected, scene.enemy.transform.position.y, 3);
    }
}
