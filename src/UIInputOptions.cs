/*
 * Lets each player row pick an input source index with next and previous buttons, stored in
 * GameOptions.Current.PlayersInputSourceIndices. All rows share two handlers. Each handler finds
 * its row by comparing the clicked object with each row's button, steps the index through Repeat
 * over the available sources, and redraws that row. Index 0 shows the mouse and keyboard icon with
 * no text; any other index shows the gamepad icon and the number.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIInputOptions : MonoBehaviour
{
	[SerializeField]
	protected Sprite mouseAndKeyboardSprite;
	[SerializeField]
	protected Sprite gamepadSprite;
	
	[Serializable]
	public class UIInputPlayer
	{
		public Image InputIcon;
		public TMP_Text InputText;
		
		public UIInteractiveObject NextInputButton;
		public UIInteractiveObject PreviousInputButton;
	}
	
	[SerializeField]
	protected UIInputPlayer[] inputPlayers = new UIInputPlayer[PlayerInputSource.PlayersCount];
	
	protected void Awake()
	{
		for(int i = 0; i < inputPlayers.Length; i++)
		{
			UIInputPlayer inputplayer = inputPlayers[i];
			
			inputplayer.NextInputButton.SubmitEvent += NextInputOnSubmit;
			inputplayer.PreviousInputButton.SubmitEvent += PreviousInputOnSubmit;
		}
	}
	
	protected void OnEnable()
	{
		// Refreshes every row from the current options each time the panel is shown.
		UpdateUI();
	}
	
	#region UIInteractiveObject Events Methods
	
	private void NextInputOnSubmit(UIInteractiveObject interactiveObject, UICursor cursor)
	{
		// Stays 0 when no row owns the button, so player 0 is changed. If rows share a button, the
		// last match wins.
		int playerInputIndex = 0;
		
		for(int i = 0; i < inputPlayers.Length; i++)
		{
			UIInputPlayer inputPlayer = inputPlayers[i];
			if(inputPlayer.NextInputButton == interactiveObject) playerInputIndex = i;
		}
		
		GameOptions.Current.PlayersInputSourceIndices[playerInputIndex] = (GameOptions.Current.PlayersInputSourceIndices[playerInputIndex] + 1).Repeat(0, PlayerInputSource.AvailableSources.Length);
		UpdateUI(playerInputIndex);
	}
	
	private void PreviousInputOnSubmit(UIInteractiveObject interactiveObject, UICursor cursor)
	{
		// Same row lookup as NextInputOnSubmit, matched against the previous buttons.
		int playerInputIndex = 0;
		
		for(int i = 0; i < inputPlayers.Length; i++)
		{
			UIInputPlayer inputPlayer = inputPlayers[i];
			if(inputPlayer.PreviousInputButton == interactiveObject) playerInputIndex = i;
		}
		
		GameOptions.Current.PlayersInputSourceIndices[playerInputIndex] = (GameOptions.Current.PlayersInputSourceIndices[playerInputIndex] - 1).Repeat(0, PlayerInputSource.AvailableSources.Length);
		UpdateUI(playerInputIndex);
	}
	
	#endregion
	
	#region UI Methods
	
	public void UpdateUI()
	{
		for(int i = 0; i < inputPlayers.Length; i++)
		{
			UpdateUI(i);
		}
	}
	
	private void UpdateUI(int inputPlayerIndex)
	{
		UIInputPlayer inputPlayer = inputPlayers[inputPlayerIndex];
		
		int playerInputSourceIndex = GameOptions.Current.PlayersInputSourceIndices[inputPlayerIndex];
		
		if(playerInputSourceIndex == 0)
		{
			inputPlayer.InputIcon.sprite = mouseAndKeyboardSprite;
			inputPlayer.InputText.text = string.Empty;
		}
		else
		{
			inputPlayer.InputIcon.sprite = gamepadSprite;
			// For example, index 2 shows the gamepad icon and the text 2.
			inputPlayer.InputText.text = playerInputSourceIndex.ToString();
		}
	}
	
	#endregion
}
