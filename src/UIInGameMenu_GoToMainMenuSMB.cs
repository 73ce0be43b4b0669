/*
 * When the Animator leaves this state, covers the stage, ends the session, and loads the main menu
 * once the cover reports the stage hidden.
 */
using UnityEngine;

public class UIInGameMenu_GoToMainMenuSMB : StateMachineBehaviour
{
	#region StateMachineBehaviour Methods
	
	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		StageCover.StageHidden += StageCoverOnStageHidden;
		GameUI.StageCover.Move();
		
		// An online server cancels the started match; an offline server and any client call
		// StopHostOrClient instead.
		if(NetworkGameManager.Instance.isServer)
		{
			if(SumoNetworkManager.IsOnline) CircleOfSumo.Instance.CancelStartedMatch("InGameMenu->Back to MainMenu");
			else SumoNetworkManager.StopHostOrClient();
		}
		else SumoNetworkManager.StopHostOrClient();
	}
	
	#endregion
	
	#region StageCover Events Methods
	
	private void StageCoverOnStageHidden()
	{
		// Unsubscribes itself so later StageHidden events don't load the menu again.
		StageCover.StageHidden -= StageCoverOnStageHidden;
		CircleOfSumo.Instance.LoadMainMenu();
	}
	
	#endregion
}
