using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
///   A sumo wrestler of an arena. The inputs queued for it are applied on each physics step; its
///   animator states tell it when a run is being prepared and when a dodge, feint or countermove
///   starts and ends.
/// </summary>
public class PlayerController : NetworkBehaviour
{
  [SerializeField]
  private float movementForce = 10.0f;

  /// <summary>
  ///   Size of the run impulse by seconds of charge.
  /// </summary>
  [SerializeField]
  private AnimationCurve chargeForce = AnimationCurve.Linear(0.0f, 4.0f, 1.0f, 12.0f);

  /// <summary>
  ///   A run is over once the body is slower than this.
  /// </summary>
  [SerializeField]
  private float runEndSpeed = 1.0f;

  /// <summary>
  ///   Set per arena, e.g. fighters of a water arena drown.
  /// </summary>
  public PlayerDeathAnimation DeathAnimation;

  /// <summary>
  ///   Shown where the fighter goes out, from the shared pool that the particles despawn back to.
  /// </summary>
  [SerializeField]
  private AutoDespawnParticles ringOutParticles;

  private Rigidbody2D body;
  private Animator animator;
  private Sensor sensor;
  private const float DodgingMass = 1000000.0f;

  private float baseDrag;
  private float mass;
  private int playerID = -1;
  private bool isAlive;
  private PlayerInput currentInput;
  private readonly Queue<PlayerInput> inputQueue = new Queue<PlayerInput>();
  private bool isCharging;
  private bool isPreparingRun;
  private bool isRunning;
  private bool isDodging;
  private bool isFeinting;
  private bool isCountermoving;
  private float chargeTime;
  private Vector2 lastVelocity;
  private readonly RaycastHit2D[] sensorHits = new RaycastHit2D[16];

  #region Public Properties

  /// <summary>
  ///   Index among the arena's fighters in name order, the order the network manager binds them in.
  /// </summary>
  public int PlayerID
  {
    get
    {
      if (playerID < 0)
      {
        var players = FindObjectsOfType<PlayerController>().ToList();
        players.Sort((x, y) => string.CompareOrdinal(x.name, y.name));
        playerID = players.IndexOf(this);
      }

      return playerID;
    }
  }

  /// <summary>
  ///   A fighter starts out of play; the network manager brings it in when it binds a sender to it.
  /// </summary>
  public bool IsAlive
  {
    get { return isAlive; }
    set
    {
      if (isAlive == value)
      {
        return;
      }

      isAlive = value;
      animator.SetBool("IsAlive", value);
      if (!value)
      {
        // A dead fighter takes no more input and drops the charge it held.
        inputQueue.Clear();
        isCharging = false;
        animator.SetBool("IsCharging", false);
        animator.SetTrigger(DeathAnimation.ToString());
        if (ringOutParticles != null)
        {
          var pool = GamePools.GetPoolsCollection("Pool", true).GetPrefabPool(ringOutParticles);
          var particles = pool.Spawn();
          particles.Initialise(pool);
          particles.transform.position = transform.position;
        }
      }
    }
  }

  /// <summary>
  ///   Only a fighter bound to an input sender comes back, so fighters beyond the players in play
  ///   never do.
  /// </summary>
  public bool CannotResurrect
  {
    get { return SumoNetworkManager.GetPlayerInputSender(this) == null; }
  }

  #endregion

  #region Unity Events

  protected void Awake()
  {
    body = GetComponent<Rigidbody2D>();
    animator = GetComponent<Animator>();
    sensor = GetComponent<Sensor>();
    baseDrag = body.drag;
  }

  protected void Start()
  {
    var playerInfo = CircleOfSumo.GetPlayerInfoForPlayer(PlayerID);
    var skin = playerInfo != null ? playerInfo.CharacterSkin : null;
    if (skin != null)
    {
      if (skin.OverrideMass) body.mass = skin.Mass;
      if (skin.OverrideChargeForce) chargeForce = skin.ChargeForce;
      if (skin.OverrideMovementForce) movementForce = skin.MovementForce;
      if (skin.OverrideColliderRadius) GetComponent<CircleCollider2D>().radius = skin.ColliderRadius;
      if (skin.AnimatorController != null) animator.runtimeAnimatorController = skin.AnimatorController;
    }

    // The behaviours come with the controller, so they are hooked once the skin's one is in.
    var preparingRun = animator.GetBehaviour<SMB_PlayerPreparingRun>();
    preparingRun.StateEnterCallback = (a, s, l) => isPreparingRun = true;
    preparingRun.StateExitCallback = (a, s, l) => isPreparingRun = false;
    var feint = animator.GetBehaviour<SMB_PlayerPerformingFeint>();
    feint.StateEnterCallback = (a, s, l) => isFeinting = true;
    feint.StateExitCallback = (a, s, l) => isFeinting = false;
    var countermove = animator.GetBehaviour<SMB_PlayerPerformingCountermove>();
    countermove.StateEnterCallback = (a, s, l) => isCountermoving = true;
    countermove.StateExitCallback = (a, s, l) => isCountermoving = false;
    var dodge = animator.GetBehaviour<SMB_PlayerPerformingDodge>();
    dodge.StateEnterCallback = (a, s, l) => SetDodging(true);
    dodge.StateExitCallback = (a, s, l) => SetDodging(false);
  }

  protected void FixedUpdate()
  {
    if (!IsAlive || CircleOfSumo.IsGameInputDisabled)
    {
      inputQueue.Clear();
      return;
    }

    // Checked before this step's inputs, so a run started in this step is not ended by the speed
    // the body had before it.
    if (isRunning && body.velocity.magnitude < runEndSpeed)
    {
      isRunning = false;
      animator.SetBool("IsRunning", false);
    }

    while (inputQueue.Count > 0)
    {
      ProcessInput(inputQueue.Dequeue());
    }

    var floor = GetFloorMaterial();
    body.drag = floor != null ? baseDrag * floor.DragMultiplier + floor.DragAddend : baseDrag;

    if (isPreparingRun)
    {
      chargeTime += Time.fixedDeltaTime;
    }

    // Inputs are only sent when they change, so the last one keeps pushing until the next arrives.
    bool canWalk = !isCharging && !isRunning && !isDodging && !isFeinting && !isCountermoving;
    if (canWalk)
    {
      float force = floor != null
        ? movementForce * floor.MovementForceMultiplier + floor.MovementForceAddend
        : movementForce;
      body.AddForce(currentInput.Direction * force);
    }

    animator.SetBool("IsWalking", canWalk && currentInput.Direction != Vector2.zero);
    lastVelocity = body.velocity;
  }

  /// <summary>
  ///   A running fighter that hits a countermoving one is thrown back at its own speed, and the
  ///   countermoving one keeps its own course.
  /// </summary>
  protected void OnCollisionEnter2D(Collision2D collision)
  {
    var other = collision.gameObject.GetComponent<PlayerController>();
    if (other != null && isCountermoving && other.isRunning)
    {
      other.body.velocity = -other.lastVelocity;
      body.velocity = lastVelocity;
    }
  }

  #endregion

  #region Inputs

  public void EnqueueInputs(PlayerInput input)
  {
    inputQueue.Enqueue(input);
  }

  public void EnqueueInputs(PlayerInput[] inputs)
  {
    foreach (var input in inputs)
    {
      inputQueue.Enqueue(input);
    }
  }

  /// <summary>
  ///   Acts on the buttons that changed since the last input; calling it again with the same input
  ///   does nothing more.
  /// </summary>
  public void ProcessInput(PlayerInput input)
  {
    var previousInput = currentInput;
    currentInput = input;
    bool isBusy = isDodging || isFeinting || isCountermoving;

    if (isCharging && (input.CancelCharge || !input.Charge))
    {
      isCharging = false;
      animator.SetBool("IsCharging", false);
      if (!input.CancelCharge)
      {
        // Runs along the aim held while charging.
        Run(previousInput.Direction);
      }
    }
    else if (input.Charge && !previousInput.Charge && !isBusy)
    {
      isCharging = true;
      chargeTime = 0;
      animator.SetBool("IsCharging", true);
    }
    else if (!isCharging && !isBusy)
    {
      if (input.Dodge && !previousInput.Dodge)
      {
        animator.SetTrigger("Dodge");
      }
      else if (input.Feint && !previousInput.Feint)
      {
        animator.SetTrigger("Feint");
      }
      else if (input.Countermove && !previousInput.Countermove)
      {
        animator.SetTrigger("Countermove");
      }
    }
  }

  #endregion

  #region Moves

  private void Run(Vector2 direction)
  {
    var floor = GetFloorMaterial();
    float force = chargeForce.Evaluate(chargeTime);
    if (floor != null)
    {
      force = force * floor.ChargeForceMultiplier + floor.ChargeForceAddend;
    }

    body.AddForce(direction.normalized * force, ForceMode2D.Impulse);
    isRunning = true;
    animator.SetBool("IsRunning", true);
  }

  /// <summary>
  ///   A body this heavy is not pushed by others; it gets its own mass back when the dodge ends. It
  ///   stays dynamic, since a kinematic body would leave the arena's bounds triggers.
  /// </summary>
  private void SetDodging(bool dodging)
  {
    isDodging = dodging;
    if (dodging)
    {
      mass = body.mass;
      body.mass = DodgingMass;
    }
    else
    {
      body.mass = mass;
    }
  }

  /// <summary>
  ///   The first floor material among what the sensor overlaps.
  /// </summary>
  private FloorMaterial GetFloorMaterial()
  {
    int hitsNumber = sensor.Collider.Cast(Vector2.zero, sensorHits, 0.0f, true);
    for (int i = 0; i < hitsNumber; i++)
    {
      var floor = sensorHits[i].collider.GetComponent<FloorMaterial>();
      if (floor != null)
      {
        return floor;
      }
    }

    return null;
  }

  #endregion

  #region RPC Methods

  [TargetRpc]
  public void TargetSetPlayerAlive(NetworkConnection connection, NetworkInstanceId playerID, bool alive)
  {
    var playerObj = ClientScene.FindLocalObject(playerID);
    if (playerObj != null)
    {
      playerObj.GetComponent<PlayerController>().IsAlive = alive;
    }
  }

  #endregion
}
