/*
 * Base component that plays its audio bank's default event when a subclass calls Play, after Awake
 * has called AudioManager.Initialise.
 */
using UnityEngine;
using AudioTool;

namespace AudioTool
{
	public class AudioEmitter : MonoBehaviour
	{
		public AudioBankField AudioBankField;

		public AudioEvent LastPlayedEvent { get; private set; }


		protected virtual void Awake()
		{
			AudioManager.Initialise( 10 );
		}


		protected virtual void Play()
		{
			// With no bank assigned, only an error is logged and LastPlayedEvent keeps its
			// previous value.
			if (AudioBankField.AudioBank != null)
			{
				LastPlayedEvent = AudioBankField.PlayDefaultEvent();
			}
			else
			{
				Debug.LogError( "The audio bank reference is missing!" );
			}
		}
	}
}
