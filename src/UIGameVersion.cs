/*
 * Writes Prefix, a fixed version string and Suffix into a TextMeshPro label when enabled, and
 * again on every inspector edit through OnValidate.
 */
using TMPro;
using UnityEngine;

public class UIGameVersion : MonoBehaviour
{
	[SerializeField]
	protected TextMeshProUGUI textComponent;
	
	public string Prefix = string.Empty;
	public string Suffix = string.Empty;
	
	#region Monobehaviour Methods
	
	protected void Reset()
	{
		textComponent = GetComponent<TextMeshProUGUI>();
	}
	
	protected void OnValidate()
	{
		OnEnable();
	}
	
	protected void OnEnable()
	{
		if(textComponent != null) textComponent.text = Prefix + "0.2.2" + Suffix;
	}
	
	#endregion
}
