/*
 * Selects FirstSelected after the object is enabled. It does so on the first
 * UISelectionManager.Updated tick in which navigation events are on and the target is active, then
 * stops listening.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIOnEnableSelector : MonoBehaviour
{
	#region Serialized Fields
	public Selectable FirstSelected;
#endregion
	
	#region Methods
	protected virtual void OnEnable()
	{
		if (FirstSelected != null)
		{
			UISelectionManager.Updated += SelectFirstRoutine;
		}
	}

	private void SelectFirstRoutine()
	{
		// A destroyed or cleared target also ends the subscription, so the handler does not stay
		// attached to the static event.
		if (FirstSelected == null)
		{
			UISelectionManager.Updated -= SelectFirstRoutine;
		}
		else
		{
			if (EventSystem.current.sendNavigationEvents && FirstSelected.isActiveAndEnabled)
			{
				if (FirstSelected != null)
				{
					FirstSelected.Select();
				}

				UISelectionManager.Updated -= SelectFirstRoutine;
			}
		}
	}
#endregion
}
