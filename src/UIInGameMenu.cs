/*
 * Opens the pause menu when the Rewired system player or any of players 0 to 3 releases Menu while
 * the menu is closed, and closes it from the resume or main menu buttons. IsClosed is written by a
 * state behaviour on the menu's Animator, so this script reacts only while that state is active.
 * Cursors are shown while the menu is open and hidden again when it is left.
 */
using UnityEngine;
using UnityEngine.Serialization;
using Rewired;

public class UIInGameMenu : MonoBehaviour
{
	[SerializeField]
	protected Animator animator;
	[FormerlySerializedAs("noButton"), SerializeField]
	protected UIInteractiveObject resumeButton;
	[FormerlySerializedAs("yesButton"), SerializeField]
	protected UIInteractiveObject mainMenuButton;
	
	public bool IsClosed;
	
	protected Player inputPlayer0;
	protected Player inputPlayer1;
	protected Player inputPlayer2;
	protected Player inputPlayer3;
	
	#region Monobehaviour Methods
	
	protected void Start()
	{
		mainMenuButton.SubmitEvent += MainMenuOnSubmit;
		// Cancel on either button does the same as pressing resume.
		mainMenuButton.CancelEvent += ResumeOnSubmit;
		
		resumeButton.SubmitEvent += ResumeOnSubmit;
		resumeButton.CancelEvent += ResumeOnSubmit;
		
		inputPlayer0 = ReInput.players.GetPlayer(0);
		inputPlayer1 = ReInput.players.GetPlayer(1);
		inputPlayer2 = ReInput.players.GetPlayer(2);
		inputPlayer3 = ReInput.players.GetPlayer(3);
	}
	
	protected void Update()
	{
		// Menu presses are also ignored while SendNavigationEvents is off.
		if(IsClosed && UICursor.SendNavigationEvents)
		{
			if(ReInput.players.SystemPlayer.GetButtonUp("Menu")
			|| inputPlayer0.GetButtonUp("Menu")
			|| inputPlayer1.GetButtonUp("Menu")
			|| inputPlayer2.GetButtonUp("Menu")
			|| inputPlayer3.GetButtonUp("Menu"))
			{
				animator.SetTrigger("Open");
				UICursor.AreCursorsHidden = false;
			}
		}
	}
	
	#endregion
	
	#region UI Events Methods
	
	private void ResumeOnSubmit(UIInteractiveObject interactiveObject, UICursor cursor)
	{
		animator.SetTrigger("Resume");
		UICursor.AreCursorsHidden = true;
	}
	
	private void MainMenuOnSubmit(UIInteractiveObject interactiveObject, UICursor cursor)
	{
		animator.SetTrigger("MainMenu");
		UICursor.AreCursorsHidden = true;
	}
	
	#endregion
}
