/*
 * Holds serializable per-clip settings: emission limits, volume distribution options, and, for
 * each channel, a table of average volumes taken every SamplesInterval seconds.
 */
using System;
using System.Linq;
using UnityEngine;

namespace AudioTool
{
	[Serializable]
	public class AudioClipSettings
	{
		[Serializable]
		public class VolumeAverageValues
		{
			public float	PeakValue { get { return peakValue; } }
			public int		ValuesCount { get { return (averagesByIntervalIndex != null) ? averagesByIntervalIndex.Length : 0; } }

			[SerializeField, HideInInspector] float[]	averagesByIntervalIndex;
			/// <summary>
			/// Once LockData is called, every writing method only logs a warning.
			/// </summary>
			[SerializeField, HideInInspector] bool		lockData;
			[SerializeField, HideInInspector] float		peakValue;

			public	VolumeAverageValues() {}

			public void	LockData()
			{
				lockData = true;
			}

			public void	AllocateArray(int size)
			{
				if (lockData)
				{
					Debug.LogWarning("VolumeAverageValues data has been locked!");
					return;
				}
				averagesByIntervalIndex = new float[size];
			}

			public void	SetValue(int index, float value)
			{
				if (lockData)
				{
					Debug.LogWarning("VolumeAverageValues data has been locked!");
					return;
				}
				averagesByIntervalIndex[index] = value;
			}

			public float	GetValue(int index)
			{
				return averagesByIntervalIndex[index];
			}

			/// <summary>
			/// The index is audio time divided by SamplesInterval, rounded up when AudioManager
			/// distributes volume with fade and down otherwise. For example, 0.05 s at 0.02 gives 3
			/// or 2. Past the end of the table, a loop wraps around (index 12 of 10 values reads
			/// index 2) and a non-loop returns 0.
			/// </summary>
			public float GetValueAtAudioPosition(float audioTime, bool isLoop, AudioClipSettings settings)
			{
				int sampleIntervalIndex = AudioManager.DistributeVolumeWithFade ?
					Mathf.CeilToInt(audioTime / settings.SamplesInterval) :
					Mathf.FloorToInt(audioTime / settings.SamplesInterval);
				if (sampleIntervalIndex >= averagesByIntervalIndex.Length)
				{
					if (!isLoop) return 0;
					sampleIntervalIndex %= averagesByIntervalIndex.Length;
				}
				return averagesByIntervalIndex[sampleIntervalIndex];
			}

			public void CalculatePeakValue()
			{
				if (lockData)
				{
					Debug.LogWarning("VolumeAverageValues data has been locked!");
					return;
				}
				if (averagesByIntervalIndex != null)
				{
					// The peak is kept in a serialized field, so it must be recalculated after
					// values change.
					peakValue = averagesByIntervalIndex.Max();
				}
			}
		}

		public bool						Chocke;

		/// <summary>
		/// Seconds covered by each entry in a channel's average table.
		/// </summary>
		public float					SamplesInterval = 0.02f;

		public int						EmissionLimitRate = 1;
		public int						EmissionLimitFramesInterval = 1;
		public float					EmissionLimitSecondsInterval = 0.016f;
		public AudioEmissionLimit		EmissionLimit;
		public bool						EmissionTimerUsesScaledDeltaTime;
		
		public bool						DistributeVolume;
		[Range(-80f, 20f)] public float MaxVolumeDb;
		public VolumeAverageValues[]	VolumeAverageValuesByChannel;

		public AudioClipSettings() {}
	}
}
