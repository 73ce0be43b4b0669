/*
 * Runs a repeating train crossing on a fixed-update coroutine that ends together with the game
 * object. After StartDelay, each cycle picks a ready spawn point and turns the platform to line up
 * with it while a rotation sound plays. It then waits, starts the whistle and movement sounds,
 * waits again, asks the spawner to spawn at that point and waits TrainCrossingInterval. OnDestroy
 * stops every instance still emitted by the three audio events.
 */
using UnityEngine;
using MovementEffects;

public class RailwayArena : MonoBehaviour
{
    [SerializeField] private Transform platform;
    [SerializeField] private PhysicsMoverSpawner trainSpawner;

    [SerializeField] AudioTool.AudioBankField platformRotationSound;
    [SerializeField] AudioTool.AudioBankField trainWhistleSound;
    [SerializeField] AudioTool.AudioBankField trainMovementSound;

    private AudioTool.AudioEvent platformRotationAudioEvent;
    private AudioTool.AudioEvent trainWhistleSoundEvent;
    private AudioTool.AudioEvent trainMovementSoundEvent;

    public float StartDelay = 5.0f;
    public float TrainCrossingInterval = 10.0f;
    public float DelayBeforeTrainSound = 2.0f;
    public float DelayBeforeTrainSpawn = 2.0f;
    public float PlatformRotationSpeed = 30.0f;
    public float PlatformRotationOffset = 90.0f;

    protected void Awake()
    {
        Timing.RunCoroutine(UpdateRoutine().CancelWith(gameObject), Segment.FixedUpdate);
    }

    protected void OnDestroy()
    {
        if (platformRotationAudioEvent != null)
            platformRotationAudioEvent.StopAllEmittedInstances();
        if (trainWhistleSoundEvent != null)
            trainWhistleSoundEvent.StopAllEmittedInstances();
        if (trainMovementSoundEvent != null)
            trainMovementSoundEvent.StopAllEmittedInstances();
    }

    protected System.Collections.Generic.IEnumerator<float> UpdateRoutine()
    {
        yield return Timing.WaitForSeconds(StartDelay);

        while (true)
        {
            // In the FixedUpdate segment, one frame here is one physics step.
            while(trainSpawner.ReadySpawnPointsCount == 0)
                yield return Timing.WaitForOneFrame;

            PhysicsMoverSpawnPoint spawnPoint = null;
            // Random indices are retried within the same step until a non-null point reports
            // IsReady; the loop does not yield between tries.
            while (spawnPoint == null || !spawnPoint.IsReady)
            {
                spawnPoint = trainSpawner.GetSpawnPoint(Random.Range(0, trainSpawner.SpawnPointsCount));
            }

            // The platform may turn to the target or to its opposite, whichever is nearer. For
            // example, current 10 and target 200 are 170 apart, but 190 is only 10 from 200, so
            // the target becomes 380, the same heading as 20.
            float targetPlatformRotation = YMath.Repeat(spawnPoint.MoverConfig.Rotation + PlatformRotationOffset, 0.0f, 360.0f);
            float currentPlatformRotation = platform.rotation.eulerAngles.z;
            float currentPlatformRotationPlus180 = YMath.Repeat(currentPlatformRotation + 180.0f, 0.0f, 360.0f);
            float rotationDifference = Mathf.Abs(Mathf.DeltaAngle(currentPlatformRotation, targetPlatformRotation));
            float rotationPlus180Difference = Mathf.Abs(Mathf.DeltaAngle(currentPlatformRotationPlus180, targetPlatformRotation));

            if (rotationPlus180Difference < rotationDifference)
                targetPlatformRotation += 180.0f;

            platformRotationAudioEvent = platformRotationSound.PlayDefaultEvent();
            // The rotation sound is stopped only after the rotation coroutine has finished.
            yield return Timing.WaitUntilDone(Timing.RunCoroutine(RotatePlatformRoutine(targetPlatformRotation), Segment.FixedUpdate));
            platformRotationAudioEvent.Stop(true);

            yield return Timing.WaitForSeconds(DelayBeforeTrainSound);

            trainWhistleSoundEvent = trainWhistleSound.PlayDefaultEvent();
            trainMovementSoundEvent = trainMovementSound.PlayDefaultEvent();

            yield return Timing.WaitForSeconds(DelayBeforeTrainSpawn);

            Rigidbody2D spawnedObject;
            // Spawn returns false if the point has left the spawner's ready list since it was
            // chosen, or if no instance could be made.
            if (!trainSpawner.Spawn(spawnPoint, out spawnedObject))
                Debug.LogError("Train Spawner failed spawning a train!");

            yield return Timing.WaitForSeconds(TrainCrossingInterval);
        }
    }

    /// <summary>
    /// Splits the turn into whole steps of PlatformRotationSpeed times the fixed step, runs one
    /// step fewer than that count, and then snaps to the target. At 30 degrees per second and 0.02
    /// s, a 10-degree turn needs 17 steps: 16 of 0.6 degrees, then a snap of 0.4. A zero turn just
    /// snaps.
    /// </summary>
    protected System.Collections.Generic.IEnumerator<float> RotatePlatformRoutine(float rotation)
    {
        var targetRotation = Quaternion.Euler(0, 0, rotation);
        var rotationPerFrame = PlatformRotationSpeed * Time.fixedDeltaTime;
        int animationFrames = Mathf.CeilToInt(Mathf.Abs(Mathf.DeltaAngle(platform.rotation.eulerAngles.z, rotation)) / rotationPerFrame);

        for (int i = 0; i < animationFrames - 1; i++)
        {
            platform.rotation = Quaternion.RotateTowards(platform.rotation, targetRotation, rotationPerFrame);
            yield return Timing.WaitForOneFrame;
        }

        platform.rotation = targetRotation;
    }
}
