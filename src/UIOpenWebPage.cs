/*
 * Opens Url in the system browser when the linked interactive object is submitted. The handler is
 * attached only while this component is enabled.
 */
using UnityEngine;

public class UIOpenWebPage : MonoBehaviour
{
    #region Serialized Fields
    [SerializeField] private UIInteractiveObject interactiveObject;
#endregion

    #region Fields
    public string Url = string.Empty;
#endregion

    #region Methods
    private void Reset()
    {
        interactiveObject = GetComponent<UIInteractiveObject>();
    }

	private void OnEnable()
	{
		if (interactiveObject != null)
		{
			interactiveObject.SubmitEvent += OnSubmit;
		}
	}

	private void OnDisable()
	{
		if (interactiveObject != null)
		{
			interactiveObject.SubmitEvent -= OnSubmit;
		}
	}

    private void OnSubmit(UIInteractiveObject interactiveobject, UICursor cursor)
    {
		// An empty or null Url makes the submit do nothing.
		if (!string.IsNullOrEmpty(Url))
		{
			Application.OpenURL(Url);
		}
	}
#endregion
}
