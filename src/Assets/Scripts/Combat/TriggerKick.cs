/*
 * On entering the animator state, runs Execute on a SpawnableKick resolved from the animator, if
 * one is found.
 */
using UnityEngine;
using DALRARA.SwitchBlade;

public class TriggerKick : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        var spawn = animator.InjectResolveType<SpawnableKick>(true);
        if(spawn != null)
        {
            spawn.Execute();
        }
    }
}
