using UnityEngine;
using UnityEngine.Networking;

/// <summary>
///   The match clock that inputs are stamped with and the countdown and ping panels read. The
///   server spawns it once and it is kept across arena loads.
/// </summary>
public class NetworkClock : NetworkBehaviour
{
  private float startTime;

  public static NetworkClock Instance { get; private set; }

  /// <summary>
  ///   Seconds of game time since the clock was spawned; it stops while a local match is paused.
  /// </summary>
  public static float Time
  {
    get { return UnityEngine.Time.time - Instance.startTime; }
  }

  protected void Awake()
  {
    Instance = this;
    startTime = UnityEngine.Time.time;
    DontDestroyOnLoad(gameObject);
  }

  protected void OnDestroy()
  {
    if (Instance == this)
    {
      Instance = null;
    }
  }
}
