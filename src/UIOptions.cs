/*
 * Maps option-category buttons to Animator triggers, and each matching back button to a shared
 * Back trigger. Leaving any category applies GameOptions first if they were modified. The Animator
 * state machine handles which panel is visible.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class UIOptions : MonoBehaviour
{
	#region Serialized Fields
	[SerializeField] protected Animator animator;

	[SerializeField] protected UIInteractiveObject gameOptionsButton;
	[SerializeField] protected UIInteractiveObject inputOptionsButton;
	[SerializeField] protected UIInteractiveObject videoOptionsButton;
	[SerializeField] protected UIInteractiveObject audioOptionsButton;

	[SerializeField] protected UIInteractiveObject backFromGameOptionsButton;
	[SerializeField] protected UIInteractiveObject backFromInputOptionsButton;
	[SerializeField] protected UIInteractiveObject backFromVideoOptionsButton;
	[SerializeField] protected UIInteractiveObject backFromAudioOptionsButton;
#endregion

	#region Methods
	protected void Start()
	{
		// Subscriptions are made in Start and never removed. They rely on the buttons living and
		// dying with this menu.
		gameOptionsButton.SubmitEvent += GameOptionsButtonOnSubmit;
		inputOptionsButton.SubmitEvent += InputOptionsButtonOnSubmit;
		videoOptionsButton.SubmitEvent += VideoOptionsButtonOnSubmit;
		audioOptionsButton.SubmitEvent += AudioOptionsButtonOnSubmit;

		backFromGameOptionsButton.SubmitEvent += BackButtonOnSubmit;
		backFromInputOptionsButton.SubmitEvent += BackButtonOnSubmit;
		backFromVideoOptionsButton.SubmitEvent += BackButtonOnSubmit;
		backFromAudioOptionsButton.SubmitEvent += BackButtonOnSubmit;
	}

	private void GameOptionsButtonOnSubmit(UIInteractiveObject interactiveobject, UICursor cursor)
	{
		animator.SetTrigger("GameOptions");
	}


	private void InputOptionsButtonOnSubmit(UIInteractiveObject interactiveobject, UICursor cursor)
	{
		animator.SetTrigger("InputOptions");
	}

	private void VideoOptionsButtonOnSubmit(UIInteractiveObject interactiveobject, UICursor cursor)
	{
		animator.SetTrigger("VideoOptions");
	}

	private void AudioOptionsButtonOnSubmit(UIInteractiveObject interactiveobject, UICursor cursor)
	{
		animator.SetTrigger("AudioOptions");
	}

	/// <summary>
	/// All four back buttons share this handler, so modified options are applied when leaving any
	/// category. Apply runs before the Back trigger, so settings are committed before the panel
	/// closes.
	/// </summary>
	private void BackButtonOnSubmit(UIInteractiveObject interactiveobject, UICursor cursor)
	{
		if (GameOptions.WereModified)
		{
			GameOptions.Apply();
		}

		animator.SetTrigger("Back");
	}
#endregion
}
