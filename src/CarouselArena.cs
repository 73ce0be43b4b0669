/*
 * Drives the animator with direction triggers after a pause, using Timing coroutines. Start sends
 * "Clockwise" after PauseTime seconds. Each call to WaitForPauseTime waits again and then triggers
 * the opposite of the last recorded direction.
 */
using MovementEffects;
using System.Collections.Generic;
using UnityEngine;

public class CarouselArena : MonoBehaviour
{
	[SerializeField]
	private Animator animator;

	private bool isMovingClockwise;

	private float currentTime;

	private bool isMoving;

	private int clockwiseHash = Animator.StringToHash("Clockwise");

	private int counterclockwiseHash = Animator.StringToHash("Counterclockwise");

	public float PauseTime = 1;

	protected void Start()
	{
		Timing.RunCoroutine(StartMovingDelayed(true));
	}

	IEnumerator<float> StartMovingDelayed(bool clockwise)
	{
		yield return Timing.WaitForSeconds(this.PauseTime);

		// The direction is recorded only when a trigger is actually sent.
		if (animator != null)
		{
			animator.SetTrigger(clockwise ? clockwiseHash : counterclockwiseHash);
			this.isMovingClockwise = clockwise;
		}

		yield break;
	}

	protected void Reset()
	{
		this.animator = GetComponent<Animator>();
	}

	public void WaitForPauseTime()
	{
		// Alternates direction. After a clockwise start, the next call triggers
		// "Counterclockwise".
		Timing.RunCoroutine(StartMovingDelayed(!this.isMovingClockwise));
	}
}
