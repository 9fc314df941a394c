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
        UnityEngine.Random.seed = 1;
        EnemyScene scene = new EnemyScene(behavior, type);
        scene.Spawn();
        return scene;
    }

    public static T Get<T>(object target, string field)
    {
        return (T)EnemyScene.Field(target, field).GetValue(target);
    }

    /* A trigger the enemy's perimeter meets, such as a wall or a water edge. */
    public static Collider Tagged(string tag)
    {
        GameObject edge = new GameObject(tag);
        edge.tag = tag;
        return edge.AddComponent<BoxCollider>();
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
