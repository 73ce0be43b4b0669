/*
 * Serializable field that pairs an audio bank asset with a default event name, so a component can
 * play a chosen event. Unity does not serialize interface references, so the bank is stored as a
 * ScriptableObject and cast to IAudioBank lazily. The cast result is cached in an unserialized
 * field. Both setters validate their input: the asset must implement IAudioBank, and the name must
 * exist in the bank assigned at that moment. Assign the asset before the name.
 */
using UnityEngine;

namespace AudioTool
{
    [System.Serializable]
    public class AudioBankField
    {
        /// <summary>
        /// A cache of the cast asset; as a plain private interface field it is not serialized.
        /// </summary>
        private IAudioBank audioBank;

        [SerializeField]
        [HideInInspector]
        private ScriptableObject audioBankAsset;

        [SerializeField]
        [HideInInspector]
        private string defaultAudioEventName = string.Empty;

        public IAudioBank AudioBank
        {
            get
            {
                // ReferenceEquals re-casts only when the stored asset differs from the cached one,
                // for example after AudioBankAsset is reassigned.
                if (audioBankAsset != null && !System.Object.ReferenceEquals(audioBank, audioBankAsset))
                {
                    audioBank = audioBankAsset as IAudioBank;
                    // A stored asset that is not a bank clears the serialized reference, and the
                    // getter returns null.
                    if (audioBank == null)
                    {
                        audioBankAsset = null;
                        Debug.LogError("An invalid asset is assigned to the audio bank field. Field cleared.");
                    }
                }

                return audioBank;
            }
        }

        public ScriptableObject AudioBankAsset
        {
            get
            {
                return audioBankAsset;
            }
            set
            {
                // Null fails this check too, so the previous asset stays and the setter cannot
                // clear the field.
                var bank = value as IAudioBank;
                if (bank != null)
                {
                    audioBankAsset = value;
                }
                else
                {
                    Debug.LogError("Trying to assign an invalid asset to the audio bank field.");
                }
            }
        }

        public string DefaultAudioEventName
        {
            get
            {
                return defaultAudioEventName;
            }
            set
            {
                // Without a valid bank assigned, the name becomes empty whatever value is passed.
                var bank = audioBankAsset as IAudioBank;
                if (bank != null)
                {
                    if (bank.ContainsEvent(value))
                    {
                        defaultAudioEventName = value;
                    }
                    else
                    {
                        Debug.LogError("Trying to set an invalid event as DefaultAudioEventName.");
                    }
                }
                else
                {
                    defaultAudioEventName = string.Empty;
                }
            }
        }

        public AudioEvent PlayDefaultEvent()
        {
            // Needs a valid bank, otherwise AudioBank is null and the call throws. An empty
            // default name only produces PlayEvent's "does not exist" warning and returns null.
            return AudioBank.PlayEvent(defaultAudioEventName);
        }
    }
}
