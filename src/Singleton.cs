using UnityEngine;

/// <summary>
/// Base for a behaviour with one live instance, reached through the static Instance.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
    public static T Instance { get; private set; }

    protected void Awake()
    {
        Instance = (T) this;
        OnAwake();
    }

    /// <summary>
    /// Runs from Awake, once Instance is set.
    /// </summary>
    protected virtual void OnAwake()
    {
    }

    protected virtual void OnDestroy()
    {
        // Only the live instance clears the reference.
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
