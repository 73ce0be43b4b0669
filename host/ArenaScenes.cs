/*
 * Registers a scene builder for each arena name, and each builder runs later to assemble the
 * shared ring with Ring and then add that arena's extras to the returned Arena. Register must run
 * before any builder does, because Ring instantiates the fighter prefab that Register stores in a
 * static field. The shared objects use layer 8, which Assets.Register names "Arena Triggers".
 * Objects are found later by the names given here: the builders look up "Floor" by name, and the
 * pause screen's behaviour uses "PauseScreen".
 */
using System;
using System.Collections.Generic;
using AudioTool;
using UnityEngine;
using UnityEngine.SceneManagement;
using static Build;

/// <summary>
/// The arenas: a ring of valid bounds with four fighters, the pause menu, and each arena's own
/// behaviours, so that every arena behaviour of the game runs in at least one of them.
/// </summary>
public static class ArenaScenes
{
    /// <summary>
    /// The order and spelling must match the keys of the extras dictionary in Register; a missing
    /// key throws KeyNotFoundException. Assets.Register also reads this list to fill the arena
    /// database.
    /// </summary>
    public static readonly string[] Names = { "Dohyo", "Railway", "Carousel", "Garden" };

    /// <summary>
    /// Radius of the valid-bounds ring. The floor's trigger extends one unit further, and the
    /// Railway platform uses the same 4.5.
    /// </summary>
    private const float RingRadius = 4.5f;

    /// <summary>
    /// Null until Register runs. Each scene gets Instantiate copies of it, never the prefab itself.
    /// </summary>
    private static GameObject fighterPrefab;

    /// <summary>
    /// For example, "Dohyo" gives "Assets/Scenes/Arenas/Dohyo.unity". Assets.Register stores the
    /// same string as each playable arena's scene path, so the scene that is selected and the
    /// builder that is registered agree.
    /// </summary>
    public static string Path(string arena)
    {
        return "Assets/Scenes/Arenas/" + arena + ".unity";
    }

    public static void Register()
    {
        // The prefab is built once and shared by every arena's builder.
        fighterPrefab = Fighter();
        var extras = new Dictionary<string, Action<Arena>>
        {
            { "Dohyo", arena => { } },
            { "Railway", Railway },
            { "Carousel", Carousel },
            { "Garden", Garden },
        };
        foreach (string name in Names)
        {
            // The lookup happens at registration, so a name without an entry fails here rather
            // than when the scene loads.
            Action<Arena> extra = extras[name];
            // The lambda only runs when the scene is built. Ring runs first, and its Arena is
            // passed to the extra, so every extra can rely on the ring's objects existing.
            SceneManager.AddSceneBuilder(Path(name), () => extra(Ring(name)));
        }
    }

    /// <summary>The parts every arena has: bounds, floor, fighters, particles, pause menu.</summary>
    private static Arena Ring(string name)
    {
        // Valid bounds get a single trigger circle of the ring radius. Invalid bounds start empty,
        // and only Garden adds a collider to them (the pond).
        var arena = Add<Arena>(name);
        arena.ValidArenaBounds = Bounds(arena.transform, "ValidArenaBounds");
        // The circle is a child of the bounds object, so it attaches to that object's kinematic
        // Rigidbody2D.
        var ring = Add<CircleCollider2D>("CircleArenaBounds", arena.ValidArenaBounds.transform);
        ring.radius = RingRadius;
        ring.isTrigger = true;
        ring.gameObject.layer = 8;
        arena.ValidArenaBounds.Colliders.Add(ring);
        arena.InvalidArenaBounds = Bounds(arena.transform, "InvalidArenaBounds");

        var floor = Add<SpriteRenderer>("Floor", arena.transform);
        floor.sprite = Assets.Placeholder(name + "Floor", 900, 900);
        // Garden reads this FloorMaterial back through the child named "Floor".
        floor.gameObject.AddComponent<FloorMaterial>();
        var floorArea = floor.gameObject.AddComponent<CircleCollider2D>();
        // 4.5 + 1 = 5.5, so the floor trigger still covers a fighter that is slightly past the
        // ring edge.
        floorArea.radius = RingRadius + 1;
        floorArea.isTrigger = true;

        for (int i = 0; i < 4; i++)
        {
            // The angle is π(1 + 0.5i). For i = 0 to 3 it is π, 1.5π, 2π and 2.5π, which puts the
            // fighters at (-2, 0), (0, -2), (2, 0) and (0, 2), on a radius-2 circle well inside
            // the ring.
            float angle = Mathf.PI * (1 + 0.5f * i);
            var fighter = UnityEngine.Object.Instantiate(fighterPrefab, new Vector3(2 * Mathf.Cos(angle), 2 * Mathf.Sin(angle)), Quaternion.identity);
            fighter.name = "Player" + (i + 1);
            // Players are added in index order, so Players[0] is "Player1".
            arena.Players.Add(fighter.GetComponent<PlayerController>());
        }

        var particles = Add<ParticleSystem>("EndOfRoundParticles", arena.transform);
        arena.Set("endOfRoundParticles", particles.gameObject);

        Transform canvas = Scenes.Canvas("InGameCanvas", 5, false);
        // The menu object gets the UIInGameMenu component; its animator and buttons are set on it
        // below.
        var menu = Rect("InGameMenu", canvas, 960, 540).gameObject.AddComponent<UIInGameMenu>();
        var animator = menu.gameObject.AddComponent<Animator>();
        animator.runtimeAnimatorController = Animators.InGameMenu();
        // Unscaled time lets the menu's transitions keep advancing while Time.timeScale is zero.
        animator.updateMode = AnimatorUpdateMode.UnscaledTime;
        var pause = Rect("PauseScreen", menu.transform, 960, 540, 800, 600);
        // The screen starts hidden. The "Open" state of Animators.InGameMenu shows it by this
        // exact name, and hides it again when that state is left.
        pause.gameObject.SetActive(false);
        Label(pause, "PauseTitle", "Paused", 960, 750);
        menu.Set("animator", animator).Set("resumeButton", Button(pause, "Resume", "Resume", 960, 550))
            .Set("mainMenuButton", Button(pause, "MainMenu", "Main menu", 960, 400));
        Scenes.Cursors(canvas);
        return arena;
    }

    /// <summary>
    /// Each bounds object is a kinematic Rigidbody2D on layer 8. The colliders added as its
    /// children become part of that body.
    /// </summary>
    private static ArenaBounds Bounds(Transform arena, string name)
    {
        var bounds = Add<ArenaBounds>(name, arena);
        bounds.gameObject.layer = 8;
        bounds.gameObject.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        return bounds;
    }

    /// <summary>
    /// A sumo wrestler: body, collider, animator with the fighter states, the arena trigger that
    /// the arena counts, and a collision sound.
    /// </summary>
    private static GameObject Fighter()
    {
        // Player authority is off for the fighter (localPlayerAuthority false), while the input
        // sender prefab in Assets has it on.
        GameObject fighter = Assets.NetworkPrefab("Player", false);
        var body = fighter.AddComponent<Rigidbody2D>();
        // Zero gravity keeps the top-down fighter from falling, and drag 2 slows it once no force
        // is applied.
        body.gravityScale = 0;
        body.drag = 2;
        fighter.AddComponent<CircleCollider2D>().radius = 0.5f;
        fighter.AddComponent<SpriteRenderer>().sprite = Assets.Placeholder("Wrestler");
        fighter.AddComponent<Animator>().runtimeAnimatorController = Animators.Fighter();
        fighter.AddComponent<RigidbodyMover>();
        fighter.AddComponent<Sensor>();
        var controller = fighter.AddComponent<PlayerController>();
        var particles = Assets.Prefab("RingOutParticles").AddComponent<ParticleSystem>();
        var main = particles.main;
        // The ring-out burst plays once for one second and does not loop.
        main.duration = 1;
        main.loop = false;
        controller.Set("ringOutParticles", particles.gameObject.AddComponent<AutoDespawnParticles>().Set("particleSystem", particles));

        // This small 0.2-radius trigger on layer 8 sits at the fighter's centre, separate from the
        // 0.5 body collider, and is passed the fighter's PlayerController.
        var trigger = Add<CircleCollider2D>("ArenaTrigger", fighter.transform);
        trigger.radius = 0.2f;
        trigger.isTrigger = true;
        trigger.gameObject.layer = 8;
        trigger.gameObject.AddComponent<PlayerArenaTrigger>().Set("playerController", controller);

        // The fighter is on audio layer 1, which AudioAssets names "Fighter". The collision
        // emitter's mask includes layer 1, and it plays the "Bump" event of the "Collision" bank.
        fighter.AddComponent<AudioLayerObject>().AudioLayer = new AudioLayer(1);
        var collisionSound = fighter.AddComponent<AudioEmitterOnCollision2D>();
        collisionSound.CollisionEvent = CollisionEvent.OnCollisionEnter;
        collisionSound.AudioLayerMask.AddLayer(1);
        Assets.SetBank(collisionSound, "AudioBankField", "Collision", "Bump");
        return fighter;
    }

    /// <summary>
    /// A platform that turns towards the next train's track, carrying the fighters on it, and
    /// trains that cross through a spawner.
    /// </summary>
    private static void Railway(Arena arena)
    {
        // The platform's sensor radius of 4.5 equals the ring radius, so it spans the whole ring.
        var platform = MovingFloor(arena.transform, "Platform", 4.5f);
        // A push on every physics step against a drag of 40 holds a train at about 5 units a second,
        // so fighters in its way are carried along and out rather than stopping it.
        var spawner = Spawner<ForwardMover>(arena.transform, "TrainSpawner", "Train", 1.0f, 20, 40, true, (-12, 0, -90), (0, -12, 0));
        // Both spawn points are created with SpawnManually set to true; the RailwayArena component
        // receives the spawner as "trainSpawner".
        var railway = arena.gameObject.AddComponent<RailwayArena>().Set("platform", platform.transform).Set("trainSpawner", spawner);
        Assets.SetBank(railway, "platformRotationSound", "Railway", "PlatformRotation");
        Assets.SetBank(railway, "trainWhistleSound", "Railway", "TrainWhistle");
        Assets.SetBank(railway, "trainMovementSound", "Railway", "TrainMovement");
        // StartDelay is 2 and TrainCrossingInterval is 6, both in seconds.
        railway.StartDelay = 2;
        railway.TrainCrossingInterval = 6;
    }

    /// <summary>
    /// A carousel that swings on its animator's triggers, horses orbiting the centre clear of a
    /// floor that moves to and fro.
    /// </summary>
    private static void Carousel(Arena arena)
    {
        // AnimationEventSMB calls the end-event method on components of the animator's own
        // GameObject. The Animator must therefore sit on the same object as CarouselArena for
        // WaitForPauseTime to be reached.
        var carousel = Add<CarouselArena>("Carousel", arena.transform);
        var animator = carousel.gameObject.AddComponent<Animator>();
        animator.runtimeAnimatorController = Animators.Triggered("Carousel", "WaitForPauseTime", "Clockwise", "Counterclockwise");
        carousel.Set("animator", animator);

        for (int i = 0; i < 2; i++)
        {
            // The two horses start opposite each other, at x = 3.5 and x = -3.5, inside the 4.5
            // ring. They are kinematic, so only their movers move them.
            var horse = Add<Rigidbody2D>("Horse" + (i + 1), arena.transform, i == 0 ? 3.5f : -3.5f, 0);
            horse.bodyType = RigidbodyType2D.Kinematic;
            horse.gameObject.AddComponent<CircleCollider2D>().radius = 0.4f;
            horse.gameObject.AddComponent<SpriteRenderer>().sprite = Assets.Placeholder("Horse");
            var mover = horse.gameObject.AddComponent<RigidbodyMover>();
            horse.gameObject.AddComponent<PhysicsRotator>().Set("rigidbodyMover", mover);
        }

        var floor = MovingFloor(arena.transform, "SlidingFloor", 2);
        // The sliding floor is moved along the x axis, with Period set to 1.
        var mover2 = floor.gameObject.AddComponent<TestMover>();
        mover2.Direction = new Vector2(1, 0);
        mover2.Period = 1;

        // The lantern sits at (0, 4.8), just beyond the ring. It uses the same end-event pattern
        // as the carousel, with four triggers.
        var lantern = Add<RandomAnimationActivator>("Lantern", arena.transform, 0, 4.8f);
        var lanternAnimator = lantern.gameObject.AddComponent<Animator>();
        lanternAnimator.runtimeAnimatorController = Animators.Triggered("Lantern", "WaitForPauseTime", "Animation1", "Animation2", "Animation3", "Animation4");
        lantern.Set("animator", lanternAnimator);
    }

    /// <summary>
    /// A garden: sticky grass, a pond that is out of bounds, butterflies, clouds, sparkles spawned
    /// over time, a bird flying in, a soccer ball, and balls thrown across the ring.
    /// </summary>
    private static void Garden(Arena arena)
    {
        // Ring always runs before this method, so the "Floor" child and its FloorMaterial already
        // exist.
        var grass = arena.Child("Floor").GetComponent<FloorMaterial>();
        grass.DragAddend = 1;
        grass.ChargeForceMultiplier = 0.8f;

        // Being under InvalidArenaBounds puts the pond on that body. Centred at (0, -3.3) with
        // radius 0.6, it reaches 3.9 from the centre, inside the 4.5 ring.
        var pond = Add<CircleCollider2D>("Pond", arena.InvalidArenaBounds.transform, 0, -3.3f);
        pond.radius = 0.6f;
        pond.isTrigger = true;
        pond.gameObject.layer = 8;
        pond.gameObject.AddComponent<SpriteRenderer>().sprite = Assets.Placeholder("Pond", 120, 120);
        arena.InvalidArenaBounds.Colliders.Add(pond);

        for (int i = 0; i < 2; i++)
        {
            // i * 2 - 1 places the butterflies at x = -1 and x = 1, both at y = 3.
            var butterfly = Add<Butterfly>("Butterfly" + (i + 1), arena.transform, i * 2 - 1, 3);
            butterfly.gameObject.AddComponent<SpriteRenderer>().sprite = Assets.Placeholder("Butterfly", 20, 20);
            var animator = butterfly.gameObject.AddComponent<Animator>();
            animator.runtimeAnimatorController = Animators.Single("Flutter");
            butterfly.Set("animator", animator);
            butterfly.MaxSpeed = 0.05f;
            butterfly.XMax = butterfly.YMax = 6;
            butterfly.XMin = butterfly.YMin = -6;
            butterfly.TimeMin = 1;
            butterfly.TimeMax = 3;

            // The clouds start at x = -6 and x = 2, at y = 4.
            var cloud = Add<Cloud>("Cloud" + (i + 1), arena.transform, -6 + 8 * i, 4);
            cloud.gameObject.AddComponent<SpriteRenderer>().sprite = Assets.Placeholder("Cloud", 300, 100);
            cloud.OutOfStageThreshold = 10;
            cloud.MinSpeed = 1;
            cloud.MaxSpeed = 2;
        }

        GameObject sparkle = Assets.Prefab("Sparkle");
        sparkle.AddComponent<SpriteRenderer>().sprite = Assets.Placeholder("Sparkle", 10, 10);
        var spawner = Add<ObjectSpawner>("Sparkles", arena.transform, 0, -4);
        spawner.Set("prefab", sparkle);
        // Five sparkles, spawned 0.5 to 1 apart.
        spawner.NumSparkles = 5;
        spawner.MinSpawnStep = 0.5f;
        spawner.MaxSpawnStep = 1;

        var bird = Add<MoveTowards>("Bird", arena.transform);
        bird.gameObject.AddComponent<SpriteRenderer>().sprite = Assets.Placeholder("Bird", 30, 30);
        bird.StartingDistanceFromPivot = 12;
        bird.TargetPosition = new Vector3(6, 4);
        bird.MovementDuration = 3;
        bird.MovementEaseMode = DG.Tweening.Ease.OutQuad;

        // The ball has a light body of mass 0.3 with low drag. Its Animator and spinning sprite
        // are on a child, which SoccerBall receives as objectToRotate.
        var ball = Add<Rigidbody2D>("SoccerBall", arena.transform, 0, 3);
        ball.gravityScale = 0;
        ball.drag = 0.5f;
        ball.mass = 0.3f;
        ball.gameObject.AddComponent<CircleCollider2D>().radius = 0.3f;
        var ballSprite = Add<SpriteRenderer>("BallSprite", ball.transform, 0, 3);
        ballSprite.sprite = Assets.Placeholder("Ball", 60, 60);
        var ballAnimator = ballSprite.gameObject.AddComponent<Animator>();
        ballAnimator.runtimeAnimatorController = Animators.Single("Roll");
        ball.gameObject.AddComponent<SoccerBall>().Set("rigidBody", ball).Set("animator", ballAnimator).Set("objectToRotate", ballSprite.transform);

        // There is one spawn point at (-9, 4) with rotation -10. A drag of 0 keeps each thrown
        // ball moving, and SpawnManually is false here.
        Spawner<BallThrower>(arena.transform, "BallThrower", "ThrownBall", 0.3f, 15, 0, false, (-9, 4, -10));
    }

    /// <summary>A floor that carries what stands on it, found by its sensor.</summary>
    private static MovingFloor MovingFloor(Transform arena, string name, float radius)
    {
        var floor = Add<MovingFloor>(name, arena);
        var sensor = floor.gameObject.AddComponent<CircleCollider2D>();
        sensor.radius = radius;
        sensor.isTrigger = true;
        floor.gameObject.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        floor.Set("collisionSensor", floor.gameObject.AddComponent<Sensor>());
        // The sprite size is radius × 200 pixels. For example, 4.5 gives 900 × 900, the same size
        // as the ring floor's placeholder.
        floor.gameObject.AddComponent<SpriteRenderer>().sprite = Assets.Placeholder(name, (int) (radius * 200), (int) (radius * 200));
        return floor;
    }

    /// <summary>A physics mover spawner with one body prefab and spawn points (x, y, rotation).</summary>
    private static PhysicsMoverSpawner Spawner<T>(Transform arena, string name, string bodyName, float radius, float force, float drag,
        bool spawnManually, params (float X, float Y, float Rotation)[] points) where T : PhysicsMover
    {
        // Two prefabs are made for each spawner: a mover carrying component T, and a body with a
        // Rigidbody2D. The spawner is given one of each, the body wrapped in a one-element list.
        GameObject moverPrefab = Assets.Prefab(name + "Mover");
        var mover = moverPrefab.AddComponent<T>();
        GameObject bodyPrefab = Assets.Prefab(bodyName);
        var body = bodyPrefab.AddComponent<Rigidbody2D>();
        body.gravityScale = 0;
        body.mass = 5;
        // Mass is fixed at 5, and drag varies per caller. Railway passes 40 so trains hold a
        // steady speed; BallThrower passes 0.
        body.drag = drag;
        bodyPrefab.AddComponent<CircleCollider2D>().radius = radius;
        bodyPrefab.AddComponent<SpriteRenderer>().sprite = Assets.Placeholder(bodyName, (int) (radius * 200), (int) (radius * 200));

        var spawner = Add<PhysicsMoverSpawner>(name, arena);
        spawner.PreloadCount = 2;
        spawner.SpawnManually = spawnManually;
        var spawnPoints = new List<PhysicsMoverSpawnPoint>();
        foreach (var point in points)
        {
            // Points are named by their 1-based position, for example "TrainSpawnerPoint1" and
            // "TrainSpawnerPoint2".
            var spawnPoint = Add<PhysicsMoverSpawnPoint>(name + "Point" + (spawnPoints.Count + 1), spawner.transform, point.X, point.Y);
            spawnPoint.SpawnDelay = 1;
            spawnPoint.MinSpawnInterval = 4;
            spawnPoint.MaxSpawnInterval = 6;
            // MinForce equals MaxForce, so every mover from this point gets the same force. The
            // tuple's Rotation becomes the mover's rotation.
            spawnPoint.MoverConfig = new MoverConfig { MinForce = force, MaxForce = force, Rotation = point.Rotation };
            spawnPoints.Add(spawnPoint);
        }

        spawner.Set("moverPrefab", mover).Set("prefabs", new List<Rigidbody2D> { body }).Set("spawnPoints", spawnPoints);
        return spawner;
    }
}
