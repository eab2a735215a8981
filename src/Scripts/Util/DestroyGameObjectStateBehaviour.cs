/*
 * Animator state behaviour that gameplay-destroys the animated object whenever its state is
 * entered.
 */
using UnityEngine;
using DALRARA.SwitchBlade;

public class DestroyGameObjectStateBehaviour : StateMachineBehaviour
{
     public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
     {
        animator.gameObject.GameplayDestroy();
     }
}
