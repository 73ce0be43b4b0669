/*
 * Shows the network client's round-trip time next to the network clock time, refreshing every
 * RefreshInterval seconds. The object hides itself when SumoNetworkManager is not online.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;

public class UIPing : MonoBehaviour
{
	#region Serialized Fields
    [SerializeField] protected TMP_Text text;
#endregion

	#region Fields
	public float RefreshInterval = 1.0f;
	private float refreshTimer = 0.0f;
	private int lastPing = 0;
#endregion

	#region Methods
	protected void Update()
	{
		if (gameObject.activeInHierarchy && !SumoNetworkManager.IsOnline)
		{
			// Once inactive, Update stops being called, so something else has to re-activate the
			// object.
			gameObject.SetActive(false);
			return;
		}

		if (NetworkManager.singleton != null && NetworkManager.singleton.client != null)
		{
			// Unscaled time keeps the refresh going even when Time.timeScale is 0. With the
			// default interval of 1.0, the text updates once per real second.
			refreshTimer += Time.unscaledDeltaTime;
			if (refreshTimer >= RefreshInterval)
			{
				refreshTimer = 0;
                SetPingText(NetworkManager.singleton.client.GetRTT());
			}
		}
		else
		{
            // Without a client, the text is set to 0 on every frame.
            SetPingText(0);
		}
	}

    private void SetPingText(int ping)
    {
        if(ping != lastPing)
        {
            lastPing = ping;
        }

        // The clock time is shown with three decimal places, or "n/d" when no NetworkClock
        // instance exists.
        text.text = $"{ping} - " + (NetworkClock.Instance != null ? NetworkClock.Time.ToString("#####.000") : "n/d");
    }
#endregion
}
