/*
 * Plays the audio bank's default event every StepSoundInterval seconds while this animator state
 * is active. The timer persists between visits to the state.
 */
using UnityEngine;

public class SMB_PlayerWalking : StateMachineBehaviour
{
    public AudioTool.AudioBankField AudioBank = new AudioTool.AudioBankField();

    public float StepSoundInterval;

    public bool WaitFirstTimer;

    private float stepSoundTimer;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Without WaitFirstTimer, the leftover time from the last visit carries over. It starts at
        // 0, so the first entry plays a step on the first update.
        if (WaitFirstTimer)
        {
            stepSoundTimer = StepSoundInterval;
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        stepSoundTimer -= Time.deltaTime;
        if (stepSoundTimer <= 0)
        {
            // The timer resets to the full interval rather than carrying over the overshoot. With
            // an interval of 0.4, steps fall at least 0.4 s apart.
            stepSoundTimer = StepSoundInterval;
            AudioBank.PlayDefaultEvent();
        }
    }
}
