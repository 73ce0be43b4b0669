/*
 * Waits a random pause and then fires one of four animator triggers chosen at random. Start runs
 * this once, and each call to WaitForPauseTime starts another pause and trigger; overlapping calls
 * run side by side.
 */
using UnityEngine;
using System.Collections.Generic;
using MovementEffects;

public class RandomAnimationActivator : MonoBehaviour
{
    [SerializeField] private Animator animator;

    private bool isMoving;

    private int animation1Hash = Animator.StringToHash("Animation1");
    private int animation2Hash = Animator.StringToHash("Animation2");
    private int animation3Hash = Animator.StringToHash("Animation3");
    private int animation4Hash = Animator.StringToHash("Animation4");
    private bool isPerformingAnimation1;

    public float PauseTime = 1.0f;
    public float RandomRange;

    private float currentTime;

    protected void Start()
    {
        Timing.RunCoroutine(StartMovingDelayed());
    }

    private IEnumerator<float> StartMovingDelayed()
    {
        // Float Random.Range includes both ends, so PauseTime 1 with RandomRange 0.25 waits
        // between 0.75 and 1.25 seconds.
        yield return Timing.WaitForSeconds(Random.Range(PauseTime - RandomRange, PauseTime + RandomRange));

        // Without an animator the pause still runs, but no trigger fires.
        if (animator != null)
        {
            // Integer Random.Range excludes its upper bound, so index is 0, 1, 2 or 3.
            int index = Random.Range(0, 4);
            int hash = 0;
            switch (index)
            {
                case 0:
                    hash = animation1Hash;
                    break;
                case 1:
                    hash = animation2Hash;
                    break;
                case 2:
                    hash = animation3Hash;
                    break;
                case 3:
                    hash = animation4Hash;
                    break;
            }

            animator.SetTrigger(hash);
        }
    }

    protected void Reset()
    {
        animator = GetComponent<Animator>();
    }

    public void WaitForPauseTime()
    {
        Timing.RunCoroutine(StartMovingDelayed());
    }
}
