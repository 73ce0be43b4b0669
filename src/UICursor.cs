/*
 * Drives one on-screen UI pointer per Rewired player. Each frame it moves a RectTransform from the
 * mouse or a gamepad axis, raycasts the EventSystem at that spot, and forwards hover, submit and
 * cancel to the first interactive UIInteractiveObject hit. A static hidden flag, shared by all
 * cursors, raises an event that makes each cursor look up its player again and switch its
 * GameObject on or off. Update must run ProcessMovement, then ProcessSelection, then
 * ProcessSubmitAndCancel, because the last reuses the hit list that the one before it fills. A
 * stamp image marks where the last submit happened.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using FullInspector;
using Rewired;

public class UICursor : MonoBehaviour
{
	private static bool areCursorsHidden;
	
	/// <summary>
	/// Every set raises VisibilityChanged, even when the value does not change, and each listening
	/// cursor then reruns RefreshInputPlayerID.
	/// </summary>
	public static bool AreCursorsHidden
	{
		get { return areCursorsHidden; }
		set
		{
			areCursorsHidden = value;
			if(VisibilityChanged != null) VisibilityChanged(value);
		}
	}
	private static event Action<bool> VisibilityChanged;
	
	/// <summary>
	/// When false, Update still moves cursors but skips raycasting, hover, submit and cancel.
	/// </summary>
	public static bool SendNavigationEvents = true;
	
	private List<RaycastResult> raycastResults = new List<RaycastResult>(20);
	/// <summary>
	/// Scratch list that GetComponents fills for each raycast hit, reused across hits and frames.
	/// </summary>
	private List<UIInteractiveObject> raycastResultsComponents = new List<UIInteractiveObject>(1);
	private List<UIInteractiveObject> interactiveObjects = new List<UIInteractiveObject>(20);
	
	private RectTransform rectTransform;
	public RectTransform RectTransform
	{
		get { return rectTransform ?? (rectTransform = transform as RectTransform); }
	}
	
	public float MovementSpeed = 3;
	public float TimeToMaxMovementSpeed = 1.5f;
	
	[SerializeField]
	private Image stamp;
	
	[SerializeField]
	private int inputPlayerID = -1;
	private Player inputPlayer;
	public int InputPlayerID
	{
		get { return inputPlayerID; }
		// A negative ID clears the player. The cursor is shown only when cursors aren't hidden, a
		// player exists, and that player has a mouse or at least one joystick. For example, ID 1
		// with no controllers attached leaves the cursor inactive.
		set { inputPlayer = (inputPlayerID = value) >= 0 ? ReInput.players.GetPlayer(value) : null; SetActive(!AreCursorsHidden && inputPlayer != null && (inputPlayer.controllers.hasMouse || inputPlayer.controllers.joystickCount > 0)); }
	}
	
	private float timerToMaxMovementSpeed;
	private PointerEventData pointerEventData;
	
	private EventSystem currentEventSystem;
	/// <summary>
	/// Topmost raycast hit of the latest query, whether interactive or not; PlaceStamp parents the
	/// stamp under it.
	/// </summary>
	private GameObject firstRaycastBlockingGameObjectUnderCursor;
	private Canvas canvas;
	
	protected void Start()
	{
		canvas = GetComponentInParent<Canvas>();
		
		// These handlers are removed only in OnDestroy, so they stay live after SetActive has
		// turned the GameObject off, and that is how a hidden cursor gets switched back on.
		VisibilityChanged += OnVisibilityChanged;
		ReInput.ControllerConnectedEvent += OnControllerConnected;
		ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;
		GameOptions.GameOptionsChanged += RefreshInputPlayerID;
		
		// The handler is already subscribed above, so this assignment refreshes this cursor once
		// through OnVisibilityChanged, before the explicit refresh below.
		AreCursorsHidden = CircleOfSumo.GameState == GameState.Game;
		
		RefreshInputPlayerID();
	}
	
	protected void OnDestroy()
	{
		VisibilityChanged -= OnVisibilityChanged;
		ReInput.ControllerConnectedEvent -= OnControllerConnected;
		ReInput.ControllerDisconnectedEvent -= OnControllerDisconnected;
		GameOptions.GameOptionsChanged -= RefreshInputPlayerID;
	}
	
	protected void Update()
	{
		// PointerEventData is built for one EventSystem, so it is rebuilt whenever the current one
		// changes; ProcessSelection needs it set before it raycasts.
		if(EventSystem.current != null && EventSystem.current != currentEventSystem)
		{
			currentEventSystem = EventSystem.current;
			pointerEventData = new PointerEventData(currentEventSystem);
		}
		
		if(inputPlayer != null)
		{
			ProcessMovement();
			
			if(SendNavigationEvents && EventSystem.current != null)
			{
				ProcessSelection();
				ProcessSubmitAndCancel();
			}
		}
	}
	
	public void RefreshInputPlayerID()
	{
		stamp.gameObject.SetActive(false);
		InputPlayerID = inputPlayerID;
	}
	
	private void OnVisibilityChanged(bool areCursorsHidden)
	{
		RefreshInputPlayerID();
	}
	
	/// <summary>
	/// Every show or hide also removes the stamp.
	/// </summary>
	private void SetActive(bool isActive)
	{
		gameObject.SetActive(isActive);
		
		stamp.gameObject.SetActive(false);
	}
	
	private void ProcessMovement()
	{
		// With a mouse the cursor tracks Input.mousePosition directly; otherwise a gamepad axis
		// moves it with a speed ramp.
		if(inputPlayer.controllers.hasMouse)
		{
			RectTransform.position = Input.mousePosition;
		}
		else
		{
			// Rewired action IDs for this player's cursor movement.
			Vector2 movement = inputPlayer.GetAxis2D(InputActions.Navigate_Horizontally, InputActions.Navigate_Vertically);
			
			// Unscaled time keeps the cursor moving while Time.timeScale is zero. The timer counts
			// how long input has been held and resets as soon as the stick is released.
			if(!movement.IsZero()) timerToMaxMovementSpeed += Time.unscaledDeltaTime;
			else timerToMaxMovementSpeed = 0;
			
			// The factor ramps from 0 to 1 over TimeToMaxMovementSpeed. With 1.5 s set and 0.75 s
			// held, the factor is 0.5. A ramp time of zero or less gives full speed at once.
			float speedLerp = TimeToMaxMovementSpeed > 0 ? Mathf.Clamp01(timerToMaxMovementSpeed / TimeToMaxMovementSpeed) : 1;
			
			// Example: full axis 1, speed 3, factor 0.5, canvas scale 1 and a 0.02 s frame move
			// the cursor 0.03 units this frame.
			movement *= MovementSpeed * speedLerp * canvas.scaleFactor * Time.unscaledDeltaTime;
			
			Vector2 cursorPosition = RectTransform.position.XY();
			cursorPosition += movement;
			
			// Keeps the cursor inside the screen rectangle in pixels.
			cursorPosition.x = Mathf.Clamp(cursorPosition.x, 0, Screen.width);
			cursorPosition.y = Mathf.Clamp(cursorPosition.y, 0, Screen.height);
			
			RectTransform.position = cursorPosition;
		}
	}
	
	private void ProcessSelection()
	{
		GetInteractiveObjectsAtPosition(rectTransform.position, interactiveObjects);
		
		// Only the first interactive object in hit order, topmost first, is told it is hovered.
		for(int i = 0; i < interactiveObjects.Count; i++)
		{
			UIInteractiveObject interactiveObject = interactiveObjects[i];
			if(interactiveObject != null && interactiveObject.IsInteractive)
			{
				interactiveObject.OnCursorOver(this);
				break;
			}
		}
	}
	
	/// <summary>
	/// Uses interactiveObjects as ProcessSelection left it this frame.
	/// </summary>
	private void ProcessSubmitAndCancel()
	{
		if(inputPlayer.GetButtonDown(InputActions.Submit))
		{
			// The stamp is placed on every submit press, even when nothing interactive is under
			// the cursor.
			PlaceStamp();
			
			for(int i = 0; i < interactiveObjects.Count; i++)
			{
				UIInteractiveObject interactiveObject = interactiveObjects[i];
				if(interactiveObject != null && interactiveObject.IsInteractive)
				{
					interactiveObject.Submit(this);
					break;
				}
			}
		}
		
		if(inputPlayer.GetButtonDown(InputActions.Cancel))
		{
			for(int i = 0; i < interactiveObjects.Count; i++)
			{
				UIInteractiveObject interactiveObject = interactiveObjects[i];
				if(interactiveObject != null && interactiveObject.IsInteractive)
				{
					interactiveObject.Cancel(this);
					break;
				}
			}
		}
	}
	
	private void PlaceStamp()
	{
		if(!stamp.gameObject.activeSelf) stamp.gameObject.SetActive(true);
		// With no hit, the stamp goes to the scene root. The world position is set after
		// reparenting, so the stamp lands on the cursor either way.
		stamp.transform.SetParent(firstRaycastBlockingGameObjectUnderCursor != null ? firstRaycastBlockingGameObjectUnderCursor.transform : null);
		stamp.transform.position = transform.position;
	}
	
	private void GetInteractiveObjectsAtPosition(Vector2 screenPosition, List<UIInteractiveObject> interactiveObjects)
	{
		interactiveObjects.Clear();
		
		pointerEventData.position = screenPosition;
		// RaycastAll clears raycastResults and refills it sorted topmost first.
		EventSystem.current.RaycastAll(pointerEventData, raycastResults);
		
		firstRaycastBlockingGameObjectUnderCursor = null;
		if(raycastResults.Count > 0)
		{
			firstRaycastBlockingGameObjectUnderCursor = raycastResults[0].gameObject;
		
			for(int i = 0; i < raycastResults.Count; i++)
			{
				// GetComponents refills the scratch list. Each hit adds at most its first
				// UIInteractiveObject, so the output keeps hit order.
				raycastResults[i].gameObject.GetComponents(raycastResultsComponents);
				if(raycastResultsComponents.Count > 0) interactiveObjects.Add(raycastResultsComponents[0]);
			}
		}
	}
	
	/// <summary>
	/// Connecting or disconnecting a controller both reapply the game options in the same way.
	/// </summary>
	private void OnControllerConnected(ControllerStatusChangedEventArgs args)
	{
		GameOptions.Apply();
	}
	
	private void OnControllerDisconnected(ControllerStatusChangedEventArgs args)
	{
		GameOptions.Apply();
	}
}
