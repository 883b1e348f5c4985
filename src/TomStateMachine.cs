using UnityEngine;

/// <summary>
/// When the state is entered, fires the dance trigger if one is set.
/// </summary>
public class TomStateMachine : StateMachineBehaviour
{
	public int numberOfVariations;

    public string theDanceTrigger = string.Empty;

    // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

        // With an empty trigger name the state does nothing.
        if(theDanceTrigger != string.Empty)
        {
		animator.SetTrigger(theDanceTrigger);
        }
	}

    // OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
	}

	// OnStateMachineEnter is called when entering a statemachine via its Entry Node
	override public void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
	{
	}
}
