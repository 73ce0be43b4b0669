/*
 * Plays this emitter's sound whenever a chosen UI interactive object raises one chosen event.
 * Awake subscribes to exactly one of six events, picked by eventToPlayOn, and OnDestroy removes
 * that same subscription. Both handlers just call the base Play. Nothing is subscribed when
 * interactiveObject is unassigned.
 */
using AudioTool;
using UnityEngine;

public class UIInteractiveObjectAudioEmitter : AudioEmitter
{
	#region Serialized Fields
	[SerializeField] private UIInteractiveObject interactiveObject;
	[SerializeField] private UIInteractiveObjectEvent eventToPlayOn;
#endregion

	#region Methods
	/// <summary>
	/// Runs when the component is added or reset in the editor, filling the reference from the same
	/// GameObject.
	/// </summary>
	protected void Reset()
	{
		interactiveObject = GetComponent<UIInteractiveObject>();
	}

	/// <summary>
	/// base.Awake runs first so the emitter's own setup is in place before any event can call Play.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		if (interactiveObject != null)
		{
			switch (eventToPlayOn)
			{
				case UIInteractiveObjectEvent.Submit:
					interactiveObject.SubmitEvent += OnEvent;
					break;

				case UIInteractiveObjectEvent.Cancel:
					interactiveObject.CancelEvent += OnEvent;
					break;

				case UIInteractiveObjectEvent.Select:
					interactiveObject.SelectEvent += OnEvent;
					break;

				case UIInteractiveObjectEvent.Deselect:
					interactiveObject.DeselectEvent += OnEvent;
					break;

				case UIInteractiveObjectEvent.Enable:
					interactiveObject.EnableEvent += OnEvent;
					break;

				case UIInteractiveObjectEvent.Disable:
					interactiveObject.DisableEvent += OnEvent;
					break;
			}
		}
	}

	protected void OnDestroy()
	{
		if (interactiveObject != null)
		{
			// This must match the case chosen in Awake, so eventToPlayOn should not change at
			// runtime, or the subscription added in Awake stays attached.
			switch (eventToPlayOn)
			{
				case UIInteractiveObjectEvent.Submit:
					interactiveObject.SubmitEvent -= OnEvent;
					break;

				case UIInteractiveObjectEvent.Cancel:
					interactiveObject.CancelEvent -= OnEvent;
					break;

				case UIInteractiveObjectEvent.Select:
					interactiveObject.SelectEvent -= OnEvent;
					break;

				case UIInteractiveObjectEvent.Deselect:
					interactiveObject.DeselectEvent -= OnEvent;
					break;

				case UIInteractiveObjectEvent.Enable:
					interactiveObject.EnableEvent -= OnEvent;
					break;

				case UIInteractiveObjectEvent.Disable:
					interactiveObject.DisableEvent -= OnEvent;
					break;
			}
		}
	}

	/// <summary>
	/// Two overloads exist because the events use different delegate signatures; the compiler picks
	/// whichever overload fits each event.
	/// </summary>
	private void OnEvent(UIInteractiveObject interactiveobject)
	{
		Play();
	}

	private void OnEvent(UIInteractiveObject interactiveObject, UICursor cursor)
	{
		Play();
	}
#endregion
}
