using System.Collections;
using System.Collections.Generic;
using MovementEffects;
using Rewired;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
///   Sends player inputs to server.
/// </summary>
public class PlayerInputSender : NetworkBehaviour
{
  [SerializeField]
  protected int inputPlayerID;

  [SerializeField]
  protected float packetSendInterval = 0.1f;

  protected Player inputPlayer;

  public bool SimulateInputLag;
  public float SimulatedInputLag = 0.15f;

  private PlayerInput lastInput;
  private Queue<PlayerInput> playerInputBuffer = new Queue<PlayerInput>();
  
  #region Public Properties

  /// <summary>
  ///   ID of the player to use the input. This should be unique among Sumo instances.
  ///   Rewired Instance.
  /// </summary>
  public int InputPlayerID
  {
    //If you need to retrieve this, use inputPlayer directly.
    //We never get ID from this object because we can always serialize it.
    get
    {
      return inputPlayerID;
    }
    set
    {
      inputPlayerID = value;
      // Setting the ID also looks up the Rewired player, and FixedUpdate does nothing until this
      // lookup has given a player.
      inputPlayer = ReInput.players.GetPlayer(inputPlayerID);
    }
  }

  /// <summary>
  ///   For clients, this is the target that inputs snapshot are going to be sent to.
  ///   For servers, this in addition will be where the inputs are executed.
  /// </summary>
  public PlayerController Player { get; protected set; }

  #endregion

  #region Protected Properties

  private static int localPlayerIndex;

  /// <summary>
  ///     Package send timer
  /// </summary>
  private float packetSendTimer;

  #endregion Protected Properties


  #region Unity Events

  public override void OnStartAuthority ()
  {
    base.OnStartAuthority();

    // Needs Player to be set already; if DoSetTargetPlayer has not run yet, Player is null and
    // this throws.
    InputPlayerID = CircleOfSumo.GetPlayerInfoForPlayer(Player.PlayerID).InputPlayerID;
  }

  protected void FixedUpdate()
  {
    // Incomplete instance. Happens when player instance in client is not initialized.
    if (Player == null
        || !hasAuthority
        || NetworkClock.Instance == null
        || !Player.IsAlive
        || inputPlayer == null)
    {
      return;
    }

    // Read input buffer from user keyboard, to be sent.
    //  Note! We never send the input buffer contents directly,
    //  instead we use our own structure to hold that input information.
    PlayerInput playerInput = ReadInput();

    // Send player input buffer to its respective Player object, if exists.
    packetSendTimer += Time.fixedDeltaTime;
    // Unchanged input is never sent, so the timer only limits how often continuous changes are
    // sent. For example, a stick moving every step is sent at most about every 0.1 seconds.
    if (!playerInput.IsEqualTo(lastInput))
    {
      // Changes to these buttons skip the timer so that short button presses are not lost or
      // delayed.
      bool immediateSend = (lastInput.Charge != playerInput.Charge) ||
                           (lastInput.CancelCharge != playerInput.CancelCharge) ||
                           (lastInput.Countermove != playerInput.Countermove) ||
                           (lastInput.Dodge != playerInput.Dodge) ||
                           (lastInput.Feint != playerInput.Feint) ||
                           (lastInput.SpecialAbility != playerInput.SpecialAbility);

      if (immediateSend || packetSendTimer > packetSendInterval)
      {
        packetSendTimer = 0;
        EnqueueNetworkInput(playerInput);

        lastInput = playerInput;

        // Process own inputs immediately for smoother animations,
        // but only if we're not the server.
        if (!isServer)
        {
          Player.EnqueueInputs(playerInput);
        }
      }
    }

    // Process own inputs for smoother animations (only for clients).
    if (!isServer)
    {
      Player.ProcessInput(lastInput);
    }

    SendInputsToServer();
  }
  #endregion Unity Events

  #region Rewired Functions

  /// <summary>
  ///     Retrieve a <see cref="PlayerInput" /> based on user gamepad input
  /// </summary>
  PlayerInput ReadInput()
  {
    // Read mouse or keyboard directions
    Vector2 inputDirection = inputPlayer.GetAxis2D((int)ActionID.horizontal,
                                              (int)ActionID.vertical);

    // Read mouse position
    Vector2 aimDirection = Vector2.zero;
    // With a gamepad, the aim direction comes from the stick. With a mouse, it is the unit vector
    // from the player to the cursor.
    if (inputPlayer.controllers.joystickCount > 0)
    {
      aimDirection = inputDirection;
    }
    else if (inputPlayer.controllers.hasMouse)
    {
      // Get CDGMovement direction from the center of the player to the player
      // Get mouse position 
      Vector2 mousePos = inputPlayer.controllers.Mouse.screenPosition;

      // Calculate CDGMovement direction
      aimDirection = Camera.main.ScreenToWorldPoint(mousePos).XY()
                     - Player.transform.position.XY();

      // Get unit vector CDGMovement
      aimDirection = aimDirection.normalized;
    }

    // Read inputs
    bool releaseCharge = inputPlayer.GetButtonUp((int)ActionID.charge);
    bool charge = inputPlayer.GetButton((int)ActionID.charge);
    bool cancelCharge = inputPlayer.GetButtonDown((int)ActionID.cancel_charge);
    bool counter = inputPlayer.GetButtonDown((int)ActionID.counter);
    bool dodge = inputPlayer.GetButtonDown((int)ActionID.dodge);
    bool feint = inputPlayer.GetButtonDown((int)ActionID.feint);
    bool special = inputPlayer.GetButtonUp((int)ActionID.special);

    // Create and return PlayerInput struct
    return new PlayerInput
    {
      Direction = (charge || releaseCharge) ? aimDirection : inputDirection,
      Charge = charge,
      CancelCharge = cancelCharge,
      Countermove = counter,
      Dodge = dodge,
      Feint = feint,
      SpecialAbility = special,
      Time = NetworkClock.Time
    };
  }

  #endregion

  #region Networking Methods
  /// <summary>
  ///   Sends the player's queued inputs to server.
  /// </summary>
  private void SendInputsToServer ()
  {
    if (playerInputBuffer.Count > 0)
    {
      var inputsCount = playerInputBuffer.Count;
      var inputs = new PlayerInput[inputsCount];
      // Drains the whole queue into one array so all of this step's inputs go in a single command.
      for (var i = 0; i < inputsCount; i++)
      {
        inputs[i] = playerInputBuffer.Dequeue();
      }

      if (SimulateInputLag)
      {
        // Delays only the send, not the queue; inputs stay in order because each delay is the same
        // length.
        Timing.RunCoroutine(SendInputsToServerDelayed(inputs), Segment.FixedUpdate);
      }
      else
      {
        CmdProcessNetworkInputs(Player.netId, inputs);
      }
    }
  }

  private IEnumerator<float> SendInputsToServerDelayed (PlayerInput[] inputs)
  {
    yield return Timing.WaitForSeconds(SimulatedInputLag);
    CmdProcessNetworkInputs(Player.netId, inputs);
  }

  /// <summary>
  ///   Executes that inputs needed to move the the target player in the server.
  /// </summary>
  [Command]
  private void CmdProcessNetworkInputs(NetworkInstanceId playerID, PlayerInput[] inputs)
  {
    var playerObj = NetworkServer.FindLocalObject(playerID);
    if (playerObj != null)
    {
      // Ignore inputs when countdown is active.
      if (CircleOfSumo.IsGameInputDisabled)
      {
        // Inputs that arrive while input is disabled are dropped, not kept for later.
        return;
      }

      var playerController = playerObj.GetComponent<PlayerController>();
      if (playerController != null
          && playerController.IsAlive
          && SumoNetworkManager.GetPlayerInputSender(playerController) == this)
      {
        playerController.EnqueueInputs(inputs);
      }
    }
    else
    {
      Debug.LogErrorFormat("Can't find player with ID {0}!", playerID);
    }
  }

  /// <summary>
  ///   Build packet for sending later on FixedUpdate()
  ///   See <see cref="PlayerInputSender.FixedUpdate()" />
  /// </summary>
  private void EnqueueNetworkInput(PlayerInput playerInput)
  {
    playerInputBuffer.Enqueue(playerInput);
  }
  #endregion

  #region RPC Methods

  [ClientRpc]
  public void RpcSetTargetPlayer(NetworkInstanceId playerID)
  {
    DoSetTargetPlayer(playerID);
  }

  [TargetRpc]
  public void TargetSetTargetPlayer(NetworkConnection connection, NetworkInstanceId playerID)
  {
    DoSetTargetPlayer(playerID);
  }

  public void DoSetTargetPlayer(NetworkInstanceId playerID)
  {
    // Find the player that belongs to this PlayerInputSender and assign it as target.
    var playerObj = ClientScene.FindLocalObject(playerID);
    if (playerObj != null)
    {
      var playerController = playerObj.GetComponent<PlayerController>();
      if (playerController != null)
      {
        Player = playerController;

        // On an owning client, the NetworkAnimator on the player is removed, since that client
        // animates its own inputs locally.
        if (hasAuthority && !isServer)
        {
          // Destroy unused NetworkAnimator.
          YExtensionMethods.Destroy(Player.GetComponent<NetworkAnimator>());
        }
      }
    }
  }

  #endregion
}
