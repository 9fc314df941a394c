/*
 * Builds the player, a pool of two damage texts, the SimManager that receives them, the ground and
 * last the enemy, and hands each piece to the host through public fields. The order matters: the
 * player exists before the manager that points at it, and the enemy exists before Child parents
 * objects to it. Every enemy reference is filled while the enemy is still inactive, and Spawn
 * activates it afterwards. Set and Field write fields by name, whatever their access.
 */
using System.Reflection;
using UnityEngine;

/* The scene as Unity would load it: a SimManager with its damage text pool, the player, the ground
 * and one enemy with every component and serialized value its scripts read. Objects are built
 * inactive and activated when filled, as a prefab is instantiated; private [SerializeField] fields
 * are set by reflection, as Unity's loader does.
 */
public class EnemyScene
{
    /// <summary>
    /// The ground goes on this layer, and the value set into rayLayerMask below is built from the
    /// same number, so a Physics.Raycast with that mask passes only objects on layer 9; here only
    /// the ground is on it.
    /// </summary>
    public const int GroundLayer = 9;

    public SimManager sim;
    public HUDText[] damageTexts;
    public PlayerController player;
    public Collider playerCollider;
    public GameObject ground;
    public GameObject enemy;
    public EnemyBehaviorController controller;
    public EnemyIdleBehavior idle;
    public EnemyAggressiveScript aggressive;
    public EnemyEvasiveBehavior evasive;
    public SmoothLookAt lookAt;
    /// <summary>
    /// Read only by Spawn, so it can be changed between construction and Spawn.
    /// </summary>
    public int playerLevel = 5;

    public EnemyScene(EnemyBehaviorController.BehaveType behavior, EnemyBehaviorController.EnemyType type)
    {
        // Clears the objects, the pending invokes and the clock left by any earlier scene, so a
        // second EnemyScene does not run beside the first one's objects.
        Engine.NewScene();

        GameObject playerObject = Inactive("Player");
        playerObject.tag = "Player";
        playerObject.transform.position = new Vector3(0, 0, 20);
        playerCollider = playerObject.AddComponent<BoxCollider>();
        player = playerObject.AddComponent<PlayerController>();
        playerObject.SetActive(true);

        damageTexts = new HUDText[2];
        for (int i = 0; i < damageTexts.Length; i++)
        {
            GameObject text = Inactive("DamageText");
            damageTexts[i] = text.AddComponent<HUDText>();
            // A disabled follower marks a text as free: GetFreeDamageText hands out the first text
            // whose UIFollowTarget is disabled, so both pooled texts start available.
            text.AddComponent<UIFollowTarget>().enabled = false;
            text.SetActive(true);
        }
        // Built after the player so curPlayer can be filled before the manager wakes; its Awake,
        // run by SetActive(true), makes it SimManager.instance.
        GameObject manager = Inactive("SimManager");
        sim = manager.AddComponent<SimManager>();
        sim.curPlayer = player;
        // The private pool must be in place before any enemy asks the manager for a free text.
        Set(sim, "damageTexts", damageTexts);
        manager.SetActive(true);

        ground = Inactive("Ground");
        ground.tag = "Ground";
        ground.layer = GroundLayer;
        BoxCollider groundBox = ground.AddComponent<BoxCollider>();
        // With centre (0, -0.5, 0) and size (400, 1, 400), the box spans y -1 to 0 and -200 to 200
        // on x and z, so its top face lies at y 0.
        groundBox.center = new Vector3(0, -0.5f, 0);
        groundBox.size = new Vector3(400, 1, 400);
        ground.SetActive(true);

        enemy = Inactive("Enemy");
        enemy.AddComponent<Rigidbody>();
        // With the default size 1 and centre 0.5 up, the enemy's box spans y 0 to 1 from its
        // origin and rests on the ground's top face.
        enemy.AddComponent<BoxCollider>().center = new Vector3(0, 0.5f, 0);
        enemy.AddComponent<AudioSource>();
        Animation animation = enemy.AddComponent<Animation>();
        // The one walk clip backs both "walk" and "walkBack"; each AddClip makes its own
        // AnimationState, so the two names keep separate speeds.
        AnimationClip walk = Clip("walk", 1, WrapMode.Loop);
        animation.AddClip(Clip("idle", 2, WrapMode.Loop), "idle");
        animation.AddClip(walk, "walk");
        animation.AddClip(walk, "walkBack");
        animation.AddClip(Clip("run", 0.6f, WrapMode.Loop), "run");
        animation.AddClip(Clip("hit", 0.4f, WrapMode.Once), "hit");
        animation.AddClip(Clip("bite", 0.8f, WrapMode.Once), "bite");
        animation.AddClip(Clip("claw", 0.7f, WrapMode.Once), "claw");
        animation.AddClip(Clip("death", 1.5f, WrapMode.Once), "death");
        Renderer renderer = enemy.AddComponent<Renderer>();
        controller = enemy.AddComponent<EnemyBehaviorController>();
        idle = enemy.AddComponent<EnemyIdleBehavior>();
        aggressive = enemy.AddComponent<EnemyAggressiveScript>();
        evasive = enemy.AddComponent<EnemyEvasiveBehavior>();
        lookAt = enemy.AddComponent<SmoothLookAt>();
        // These three start disabled, so activating the enemy gives OnEnable only to the
        // controller and the idle script among the enemy scripts, while Awake still runs on all of
        // them.
        aggressive.enabled = false;
        evasive.enabled = false;
        lookAt.enabled = false;

        // The controller's fields are private and are written before the enemy is activated, so
        // its Awake and OnEnable find them already filled.
        Set(controller, "myRenderer", renderer);
        Set(controller, "myBehavior", behavior);
        Set(controller, "myIdleBehavior", idle);
        Set(controller, "myAgressiveBehavior", aggressive);
        Set(controller, "myEvasiveBehavior", evasive);
        Set(controller, "aggrivatedSounds", new[] { Sound("growl", 1.0f), Sound("roar", 1.5f) });
        Set(controller, "animationBody", Child("AnimationBody", Vector3.zero).transform);
        controller.myEnemyType = type;
        Set(controller, "myMaterials", new[] { new Material { name = "Rust" }, new Material { name = "Steel" }, new Material { name = "Brass" } });
        Set(controller, "myCatNames", new[] { "Ginger", "Smokey", "Brassy" });
        Set(controller, "myBodies", new[] { Child("BodyA", Vector3.zero), Child("BodyB", Vector3.zero) });
        // Converts through LayerMask's implicit operator to a mask whose value is 512, only bit 9
        // set.
        Set(controller, "rayLayerMask", (LayerMask)(1 << GroundLayer));

        aggressive.myAnimation = animation;
        aggressive.enemyName = "Raptor";
        Set(aggressive, "idleAnimationName", "idle");
        Set(aggressive, "walkForwardAnimationName", "walk");
        Set(aggressive, "walkBackwardAnimationName", "walkBack");
        Set(aggressive, "hitAnimationName", "hit");
        Set(aggressive, "attackAnimationNames", new[] { "bite", "claw" });
        Set(aggressive, "deathAnimationName", "death");
        Set(aggressive, "deathSound", Sound("death", 2.0f));
        Set(aggressive, "attackSound", Sound("snap", 0.3f));
        Set(aggressive, "myDamageTextPosition", Child("DamageTextPosition", new Vector3(0, 2.5f, 0)).transform);
        Set(aggressive, "myStunnedParticleEffect", Child("Stunned", Vector3.zero).AddComponent<ParticleSystem>());
        Set(aggressive, "bitParticleEffect", Child("Blood", Vector3.zero).AddComponent<ParticleSystem>());
        Set(aggressive, "deathParticleEffect", Child("DeathBlood", Vector3.zero).AddComponent<ParticleSystem>());

        idle.myAnimation = animation;
        Set(idle, "walkClipName", "walk");
        evasive.myAnimation = animation;
        Set(evasive, "runClipName", "run");
    }

    /* The spawner's part: activates a pooled enemy, then scales it to the player's level. */
    public void Spawn()
    {
        // Activation comes first: it runs Awake on every script and OnEnable on the enabled ones,
        // so the aggressive script has woken before its stats are scaled.
        enemy.SetActive(true);
        aggressive.UpdateStatsForLevel(playerLevel);
    }

    public static FieldInfo Field(object target, string field)
    {
        // Searches the target's runtime type only; without FlattenHierarchy, private fields
        // declared on a base class are not found, and a name that matches nothing gives null.
        return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
    }

    public static void Set(object target, string field, object value)
    {
        // A name Field cannot find makes this throw NullReferenceException, and a value of the
        // wrong type makes SetValue throw ArgumentException.
        Field(target, field).SetValue(target, value);
    }

    private static GameObject Inactive(string name)
    {
        GameObject built = new GameObject(name);
        // The GameObject constructor makes the object active; switching it off at once keeps the
        // components added next from waking until SetActive(true).
        built.SetActive(false);
        return built;
    }

    private GameObject Child(string name, Vector3 localPosition)
    {
        GameObject child = new GameObject(name);
        // Uses the enemy field, so Child may only be called after the enemy is created;
        // localPosition is set after parenting, so the offset is relative to the enemy.
        child.transform.parent = enemy.transform;
        child.transform.localPosition = localPosition;
        return child;
    }

    private static AnimationClip Clip(string name, float length, WrapMode wrapMode)
    {
        return new AnimationClip { name = name, length = length, wrapMode = wrapMode };
    }

    private static AudioClip Sound(string name, float length)
    {
        return new AudioClip { name = name, length = length };
    }
}
