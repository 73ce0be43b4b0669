/*
 * Gives a UI element an interactive flag and a frame-based hover selection that cursors drive.
 * Each event is raised twice: on the instance, then on a static event for global listeners.
 * Cursors call OnCursorOver during Update. LateUpdate, which runs after every Update, selects the
 * object for the first cursor reported, deselects it when no cursor reported this frame, and
 * clears the list for the next frame. Submit, Cancel and Select do nothing while the object is not
 * interactive.
 */
using UnityEngine;
using System.Collections.Generic;
using FullInspector;

public class UIInteractiveObject : BaseBehavior
{
	public delegate void UIInteractiveObjectHandler(UIInteractiveObject interactiveObject);
	public delegate void UIInteractiveObjectInteractionHandler(UIInteractiveObject interactiveObject, UICursor cursor);
	
	public static event UIInteractiveObjectInteractionHandler SubmitStaticEvent;
	public static event UIInteractiveObjectInteractionHandler CancelStaticEvent;
	
	public static event UIInteractiveObjectInteractionHandler SelectStaticEvent;
	public static event UIInteractiveObjectHandler DeselectStaticEvent;
	
	public static event UIInteractiveObjectHandler EnableStaticEvent;
	public static event UIInteractiveObjectHandler DisableStaticEvent;
	
	public event UIInteractiveObjectInteractionHandler SubmitEvent;
	public event UIInteractiveObjectInteractionHandler CancelEvent;
	
	public event UIInteractiveObjectInteractionHandler SelectEvent;
	public event UIInteractiveObjectHandler DeselectEvent;
	
	public event UIInteractiveObjectHandler EnableEvent;
	public event UIInteractiveObjectHandler DisableEvent;
	
	[ShowInInspector]
	public bool IsInteractive
	{
		get { return isInteractive; }
		set
		{
			// Enable or Disable fires only on an actual change; setting the same value raises
			// nothing.
			bool wasInteractive = isInteractive;
			
			isInteractive = value;
			
			if(wasInteractive && !isInteractive) Disable();
			else if(!wasInteractive && isInteractive) Enable();
		}
	}
	[UnityEngine.HideInInspector, SerializeField]
	protected bool isInteractive = true;
	
	public bool IsCursorOver
	{
		// True only between a cursor's OnCursorOver and that frame's LateUpdate clear.
		get { return cursorsOver.Count > 0; }
	}
	
	[UnityEngine.HideInInspector]
	public bool IsSelected { get; private set; }
	
	[UnityEngine.HideInInspector]
	public RectTransform RectTransform { get; private set; }
	
	private List<UICursor> cursorsOver = new List<UICursor>(4);
	
	#region Monobehaviour Methods
	
	protected void Reset()
	{
		RectTransform = transform as RectTransform;
	}
	
	protected override void Awake()
	{
		base.Awake();
		
		if(RectTransform == null) RectTransform = transform as RectTransform;
		
		// Fires the event that matches the serialized starting state, so listeners already
		// subscribed get an initial call.
		if(isInteractive) Enable();
		else Disable();
	}
	
	protected void Enable()
	{
		if(EnableEvent != null) EnableEvent(this);
		if(EnableStaticEvent != null) EnableStaticEvent(this);
	}
	
	protected void Disable()
	{
		// Clearing the hovering cursors and the selection here leaves no stale selection while
		// LateUpdate skips this object.
		cursorsOver.Clear();
		if(IsSelected) Deselect();
		
		if(DisableEvent != null) DisableEvent(this);
		if(DisableStaticEvent != null) DisableStaticEvent(this);
	}
	
	protected void LateUpdate()
	{
		if(IsInteractive)
		{
			if(IsSelected)
			{
				if(!IsCursorOver || !isInteractive)
				{
					Deselect();
				}
			}
			else
			{
				if(IsCursorOver)
				{
					// When several cursors are over it, the first one to report this frame is
					// passed to SelectEvent.
					Select(cursorsOver[0]);
				}
			}
			
			// Cleared every frame, so a cursor must report again each frame to keep the selection.
			cursorsOver.Clear();
		}
	}
	
	#endregion
	
	#region Public Methods
	
	public void OnCursorOver(UICursor cursor)
	{
		cursorsOver.Add(cursor);
	}
	
	public void Submit(UICursor cursor)
	{
		if(!isInteractive) return;
		
		if(SubmitEvent != null) SubmitEvent(this, cursor);
		if(SubmitStaticEvent != null) SubmitStaticEvent(this, cursor);
	}
	
	public void Cancel(UICursor cursor)
	{
		if(!isInteractive) return;
		
		if(CancelEvent != null) CancelEvent(this, cursor);
		if(CancelStaticEvent != null) CancelStaticEvent(this, cursor);
	}
	
	#endregion
	
	#region Internal Methods
	
	private void Select(UICursor cursor)
	{
		if(!isInteractive) return;
		
		IsSelected = true;
		
		if(SelectEvent != null) SelectEvent(this, cursor);
		if(SelectStaticEvent != null) SelectStaticEvent(this, cursor);
	}
	
	private void Deselect()
	{
		// Checks the selection, not isInteractive, which Disable has already cleared.
		if(!IsSelected) return;
		
		IsSelected = false;
		
		if(DeselectEvent != null) DeselectEvent(this);
		if(DeselectStaticEvent != null) DeselectStaticEvent(this);
	}
	
	#endregion
}
