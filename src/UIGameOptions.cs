/*
 * Cycles the I2 Localization language with next and previous buttons and shows the current
 * language name. CurrentLanguageIndex is the single point of change: it passes the index through
 * Repeat with bounds 0 and the language count, makes that language current, and refreshes the
 * text.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;
using DG.Tweening;

public class UIGameOptions : MonoBehaviour
{
	[SerializeField]
	protected Image languageIcon;
	[SerializeField]
	protected TMP_Text languageText;
	
	[SerializeField]
	protected UIInteractiveObject nextLanguageButton;
	[SerializeField]
	protected UIInteractiveObject previousLanguageButton;
	
	private List<string> languages;
	public int CurrentLanguageIndex
	{
		get { return currentLanguageIndex; }
		set
		{
			// IndexOf gives -1 when the current language is missing from the list, and that value
			// also goes through Repeat here.
			currentLanguageIndex = value.Repeat(0, languages.Count);
			LocalizationManager.CurrentLanguage = languages[currentLanguageIndex];
			UpdateGraphics();
		}
	}
	private int currentLanguageIndex;
	
	#region Monobehaviour Methods
	
	protected void Awake()
	{
		// The list must be filled before the index setter runs, since the setter reads it.
		languages = LocalizationManager.GetAllLanguages(true);
		CurrentLanguageIndex = languages.IndexOf(LocalizationManager.CurrentLanguage);
		
		nextLanguageButton.SubmitEvent += NextLanguageOnSubmit;
		previousLanguageButton.SubmitEvent += PreviousLanguageOnSubmit;
	}
	
	#endregion
	
	#region UIInteractiveObjects Events Methods
	
	private void NextLanguageOnSubmit(UIInteractiveObject interactiveobject, UICursor cursor)
	{
		CurrentLanguageIndex++;
	}
	
	private void PreviousLanguageOnSubmit(UIInteractiveObject interactiveobject, UICursor cursor)
	{
		CurrentLanguageIndex--;
	}
	
	#endregion
	
	#region UI Methods
	
	private void UpdateGraphics()
	{
		languageText.text = LocalizationManager.CurrentLanguage;
	}
	
	#endregion
}
