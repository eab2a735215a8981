/*
 * Each dispatch asks the resolved character tracker for a lens that disables movement and keeps it
 * in a list. If the dispatch provides a promise, the lens finishes when that promise resolves or
 * rejects. Every lens kept is finished again when this component is destroyed.
 */
using DALRARA.SwitchBlade;
using DALRARA.SwitchBlade.Util.Extensions;
using DALRARA.SwitchBlade.Util.Lenses;
using DALRARA.SwitchBlade.Util.Promise;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///     Class that handles characters referenced on DispatchEvent and disables their inputs
/// </summary>
public class OnActionDisableMovement : MonoBehaviour, IActionResponder
{
    /// <summary>
    /// Kept until OnDestroy, including lenses already finished through a promise.
    /// </summary>
    private List<ILens> Lenses=new List<ILens>();

    public void DispatchEvent(ISwitchBladeWrapper provider = null)
    {
        var tracker = provider.Resolve<ICharacterTracker>();
        if (tracker != null)
        {
            var lens = tracker.RequestDisableMovementLens();
            Lenses.Add(lens);
            var promise=provider.Resolve<IPromise>();
            if (promise != null)
            {
                promise.Always(lens.Finish);
            }
        }
    }

    private void OnDestroy()
    {
        foreach (var lens in Lenses)
        {
            lens.Finish();
        }
        Lenses.Clear();
    }
}
