using UnityEngine;

/// <summary>
/// Shown at match end. Its only action returns to the main menu once the stage cover has hidden the
/// stage.
/// </summary>
public class UIEndMatchPanel : MonoBehaviour
{
	[SerializeField]
	private UIButton goToMainMenuButton;
	
	#region Monobehaviour Methods
	
	protected void Awake()
	{
		goToMainMenuButton.SubmitEvent += GoToMainMenuOnSubmit;
	}
	
	protected void Start()
	{
		UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(goToMainMenuButton.gameObject);
	}
	
	protected void OnDestroy()
	{
		if(goToMainMenuButton != null) goToMainMenuButton.SubmitEvent -= GoToMainMenuOnSubmit;
	}
	
	#endregion
	
	#region UIButton Events Methods
	
	private void GoToMainMenuOnSubmit(UIButton button)
	{
		// Subscribes before starting the cover move, so the hidden event cannot be missed. A second
		// press before the stage is hidden replaces the first subscription, so the handler runs
		// once.
		StageCover.StageHidden -= StageCoverOnStageHidden;
		StageCover.StageHidden += StageCoverOnStageHidden;
		GameUI.StageCover.Move();
	}
	
	#endregion
	
	#region StageCover Events Methods
	
	private void StageCoverOnStageHidden()
	{
		StageCover.StageHidden -= StageCoverOnStageHidden;
		CircleOfSumo.Instance.LoadMainMenu();
	}
	
	#endregion
}
