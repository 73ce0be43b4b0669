/*
 * Tints a Graphic to reflect a UIInteractiveObject's state by listening to its six events and
 * tweening the colour with DOTween. Every handler first kills running tweens on the graphic, so a
 * new state replaces the old animation rather than blending with it. Each handler returns early
 * when the object's current interactivity doesn't fit the event. Submit and cancel play the same
 * pulse: fade to pressed, hold, then fade back to selected.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[RequireComponent(typeof(UIInteractiveObject))]
[ExecuteInEditMode]
public class UIInteractiveColourTint : MonoBehaviour
{
	[SerializeField]
	private UIInteractiveObject interactiveObject;
	[SerializeField]
	private Graphic targetGraphic;
	
	public Color NormalColour = Color.white;
	public Color SelectedColour = new Color(1.0f,1.0f,0.6f);
	public Color PressedColour = Color.yellow;
	public Color DisabledColour = Color.grey;
	
	public float FadeDuration = 0.1f;
	public float PressedDuration = 0.1f;
	
	#region Monobehaviour Methods
	
	/// <summary>
	/// Runs in the editor when the component is added or reset. It finds both references on this
	/// GameObject and hooks the events.
	/// </summary>
	protected void Reset()
	{
		interactiveObject = GetComponent<UIInteractiveObject>();
		targetGraphic = GetComponent<Graphic>();
		
		RegisterToEvents();
	}
	
	protected void Awake()
	{
		RegisterToEvents();
	}
	
	protected void Start()
	{
		// Snaps to the normal or disabled colour without a tween.
		if(interactiveObject != null && targetGraphic != null)
		{
			targetGraphic.color = interactiveObject.IsInteractive ? NormalColour : DisabledColour;
		}
	}
	
	protected void OnDestroy()
	{
		if(interactiveObject != null)
		{
			interactiveObject.EnableEvent -= OnEnabled;
			interactiveObject.DisableEvent -= OnDisabled;
			interactiveObject.SelectEvent -= OnSelect;
			interactiveObject.DeselectEvent -= OnDeselect;
			interactiveObject.SubmitEvent -= OnSubmit;
			interactiveObject.CancelEvent -= OnCancel;
		}
	}
	
	#endregion
	
	#region UIInteractiveObject Events Methods
	
	private void OnEnabled(UIInteractiveObject interactiveobject)
	{
		// Checks the object's current state rather than trusting the event, so the graphic never
		// turns normal while the object is not interactive.
		if(!interactiveObject.IsInteractive) return;
		
		targetGraphic.DOKill();
		
		targetGraphic.color = NormalColour;
	}
	
	private void OnDisabled(UIInteractiveObject interactiveobject)
	{
		if(interactiveObject.IsInteractive) return;
		
		targetGraphic.DOKill();
		
		targetGraphic.color = DisabledColour;
	}
	
	private void OnSelect(UIInteractiveObject interactiveObject, UICursor cursor)
	{
		if(!this.interactiveObject.IsInteractive) return;
		
		targetGraphic.DOKill();
		
		// Starts from the normal colour, so an interrupted fade restarts from a fixed point.
		targetGraphic.color = NormalColour;
		targetGraphic.DOColor(SelectedColour, FadeDuration);
	}
	
	private void OnDeselect(UIInteractiveObject interactiveobject)
	{
		if(!interactiveObject.IsInteractive) return;
		
		targetGraphic.DOKill();
		
		targetGraphic.color = SelectedColour;
		targetGraphic.DOColor(NormalColour, FadeDuration);
	}
	
	private void OnSubmit(UIInteractiveObject interactiveobject, UICursor cursor)
	{
		if(!interactiveObject.IsInteractive) return;
		
		targetGraphic.DOKill();
		
		targetGraphic.color = SelectedColour;
		// A tween to the same colour acts as a hold. With the defaults, the pulse takes 0.1 s to
		// reach pressed, holds for 0.1 s, and takes 0.1 s back to selected, 0.3 s in all.
		targetGraphic.DOColor(PressedColour, FadeDuration)
			.OnComplete(() =>
				targetGraphic.DOColor(PressedColour, PressedDuration)
					.OnComplete(() =>
						targetGraphic.DOColor(SelectedColour, FadeDuration)
					)
				);
	}
	
	private void OnCancel(UIInteractiveObject interactiveobject, UICursor cursor)
	{
		if(!interactiveObject.IsInteractive) return;
		
		targetGraphic.DOKill();
		
		targetGraphic.color = SelectedColour;
		// Same pulse as OnSubmit.
		targetGraphic.DOColor(PressedColour, FadeDuration)
			.OnComplete(() =>
				targetGraphic.DOColor(PressedColour, PressedDuration)
					.OnComplete(() =>
						targetGraphic.DOColor(SelectedColour, FadeDuration)
					)
				);
	}
	
	#endregion
	
	#region Internal Methods
	
	/// <summary>
	/// Does nothing when interactiveObject has not been assigned.
	/// </summary>
	private void RegisterToEvents()
	{
		if(interactiveObject != null)
		{
			interactiveObject.EnableEvent += OnEnabled;
			interactiveObject.DisableEvent += OnDisabled;
			interactiveObject.SelectEvent += OnSelect;
			interactiveObject.DeselectEvent += OnDeselect;
			interactiveObject.SubmitEvent += OnSubmit;
			interactiveObject.CancelEvent += OnCancel;
		}
	}
	
	#endregion
}
