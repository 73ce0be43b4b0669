/*
 * Quits the application as soon as its Animator state is entered.
 */
using UnityEngine;

public class QuitGameSMB : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Application.Quit();
    }
}
