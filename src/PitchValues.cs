/*
 * Chooses a pitch value on an object that must also carry an AudioClipPlayer: MoveToNextPitch
 * picks a random value between MinVal and MaxVal or steps through a stored list, and Pitch exposes
 * the result. The list position can be reset at once or after a delay that Update counts down.
 * Public calls do nothing outside Play mode.
 */
using UnityEngine;
using System.Collections.Generic;
using AudioTool;

[DisallowMultipleComponent]
[RequireComponent( typeof( AudioClipPlayer ) )]
public class PitchValues : MonoBehaviour
{
	public const float UnityPitchMinValue = -3f;
	public const float UnityPitchMaxValue = 3f;


	public enum PitchMode
	{
		Random,
		Values
	}

	public PitchMode Mode;

	[Range( UnityPitchMinValue, UnityPitchMaxValue ), SerializeField]
	public float MinVal = 1f;

	[Range( UnityPitchMinValue, UnityPitchMaxValue ), SerializeField]
	public float MaxVal = 1f;

	[HideInInspector, SerializeField]
	private float pitchValue = 1f;

	[HideInInspector, SerializeField]
	private List<float> pitchValues = new List<float>();

	public bool RandomizePitchValues;


	public float Pitch { get { return pitchValue; } }

	[System.NonSerialized]
	private int pitchValuesNextIndex;
	/// <summary>
	/// In Values mode, the index of the entry MoveToNextPitch returns next; Random mode keeps it at
	/// 0.
	/// </summary>
	public int PitchValuesNextIndex { get { return pitchValuesNextIndex; } private set { pitchValuesNextIndex = value; } }


	/* DELAYED RESET PITCH FUNCTIONS */

	[System.NonSerialized]
	private int resetScheduledRequestFrame;
	/// <summary>
	/// Seconds left before a scheduled reset; null when none is pending.
	/// </summary>
	private float? resetTimer;

	private bool resetValueScheduledStarted;


	private void Update()
	{
		if (resetValueScheduledStarted)
		{
			if (gameObject.activeInHierarchy && isActiveAndEnabled)
			{
				bool resetCompleted;
				ResetPitchValuesIndexScheduledRoutine( out resetCompleted );

				if (resetCompleted)
				{
					resetValueScheduledStarted = false;
				}
			}
			else
			{
				// If the object is not active and enabled when checked, the pending reset is
				// applied immediately instead of waiting out the timer.
				ResetPitchValuesIndex();
				resetValueScheduledStarted = false;
			}
		}
	}


	/// <summary>
	/// Sets the next pitch according to the settings provided by the user.
	/// </summary>
	public void MoveToNextPitch()
	{
		if (Application.isPlaying == false)
		{
			return;
		}

		var pitch = 1f;

		if (Mode == PitchMode.Random)
		{
			if (Mathf.Approximately( MaxVal, MinVal ))
			{
				pitch = MaxVal;
				PitchValuesNextIndex = 0;
			}
			else
			{
				pitch = UnityEngine.Random.Range( MinVal, MaxVal );
				PitchValuesNextIndex = 0;
			}
		}
		else
		{
			if (pitchValues.Count > 0)
			{
				if (RandomizePitchValues)
				{
					PitchValuesNextIndex = UnityEngine.Random.Range( 0, pitchValues.Count );
					pitch = pitchValues[PitchValuesNextIndex];
				}
				else
				{
					var index = PitchValuesNextIndex;
					// An index past the end, as after the list shrank, yields pitch 1 this time
					// and restarts at 0.
					if (index >= pitchValues.Count)
					{
						PitchValuesNextIndex = 0;
						pitch = 1f;
					}
					else
					{
						// Returns the current entry, then advances with wraparound: values 0.8, 1,
						// 1.2 at index 2 give 1.2 and move the index to 0.
						if (++PitchValuesNextIndex >= pitchValues.Count)
						{
							PitchValuesNextIndex = 0;
						}

						pitch = pitchValues[index];
					}
				}
			}
			else
			{
				pitch = 1f;
			}
		}

		pitchValue = pitch;
	}


	/// <summary>
	/// Resets the next pitch index so that the next value is going to be the first one in the array.
	/// </summary>
	public void ResetPitchValuesIndex()
	{
		if (Application.isPlaying == false)
		{
			return;
		}
		// In Random mode or with an empty list nothing changes. Otherwise Pitch becomes the first
		// entry while the index stays 0, so the following MoveToNextPitch yields that first entry
		// again.
		if (Mode == PitchMode.Values && pitchValues.Count > 0)
		{
			PitchValuesNextIndex = 0;
			pitchValue = pitchValues[PitchValuesNextIndex];

			if (resetTimer.HasValue)
			{
				resetTimer = null;
				resetScheduledRequestFrame = 0;
			}
		}
	}


	public void ResetPitchValuesIndexScheduled( float seconds )
	{
		if (Application.isPlaying == false)
		{
			return;
		}
		// Without the AudioManager pool the reset happens at once instead of being timed.
		if (AudioManager.AudioPoolExists == false)
		{
			ResetPitchValuesIndex();
		}
		else
		{
			resetScheduledRequestFrame = Time.frameCount;
			resetTimer = seconds;

			resetValueScheduledStarted = true;
		}
	}


	private void ResetPitchValuesIndexScheduledRoutine( out bool resetCompleted )
	{
		resetCompleted = false;
		if (Application.isPlaying == false)
		{
			return;
		}
		// The request frame is skipped so the frame that scheduled the reset spends none of the
		// delay; a 0.5 s delay then elapses over the following frames' unscaled deltas.
		if (resetScheduledRequestFrame != Time.frameCount)
		{
			if ((resetTimer -= Time.unscaledDeltaTime) <= 0)
			{
				ResetPitchValuesIndex();
				resetCompleted = true;
			}
		}
	}
}
