/*
 * Shows the StepTexts one after another, each for Step seconds of network clock time, then hides
 * itself and tells the server the local countdown has ended. Timing starts on the first Update in
 * which the clock exists and resets on disable.
 */
using TMPro;

using UnityEngine;
using UnityEngine.UI;

public class UICountdownPanel : MonoBehaviour
{
    public float Step = .5f;
    public string[] StepTexts = new[] { "Ready", "Go!" };
    [SerializeField] private TextMeshProUGUI text;
    
    private float? startTime;
    private int currentStep = 0;

    protected void Reset()
    {
        this.text = this.GetComponentInChildren<TextMeshProUGUI>();
    }

    protected void OnEnable()
    {
        // StepTexts must hold at least one entry.
        this.text.text = this.StepTexts[0];
    }

    protected void OnDisable()
    {
        this.startTime = null;
        this.currentStep = 0;
    }

    protected void Update()
    {
        if (NetworkGameManager.Instance == null)
        {
            this.gameObject.SetActive(false);
            return;
        }
        if (NetworkClock.Instance == null)
        {
            return;
        }

        if (this.startTime == null)
        {
            this.startTime = NetworkClock.Time;
        }

        float delta = NetworkClock.Time - this.startTime.Value;

        // A negative delta means the clock moved backwards, so the countdown restarts from zero.
        if (delta < 0)
        {
            Debug.LogError("Wrong NetworkClock.Time value! The delta is negative! Refreshing values...");
            this.startTime = NetworkClock.Time;
            delta = 0;
        }

        // With Step 0.5 and two texts, delta 0.3 gives step 0 ("Ready"), 0.7 gives step 1 ("Go!"),
        // and 1.0 gives step 2, which ends the countdown.
        int currentStep = (int)Mathf.Floor(delta/this.Step);

        if (currentStep != this.currentStep)
        {
            if (currentStep < this.StepTexts.Length)
            {
                this.text.text = this.StepTexts[currentStep];
            }

            this.currentStep = currentStep;
        }

        if (this.currentStep >= this.StepTexts.Length)
        {
            //Let the server know we are done with our local countdown
            this.gameObject.SetActive(false);
            NetworkGameManager.Instance.CmdNotifyCountdownExpired();
        }
    }
}
