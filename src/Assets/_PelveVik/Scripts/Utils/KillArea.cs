/*
 * Tracks which objects are inside a trigger. Enter and stay events mark each object as present,
 * and every FixedUpdate clears the marks and drops objects that were not reported since the
 * previous FixedUpdate.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class KillArea : MonoBehaviour
{
    private Dictionary<GameObject, AreaInfo> TouchingSet = new Dictionary<GameObject, AreaInfo>();

    public IEnumerable<GameObject> Touching { get { return TouchingSet.Keys; } }

    private void OnTriggerEnter(Collider other)
    {
        EnterOrStay(other);
    }

    private void OnTriggerStay(Collider other)
    {
        EnterOrStay(other);
    }

    private void EnterOrStay(Collider col)
    {
        if (!TouchingSet.ContainsKey(col.gameObject))
        {
            TouchingSet.Add(col.gameObject, new AreaInfo() { Staying = true });
        }
        else
        {
            TouchingSet[col.gameObject].Staying = true;
        }
    }

    private void FixedUpdate()
    {
        // Keys are copied because the loop removes entries.
        foreach (var obj in TouchingSet.Keys.ToArray())
        {
            // Destroyed objects compare equal to null and are dropped even if marked.
            if (obj != null && TouchingSet[obj].Staying)
            {
                TouchingSet[obj].Staying = false;
                continue;
            }
            TouchingSet.Remove(obj);
        }
    }

    private class AreaInfo
    {
        public bool Staying;
    }
}
