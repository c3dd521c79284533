/*
 * Animator state behaviour that logs when its state is entered and loads the "scan_failure" scene
 * when the state exits.
 */
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine;

public class failureAnimEnd : StateMachineBehaviour {
	
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		Debug.Log ("OnStateEnter");
    }
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		Debug.Log ("OnStateExit >>>>>>>>>");
		SceneManager.LoadScene("scan_failure");
	}
}
