using UnityEngine;

public class IDWorldGraphNode : ScriptableObject
{
    public string ID { get { return name; } }
}
