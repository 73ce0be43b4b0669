/*
 * Keeps a static registry that maps each GameObject to its enabled AudioLayerObject. OnEnable adds
 * or replaces the entry, OnDisable keeps the key but sets the value to null, and OnDestroy removes
 * it. Get therefore returns null for disabled or unknown objects. The first enable subscribes to
 * AudioManager events once. Before a level loads, null entries are pruned. On quit, everything is
 * cleared and unsubscribed, so the next enable subscribes again.
 */
using UnityEngine;
using System.Collections.Generic;

namespace AudioTool
{
    public class AudioLayerObject : MonoBehaviour
    {
        public AudioLayer AudioLayer;

        private static Dictionary<GameObject, AudioLayerObject> activeAudioLayerObjects = new Dictionary<GameObject, AudioLayerObject>();
        /// <summary>
        /// A reused scratch list, so pruning allocates no new list each level load.
        /// </summary>
        private static List<GameObject> gameObjectsToRemove = new List<GameObject>();

        /// <summary>
        /// Shared by all instances, so the static handlers are attached only once.
        /// </summary>
        private static bool eventsSubscribed;

        void OnEnable()
        {
            if (!eventsSubscribed)
            {
                AudioManager.LevelWillBeLoaded += AudioManagerOnLevelWillBeLoaded;
                AudioManager.ApplicationQuit += AudioManagerOnApplicationQuit;
                eventsSubscribed = true;
            }

            if (!activeAudioLayerObjects.ContainsKey(gameObject))
            {
                activeAudioLayerObjects.Add(gameObject, this);
            }
            else
            {
                activeAudioLayerObjects[gameObject] = this;
            }
        }

        void OnDisable()
        {
            if (activeAudioLayerObjects.ContainsKey(gameObject))
            {
                // The key is kept with a null value. The entry is pruned before the next level
                // load, or removed in OnDestroy.
                activeAudioLayerObjects[gameObject] = null;
            }
        }

        void OnDestroy()
        {
            activeAudioLayerObjects.Remove(gameObject);
        }

        public static AudioLayerObject Get(GameObject go)
        {
            AudioLayerObject alo;
            activeAudioLayerObjects.TryGetValue(go, out alo);
            return alo;
        }

        private static void AudioManagerOnLevelWillBeLoaded()
        {
            foreach (KeyValuePair<GameObject, AudioLayerObject> activeAudioLayerObject in activeAudioLayerObjects)
            {
                // Unity's overloaded == also counts components that are already destroyed as null.
                if (activeAudioLayerObject.Value == null)
                {
                    gameObjectsToRemove.Add(activeAudioLayerObject.Key);
                }
            }

            // Removal happens in a second pass because a Dictionary cannot be changed while it is
            // being enumerated.
            for (int i = 0; i < gameObjectsToRemove.Count; i++)
            {
                activeAudioLayerObjects.Remove(gameObjectsToRemove[i]);
            }

            gameObjectsToRemove.Clear();
        }

        private static void AudioManagerOnApplicationQuit()
        {
            activeAudioLayerObjects.Clear();
            gameObjectsToRemove.Clear();

            AudioManager.LevelWillBeLoaded -= AudioManagerOnLevelWillBeLoaded;
            AudioManager.ApplicationQuit -= AudioManagerOnApplicationQuit;

            eventsSubscribed = false;
        }
    }
}
