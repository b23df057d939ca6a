using UnityEngine;
using UnityEngine.UI;

public class TreeSway_Ani : StateMachineBehaviour {
    private float SwayPower;

    // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Each entry picks a new random sway in [0,1], so repeated entries vary.
        SwayPower = Random.value;
        animator.SetFloat("Sway", SwayPower);
    }
	
}
