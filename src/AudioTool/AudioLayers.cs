/*
 * A ScriptableObject holding 32 audio layer names. Index 0 is reserved as "AudioDefault", and an
 * empty string marks a free slot. Instance loads the asset from Resources on first access, but
 * only during play. The lookups map between index and name. The edit methods refuse duplicate
 * names and never change slot 0.
 */
using UnityEngine;

namespace AudioTool
{
    public class AudioLayers : ScriptableObject
    {
        private static AudioLayers instance;

        [SerializeField, HideInInspector]
        // ReSharper disable once IdentifierTypo
        private string[] layerNames;

        /// <summary>
        /// These defaults apply only when no array exists yet. Unity overwrites serialized fields
        /// with saved data after construction.
        /// </summary>
        public AudioLayers()
        {
            if (layerNames == null)
            {
                layerNames = new string[32];
                for (int i = 0; i < 32; i++)
                {
                    layerNames[i] = i == 0 ? "AudioDefault" : string.Empty;
                }
            }
        }

        public static AudioLayers Instance
        {
            get
            {
                if (instance == null)
                {
                    // Outside play mode nothing is loaded, so Instance stays null unless it was
                    // set during play.
                    if (Application.isPlaying)
                    {
                        instance = Resources.Load<AudioLayers>("AudioToolProResources/AudioLayers");
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Indexes outside 0..31 give an empty string. For example, 32 or -1 both return "".
        /// </summary>
        public string LayerToName(int layerValue)
        {
            if (layerValue >= 0 && layerValue < 32)
            {
                return layerNames[layerValue];
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns -1 when nothing matches. An empty name matches the first free slot. With only
        /// slot 0 used, NameToLayer("") returns 1.
        /// </summary>
        public int NameToLayer(string layerName)
        {
            for (int i = 0; i < layerNames.Length; i++)
            {
                if (layerNames[i] == layerName)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// The names are copied into a new 32-slot array, so callers cannot change the stored names
        /// through it.
        /// </summary>
        public string[] GetLayerNames()
        {
            // Do not return just the layerNames as values could be changed!
            var layers = new string[32];
            for (int i = 0; i < layerNames.Length; i++)
            {
                layers[i] = layerNames[i];
            }

            return layers;
        }

        /// <summary>
        /// A null or empty name never counts as existing, so empty slots are not treated as
        /// duplicates.
        /// </summary>
        public bool LayerNameExists(string layerName)
        {
            if (!string.IsNullOrEmpty(layerName))
            {
                for (int i = 0; i < layerNames.Length; i++)
                {
                    if (layerNames[i] == layerName)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Fills the lowest free slot. With slots 1 and 2 named and slot 3 empty, the name goes
        /// into 3. A full table only logs a warning and returns false.
        /// </summary>
        public bool SetFirstEmptyLayer(string layerName)
        {
            if (LayerNameExists(layerName))
            {
                Debug.LogError("The layer '" + layerName + "' already exists!");
                return false;
            }

            for (int i = 0; i < layerNames.Length; i++)
            {
                if (string.IsNullOrEmpty(layerNames[i]))
                {
                    layerNames[i] = layerName;
                    return true;
                }
            }

            Debug.LogWarning("Cannot find an empty AudioLayer");
            return false;
        }

        /// <summary>
        /// Index 0 gives a warning and indexes outside 1..31 give an error, both returning false. A
        /// duplicate name is refused. An empty name is accepted, which frees the slot.
        /// </summary>
        public bool SetLayerAt(int layerIndex, string layerName)
        {
            if (layerIndex <= 0 || layerIndex >= 32)
            {
                if (layerIndex == 0)
                {
                    Debug.LogWarning("The Default AudioLayer cannot be modified!");
                }
                else
                {
                    Debug.LogError("Invalid AudioLayer index! Index = " + layerIndex);
                }
                return false;
            }

            if (LayerNameExists(layerName))
            {
                Debug.LogError("The layer '" + layerName + "' already exists!");
                return false;
            }

            layerNames[layerIndex] = layerName;
            return true;
        }

        /// <summary>
        /// Index 0 and out-of-range indexes are ignored without any message.
        /// </summary>
        public void ClearLayer(int layerIndex)
        {
            if (layerIndex > 0 && layerIndex < 32)
            {
                layerNames[layerIndex] = string.Empty;
            }
        }
    }
}
