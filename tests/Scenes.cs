using System;
using UnityEngine;
using Xunit;
using static EnemyBehaviorController;

// The engine stand-in is one shared scene, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/* The example's scene with its enemy spawned as the spawner does, the rolls fixed. */
public static class Scenes
{
    public static EnemyScene Spawned(BehaveType behavior = BehaveType.Aggressive, EnemyType type = EnemyType.fighter)
    {
        UnityEngine.Random.seed = 7;
        EnemyScene scene = new EnemyScene(behavior, type);
        scene.Spawn();
        return scene;
    }

    /* Plays frames until the condition holds, for at most the given time. */
    public static void RunUntil(Func<bool> condition, float seconds)
    {
        for (int frames = (int)(seconds / Engine.step); frames > 0 && !condition(); frames--)
        {
            Engine.Run(Engine.step);
        }
    }
}
