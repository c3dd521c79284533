/*
 * Animator state behaviour that logs on entry and, on leaving its state, loads the scan_success
 * scene, tying that animation's end to the scene change.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class successAnimEnd : StateMachineBehaviour {

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Debug.Log("OnStateEnter");
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Debug.Log("OnStateExit >>>>>>>>>");
        SceneManager.LoadScene("scan_success");
    }
}
