/*
 * Guides players through getting online and logged in. When enabled while offline or
 * unauthenticated, it shows a message with go-online and cancel buttons. Go-online either starts a
 * connection attempt or, if already online, shows two login buttons. Both the connection callback
 * and Update, which polls Authentication every frame, react to the result, and the panel
 * deactivates itself once authenticated. Buttons are shown and hidden through their parent
 * objects.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIConnectionPanel : MonoBehaviour
{
    [SerializeField] private Text connectingMessage;
    [SerializeField] private UIButton goOnlineButton;
    [SerializeField] private UIButton cancelButton;
    [SerializeField] private UIButton loginPlayer1Button;
    [SerializeField] private UIButton loginPlayer2Button;

    /// <summary>
    /// OnEnable runs before Start on the first enable. This flag lets the first selection wait for
    /// Start, while later re-enables, which get no Start, select right away.
    /// </summary>
    private bool didStart;
    
    protected void Awake()
    {
        this.cancelButton.SubmitEvent += this.CancelButtonOnSubmit;

        this.loginPlayer1Button.SubmitEvent += LoginPlayer1;
        this.loginPlayer2Button.SubmitEvent += LoginPlayer2;
        this.goOnlineButton.SubmitEvent += this.GoOnlineButtonOnSubmit;
    }

    protected void OnEnable()
    {
        if (!Authentication.IsOnline || !Authentication.IsAuthenticated)
        {
            this.connectingMessage.text = "You are not online";
            this.connectingMessage.gameObject.SetActive(true);
            this.ActivateButton(this.goOnlineButton, true);
            this.ActivateButton(this.cancelButton, true);
            this.ActivateButton(this.loginPlayer1Button, false);
            this.ActivateButton(this.loginPlayer2Button, false);

            if (this.didStart)
            {
                this.goOnlineButton.Select();
            }
        }
    }

    protected void Start()
    {
        this.didStart = true;
        this.goOnlineButton.Select();
    }

    private void GoOnlineButtonOnSubmit(UIButton button)
    {
        // The button is hidden in both branches below, so a second submit can't start another
        // attempt.
        this.ActivateButton(this.goOnlineButton, false);

        if (!Authentication.IsOnline)
        {
            this.connectingMessage.text = "CONNECTING...";
            // The callback receives true when the attempt failed. Focus moves to cancel so the
            // player can abort the attempt.
            Authentication.AttemptConnectionToServer(this.OnConnectionToServerAttempted);
            this.cancelButton.Select();
        }
        else if (!Authentication.IsAuthenticated)
        {
            this.ActivateButton(this.loginPlayer1Button, true);
            this.ActivateButton(this.loginPlayer2Button, true);
            this.loginPlayer1Button.Select();
        }
    }

    private void CancelButtonOnSubmit(UIButton button)
    {
        Authentication.CancelAttemptConnectionToServer();

        this.gameObject.SetActive(false);
    }

    private void OnConnectionToServerAttempted(bool failed)
    {
        // Only a successful attempt changes the panel here.
        if (!failed)
        {
            if (Authentication.IsAuthenticated)
            {
                this.gameObject.SetActive(false);
            }
            else if (!this.loginPlayer1Button.gameObject.activeInHierarchy)
            {
                this.ActivateButton(this.loginPlayer1Button, true);
                this.ActivateButton(this.loginPlayer2Button, true);

                connectingMessage.gameObject.SetActive(false);
            }
        }
    }

    private void LoginPlayer1(UIButton button)
    {
        // If the fixed account can't log in, it is registered with the same name and password.
        Authentication.LogIn("P1", "p1", loginFailed =>
        {
            if (loginFailed)
            {
                Authentication.Register("p1@test.example", "P1", "p1", true, null);
            }
        });
    }

    private void LoginPlayer2(UIButton button)
    {
        Authentication.LogIn("P2", "p2", loginFailed =>
        {
            if (loginFailed)
            {
                Authentication.Register("p2@test.example", "P2", "p2", true, null);
            }
        });
    }

    protected void Update()
    {
        if (Authentication.IsOnline)
        {
            // The login buttons' visibility records whether the online layout has already been
            // applied, so this block runs once each time the game goes online.
            if (!this.loginPlayer1Button.gameObject.activeInHierarchy)
            {
                this.ActivateButton(this.goOnlineButton, false);
                this.ActivateButton(this.loginPlayer1Button, true);
                this.ActivateButton(this.loginPlayer2Button, true);

                this.connectingMessage.gameObject.SetActive(false);
            }

            if (Authentication.IsAuthenticated)
            {
                this.ActivateButton(this.loginPlayer1Button, false);
                this.ActivateButton(this.loginPlayer2Button, false);

                this.gameObject.SetActive(false);
            }

        }
    }

    private void ActivateButton(UIButton button, bool activate)
    {
        // Each button needs its own parent container, because hiding that parent hides everything
        // under it. The button's activeInHierarchy follows the parent.
        button.transform.parent.gameObject.SetActive(activate);
    }
}
