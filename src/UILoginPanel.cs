/*
 * Drives a username and password form. Awake wires the show-password toggle and the login button's
 * submit event. OnEnable clears both fields each time the panel appears. Login sends the
 * credentials to Authentication only when both fields are non-empty, and the reply callback only
 * logs a failure.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UILoginPanel : MonoBehaviour
{
	#region Serialized Fields
	[SerializeField] private TMP_InputField usernameInputField;
	[SerializeField] private TMP_InputField passwordInputField;
	[SerializeField] private Toggle rememberUsernameToggle;
	[SerializeField] private Toggle showPasswordToggle;
	[SerializeField] private UIButton loginButton;
#endregion

	#region Methods
	protected void Reset()
	{
		// Controls are found among children, including inactive ones, by a case-insensitive name
		// match. First throws if no child matches, so the hierarchy must keep these name
		// fragments. Fields and toggles are told apart by type, so "password" can match both the
		// field and the show toggle.
		usernameInputField = GetComponentsInChildren<TMP_InputField>(true).First(c => c.name.ToLower().Contains("username"));
		passwordInputField = GetComponentsInChildren<TMP_InputField>(true).First(c => c.name.ToLower().Contains("password"));
		rememberUsernameToggle = GetComponentsInChildren<Toggle>(true).First(c => c.name.ToLower().Contains("username"));
		showPasswordToggle = GetComponentsInChildren<Toggle>(true).First(c => c.name.ToLower().Contains("password"));
		loginButton = GetComponentsInChildren<UIButton>(true).First(c => c.name.ToLower().Contains("login"));
	}

	protected void Awake()
	{
		showPasswordToggle.onValueChanged.AddListener(OnShowPasswordToggled);

		loginButton.SubmitEvent += LoginButtonOnSubmit;
	}

	protected void OnEnable()
	{
		// Let's clear up this in case the panel is reused.
		usernameInputField.text = string.Empty;
        passwordInputField.text = string.Empty;
		// Setting isOn raises onValueChanged when the value actually changes, which runs
		// OnShowPasswordToggled and returns the field to masked Password mode.
		showPasswordToggle.isOn = false;
	}

	public void Login()
	{
		// Empty input is silently ignored: no request is sent and nothing is logged.
		if (!string.IsNullOrEmpty(usernameInputField.text) && !string.IsNullOrEmpty(passwordInputField.text))
		{
			Authentication.LogIn(usernameInputField.text, passwordInputField.text, OnAuthenticationResponseReceived);
		}
	}

	private void OnAuthenticationResponseReceived(bool failed)
    {
        if (failed)
        {
            Debug.LogError("Error logging in!");
        }
    }

	private void LoginButtonOnSubmit(UIButton button)
	{
		Login();
	}

	private void OnShowPasswordToggled(bool isOn)
	{
		// ForceLabelUpdate redraws text that is already typed, so switching the content type masks
		// or reveals it immediately.
		passwordInputField.contentType = isOn ? TMP_InputField.ContentType.Standard : TMP_InputField.ContentType.Password;
        passwordInputField.ForceLabelUpdate();
	}
#endregion
}
