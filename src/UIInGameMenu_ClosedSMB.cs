/*
 * Keeps UIInGameMenu.IsClosed and the game's pause flag in step with the menu Animator's closed
 * state. Entering the state unpauses; leaving it marks the menu open and pauses unless the session
 * is online.
 */
using UnityEngine;

public class UIInGameMenu_ClosedSMB : StateMachineBehaviour
{
	private UIInGameMenu inGameMenu;
	
	#region StateMachineBehaviour Methods
	
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if(inGameMenu == null) inGameMenu = animator.GetComponent<UIInGameMenu>();
		inGameMenu.IsClosed = true;
		
		CircleOfSumo.IsGamePaused = false;
	}
	
	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Relies on OnStateEnter having cached inGameMenu first.
		inGameMenu.IsClosed = false;
		
		if(!SumoNetworkManager.IsOnline) CircleOfSumo.IsGamePaused = true;
	}
	
	#endregion
}
