using UnityEngine;

public class IDStoryElement : ScriptableObject
{
    public string ID { get { return name; } }
}
